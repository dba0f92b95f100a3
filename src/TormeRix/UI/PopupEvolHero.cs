/*
 * Shows a hero's evolution ladder, with one animated graphic and one description per evolution
 * level. InitUI loads each level's graphic, lights up the levels already reached and greys out the
 * rest, and lets only the current and next levels animate. It writes each level's stat boost,
 * maximum active skill level and leader skill level. It then either hides the unlock controls when
 * the hero is at the maximum level, or compares collected pieces with the evolve cost to show an
 * unlock button or a progress count. The hero is cast to HeroLogic and HeroStat throughout, so the
 * method expects a hero rather than any other kind of character.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Config;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupEvolHero : PopupBase
    {
        public SkeletonGraphic[] HeroGraphics;
        public Text[] UpgradeTxts;
        public Image[] Arrows;

        public Button UnlockButton;
        public GameObject LockGroup;
        public Text PieceRequire;

        public void InitUI(CharacterLogic heroLogic)
        {
            var heroConfig = heroLogic.CharacterInfo;
            var currEvolLv = heroLogic.CharacterStat.EvolutionLevel;
            // The three arrays are used in parallel by level index. Arrows may be shorter than the
            // others, which is why it is bounds-checked below.
            for (int i = 0; i < HeroGraphics.Length; i++)
            {
                PopupHeroInfo.UpdateUIHeroAnimation(HeroGraphics[i],
                    ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + heroConfig.EvolutionLevelInfos[i].HeroGraphicPrefabPath).GetComponent<HeroGraphic>()
                );
                // Levels up to and including the current one are shown in white; later levels are
                // shown in grey.
                if (i <= currEvolLv)
                {
                    UpgradeTxts[i].color = Color.white;
                    HeroGraphics[i].color = Color.white;
                }
                else
                {
                    UpgradeTxts[i].color = Color.gray;
                    HeroGraphics[i].color = Color.gray;
                }

                // Only levels from index 3 upward add the extra equipment slot line. The leader
                // skill level is always the index plus one.
                if (i < 3)
                {
                    UpgradeTxts[i].text = string.Format("+{0}% Stats\nMax Active Skill Level:{1}\nLeader Skill Level:{2}",
                        ((HeroLogic)heroLogic).EvolveStatBoost(i), HeroLogic.EvolMaxActiveSkill(i), (i + 1));
                }
                else
                {
                    UpgradeTxts[i].text = string.Format("+{0}% Stats\nMax Active Skill Level:{1}\nLeader Skill Level:{2}\n+1 Equipment Slot",
                        ((HeroLogic)heroLogic).EvolveStatBoost(i), HeroLogic.EvolMaxActiveSkill(i), (i + 1));
                }

                // Only the current level and the next one animate; every other graphic is frozen
                // with a time scale of 0.
                HeroGraphics[i].timeScale = (i == currEvolLv || i == (currEvolLv + 1)) ? 1 : 0;

                if (i < Arrows.Length)
                {
                    // One arrow is shown, the one after the current level, pointing to the next
                    // step.
                    Arrows[i].gameObject.SetActive(i == currEvolLv);
                }
            }

            if (currEvolLv >= HeroLogic.sMaxEvolutionLevel)
            {
                UnlockButton.gameObject.SetActive(false);
                LockGroup.SetActive(false);
                PieceRequire.gameObject.SetActive(false);
            }
            else
            {
                // Unlocking needs at least as many collected pieces as the evolve cost. For
                // example, 12 pieces against a cost of 20 shows "12/20" and keeps the lock group
                // visible.
                var isUnlockable = ((HeroStat)heroLogic.CharacterStat).EvolutionPieceCollected >= ((HeroLogic)heroLogic).EvolveCost;
                UnlockButton.gameObject.SetActive(isUnlockable);
                LockGroup.SetActive(!isUnlockable);
                if (isUnlockable)
                {
                    // Old listeners are cleared because InitUI can run again on the same popup
                    // instance.
                    UnlockButton.onClick.RemoveAllListeners();
                    UnlockButton.onClick.AddListener(() =>
                    {
                        ((HeroLogic)heroLogic).Evolve();
                        OnButtonClose();
                    });
                }
                else
                {
                    PieceRequire.gameObject.SetActive(true);
                    PieceRequire.text = ((HeroStat)heroLogic.CharacterStat).EvolutionPieceCollected + "/" + ((HeroLogic)heroLogic).EvolveCost;
                }
            }
        }
    }
}
