/*
 * Drives the bottom-right corner of the battle HUD: a hero-info button, a "new" badge and a
 * total-DPS readout. Start hooks the badge refresh to every created hero's notice event and to
 * equipment updates. It then runs the refresh once for the first state and starts the DPS loop.
 * That loop runs on GameplayState's instance, so its lifetime follows that object rather than this
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.GameState;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class BattleHUD_BottomRight : MonoBehaviour
    {
    	public Button CharacterInfoBtn;
    	public GameObject NewNotice;
        public Text CurrentDPS;


		private void Awake() 
		{
			if(CharacterInfoBtn != null)
			{
                CharacterInfoBtn.onClick.AddListener(delegate 
                {
                    SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
                });
            }

            CurrentDPS.text = string.Empty;
		}

		private void Start() 
		{	
            // Loops over the configured hero count, so GetCreatedHero must return a hero for each
            // index.
            for (int i = 0, n = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes().Count; i < n; i++)
            {
                (Singleton<HeroesManager>.instance.GetCreatedHero(i))
                    .OnNoticeUpdated += OnNoticeUpdated;
            }

            SingletonMono<InventoryManager>.instance.OnEquipmentUpdated += OnNoticeUpdated;

			OnNoticeUpdated();

            GameplayState.instance.StartCoroutine(CalculateDPS());
		}

		/// <summary>
		/// Shows the badge if any hero has an evolve, unlock, slot 4 or slot 5 notice, or a new
		/// item. A skill-upgrade notice also counts, but only while active skill 1 is below the
		/// evolution cap: for example, level 10 against a cap of 10 ignores that notice. The loop
		/// stops at the first hero that qualifies.
		/// </summary>
		void OnNoticeUpdated()
		{
			bool bShowNotice = false;
            foreach (var hero in Singleton<HeroesManager>.instance.Heroes.Values)
            {
                var evolNotice = hero.HasNewNotice("EvolNotice");
                var changedSkillNotice = hero.HasNewNotice("UpgradeSkillNotice");
                var unlock = hero.HasNewNotice("UnlockNotice");
                var equipment = SingletonMono<InventoryManager>.instance.IsHeroHasNewItem(hero.CharacterInfo.id);
                var slot4 = hero.HasNewNotice("Slot4Notice");
                var slot5 = hero.HasNewNotice("Slot5Notice");

                var skilllMax = hero.CharacterStat.SkillLevel
                    [(int)ECharacterSkill.ActiveSkill1] >= HeroLogic.EvolMaxActiveSkill(hero.CharacterStat.EvolutionLevel);
                bShowNotice |= (evolNotice 
                				|| (changedSkillNotice && !skilllMax) 
                				|| unlock || equipment || slot4 || slot5);
                
                if (bShowNotice) break;
            }
            
            NewNotice.SetActive(bShowNotice);
        }

        /// <summary>
        /// Rewrites the total-DPS text every 0.2 s for as long as its host keeps running.
        /// </summary>
        IEnumerator CalculateDPS()
        {
            WaitForSeconds wait = new WaitForSeconds(0.2f);

            float currentTime = Time.time;
            while(true)
            {
                yield return wait;

                var allHeroDPS = Singleton<HeroesManager>.instance.AllHeroDPS();
                CurrentDPS.text = allHeroDPS.ToDisplayString();
                
                currentTime = Time.time;
            }
        }
    }
}
