/*
 * Drives the skill-up tab of the hero info popup. It shows the hero description and the active
 * skill's name, icon, level and description for the current evolution, plus the upgrade button and
 * its price. Each refresh reads the hero from mParent.GetCurrentFocusHero(). UpdateData fills the
 * text that rarely changes and then calls UpdateFastData, which swaps the upgrade button for
 * max-level text once the skill level reaches HeroLogic.EvolMaxActiveSkill for the current
 * evolution. OnNoticeUpdated applies the same cap, so the "UpgradeSkillNotice" badges show only
 * while an upgrade is still possible.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupHeroInfo_SkillUpTab : PopupHeroInfo_Tab
    {
        [Header("Child Objects")]

        public GameObject[] DisplayObjs;
        public Text HeroDescription;


        public Button SkillUpButton;
        public Image SkillUpButtonImage;

        public Text SkillUpPriceText;

        public Text ActiveSkillName;
        public Image ActiveSkillImage;
        public Text ActiveSkillLevel;
        public Text ActiveSkillDescription;

        public GameObject TabNotice;
        public GameObject NoticeUpgradeSkill;

        public Text MaxSkillLevelText;

        protected override void Awake()
        {
            base.Awake();
            SkillUpButton.onClick.AddListener(() =>
            {
                // Outside a running tutorial, pressing the button first marks tutorial 10 done
                // through ForceDoneTutorial, then levels the skill.
                if (!SingletonMono<TutorialManager>.instance.OnTutorial)
                {
                    SingletonMono<TutorialManager>.instance.ForceDoneTutorial(10);
                }
                mParent.GetCurrentFocusHero().SkillUp();
                // The badges are refreshed after the level change, because reaching the cap hides
                // them.
                OnNoticeUpdated();
            });
        }

        public override void OnTabInteract(bool enable)
        {
            // Same selection rule as the level-up tab: the selected tab's button is disabled and
            // not greyed.
            TabButton.interactable = !enable;
            TabButton.GetComponent<Image>().material = TabButton.interactable ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
            TabText.color = enable ? new Color(0.563f, 0.730f, 0.820f, 1) : new Color(0.512f, 0.555f, 0.539f, 1);
            foreach (var displayObj in DisplayObjs)
            {
                displayObj.SetActive(enable);
            }

            UpdateData();
            OnNoticeUpdated();

            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CHARACTER_SKILL.ToString() + "_Tab");
        }

        public override void UpdateData()
        {
            if (!gameObject.activeSelf)
                return;

            var heroLogic = mParent.GetCurrentFocusHero();

            // A negative evolution level is clamped to 0, so that EvolutionLevelInfos is never
            // indexed below zero. For example, -1 reads entry 0.
            int evolLevel = heroLogic.CharacterStat.EvolutionLevel >= 0 ? heroLogic.CharacterStat.EvolutionLevel : 0;

            HeroDescription.text = heroLogic.CharacterInfo.HeroDescription;
            ActiveSkillName.text = heroLogic.CharacterInfo.EvolutionLevelInfos[evolLevel].ActiveSkill.Name;
            ActiveSkillImage.sprite = ResourceManager.Load<Sprite>(heroLogic.CharacterInfo.EvolutionLevelInfos[evolLevel].ActiveSkill.AvatarPath);
            ActiveSkillLevel.text = "Level " + heroLogic.CharacterStat.SkillLevel[(int)ECharacterSkill.ActiveSkill1];
            // The description's {0} receives this evolution's skill Damage as display text, and a
            // newline is appended.
            ActiveSkillDescription.text = string.Format(heroLogic.CharacterInfo.EvolutionLevelInfos[evolLevel].ActiveSkill.Description, heroLogic.CharacterInfo.EvolutionLevelInfos[evolLevel].ActiveSkill.Damage.ToDisplayString()) + "\n";

            UpdateFastData();
        }

        public override void UpdateFastData()
        {
            if (!gameObject.activeSelf)
                return;

            var heroLogic = mParent.GetCurrentFocusHero();

            // At or above the cap for the current evolution, the button is hidden, the max text is
            // shown, and the price is never computed.
            if (heroLogic.CharacterStat.SkillLevel[(int)ECharacterSkill.ActiveSkill1] >= HeroLogic.EvolMaxActiveSkill(heroLogic.CharacterStat.EvolutionLevel))
            {
                SkillUpButton.gameObject.SetActive(false);
                MaxSkillLevelText.gameObject.SetActive(true);
                return;
            }
            else
            {
                SkillUpButton.gameObject.SetActive(true);
                MaxSkillLevelText.gameObject.SetActive(false);
            }

            // The price comes from the stat object, and affordability against current gold drives
            // both the interactable state and the grey material.
            var price = heroLogic.CharacterStat.GetCurrentSkillPrice();
            var canAfford = SingletonMono<GameDataManager>.instance.GetCurrentGold() >= price;
            SkillUpButton.interactable = canAfford;
            SkillUpButtonImage.material = canAfford ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            SkillUpPriceText.text = price.ToDisplayString();
        }

        public override void OnNoticeUpdated()
        {
            var heroLogic = mParent.GetCurrentFocusHero();
            // Uses the same cap test as UpdateFastData, so the badges disappear exactly when the
            // upgrade button does.
            var isMaxSkillLevel = heroLogic.CharacterStat.SkillLevel[(int)ECharacterSkill.ActiveSkill1] >= HeroLogic.EvolMaxActiveSkill(heroLogic.CharacterStat.EvolutionLevel);
            TabNotice.SetActive(TabButton.interactable && heroLogic.HasNewNotice("UpgradeSkillNotice") && !isMaxSkillLevel);
            NoticeUpgradeSkill.SetActive(heroLogic.HasNewNotice("UpgradeSkillNotice") && !isMaxSkillLevel);
        }
    }
}
