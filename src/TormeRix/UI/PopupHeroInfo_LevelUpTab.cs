/*
 * Drives the level-up tab of the hero info popup. It shows the focused hero's level, damage and HP
 * with next-level gains, and the level-up price. It also shows leader status, the leader skill and
 * the passive skill row, and switches between the evolve and collection buttons. Every read goes
 * through mParent.GetCurrentFocusHero(), so the tab shows whichever hero the parent popup focuses
 * at the time of the call. OnTabInteract switches the tab's display objects and refreshes it.
 * UpdateData does the full refresh and ends by calling UpdateFastData, and OnNoticeUpdated handles
 * the evolution badges and piece counter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;

namespace TormeRix.UI
{
    /// <summary>
    /// Lives on the same GameObject as the PopupHeroInfo it reads from; the mParent link is set in
    /// the base Awake.
    /// </summary>
    public class PopupHeroInfo_LevelUpTab : PopupHeroInfo_Tab
    {
        [Header("Child Objects")]

        public GameObject[] DisplayObjs;
        public Text CurrentLevel;

        public Text HeroDPSRightText;
        public Text HeroDeltaDPSRightText;
        public Text HeroHPRightText;
        public Text HeroDeltaHPRightText;

        public Button LevelUpButton;
        public Image LevelUpButtonImage;
        public Text LevelUpPriceText;

        public Button LeaderButton;
        public Image LeaderButtonImage;
        public Text LeaderButtonText;

        public Text LeaderSkillName;
        public Text LeaderSkillDescription;
        public Text LeaderSkillActivaed;
        public Image LeaderSkillImage;

        public Button DamageInfoButton;

        /// <summary>
        /// Matched by index to the first evolution level's PassiveSkills list; UpdateData reads
        /// PassiveSkills[i] for every element, so that list needs at least as many entries as this
        /// array.
        /// </summary>
        public PassiveSkillElement[] PassiveSkillObjs;
        public Image PassiveSkillLineDeco;

        public Button EvolButton;
        public Button CollectionButton;
        public Button EvolInfo;
        public Image EvolInfoImage;
        public Text EvolButtonText;

        public GameObject TabNotice;
        public GameObject NoticeEvol;
        public GameObject NoticeLevelUp;

        /// <summary>
        /// Played together as one burst when the level-up button is pressed.
        /// </summary>
        public ParticleSystem[] ParticleEffects;

        protected override void Awake()
        {
            base.Awake();
            // The level-up runs first, then the effects play only if none is already playing, so
            // fast repeated presses do not restart a running burst. The early return skips only
            // the effect, not the level-up.
            LevelUpButton.onClick.AddListener(() => {
                mParent.GetCurrentFocusHero().LevelUp();
                foreach (var particle in ParticleEffects){
                    if (particle.isPlaying)
                        return;
                }
                foreach (var particle in ParticleEffects){
                    particle.Play();
                }
            });

            LeaderButton.onClick.AddListener(() => {
                // After setting the leader, UpdateData greys out the leader button and marks the
                // leader skill as active.
                Singleton<HeroesManager>.instance.SetLeaderHero(null, mParent.GetCurrentFocusHero().CharacterInfo.id);
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CHARACTER_LEADER.ToString(), "Type", mParent.GetCurrentFocusHero().CharacterInfo.Name);
                UpdateData();
            });

            DamageInfoButton.onClick.AddListener(() => {
                var heroLogic = mParent.GetCurrentFocusHero();
                // The pushed popup is filled line by line, and each stat line adds a green bonus
                // part only when that bonus is positive.
                var valueDisplay = SingletonMono<PopUpManager>.instance.PushPopup("PopupDamageInfo") as PopupDamageInfo;

                var currentDamage = heroLogic.CurrentDamage;
                // The bonus is GetNormalDamage().GetValue() minus CurrentDamage; e.g. 1000 current
                // and 1250 normal shows "1000 + 250".
                var bonusDamage = heroLogic.GetNormalDamage().GetValue() - currentDamage;
                if (bonusDamage > (BigInteger)0)
                    valueDisplay.DamageText.text = string.Format("DAMAGE PER HIT: {0} <color=#00FF00>+ {1}</color>", currentDamage.ToDisplayString(), bonusDamage.ToDisplayString());
                else
                    valueDisplay.DamageText.text = string.Format("DAMAGE PER HIT: {0}", currentDamage.ToDisplayString());

                // Crit chance is scaled by 100 to a percent, and the bonus is rounded to one
                // decimal; e.g. CritChange 0.05 gives 5%, and GetCritRate 0.075 gives 7.5 - 5 =
                // 2.5, shown as "5% + 2.5%".
                float baseCritRate = heroLogic.CharacterInfo.CritChange * 100;
                float bonusCritRate = Utility.NormalizeFloat(heroLogic.GetCritRate() * 100 - baseCritRate, 1);
                if (bonusCritRate > 0)
                    valueDisplay.CritRateText.text = string.Format("CRITICAL RATE: {0}% <color=#00FF00>+ {1}%</color>", Utility.NormalizeFloat(baseCritRate, 1), bonusCritRate);
                else
                    valueDisplay.CritRateText.text = string.Format("CRITICAL RATE: {0}%", Utility.NormalizeFloat(baseCritRate, 1));

                float baseCritDamage = heroLogic.CharacterInfo.CritDamage * 100;
                float bonusCritDamage = Utility.NormalizeFloat(heroLogic.GetCritDMGRate() * 100 - baseCritDamage, 1);
                if (bonusCritDamage > 0)
                    valueDisplay.CritDamText.text = string.Format("CRITICAL DAMAGE: {0}% <color=#00FF00>+ {1}%</color>", Utility.NormalizeFloat(baseCritDamage, 1), bonusCritDamage);
                else
                    valueDisplay.CritDamText.text = string.Format("CRITICAL DAMAGE: {0}%", Utility.NormalizeFloat(baseCritDamage, 1));

                // Attack speed is a time in seconds, so a gain is a reduction and is shown with a
                // minus sign. For example, a base of 1.20s and a GetNormalAttackSpeed result of
                // 0.95s shows "1.2s - 0.25s".
                float baseAttackSpeed = heroLogic.CharacterStat.AttackSpeed;
                float attackSpeedReduction = Utility.NormalizeFloat(baseAttackSpeed - heroLogic.GetNormalAttackSpeed(baseAttackSpeed), 2);
                if (attackSpeedReduction > 0)
                    valueDisplay.SpeedText.text = string.Format("ATTACK SPEED: {0}s <color=#00FF00>- {1}s</color>", Utility.NormalizeFloat(baseAttackSpeed, 2), attackSpeedReduction);
                else
                    valueDisplay.SpeedText.text = string.Format("ATTACK SPEED: {0}s", Utility.NormalizeFloat(baseAttackSpeed, 2));

                // Places the popup at the info button's position.
                valueDisplay.GetComponent<RectTransform>().position = DamageInfoButton.GetComponent<RectTransform>().position;
            });

            // All three evolution buttons share one handler; UpdateData decides which of them is
            // visible.
            EvolInfo.onClick.AddListener(OnEvolButtonPressed);
            EvolButton.onClick.AddListener(OnEvolButtonPressed);
            CollectionButton.onClick.AddListener(OnEvolButtonPressed);
        }

        /// <summary>
        /// enable true means this tab is selected. Its button then becomes non-interactable with no
        /// material, while an unselected tab's button stays clickable and greyed.
        /// </summary>
        public override void OnTabInteract(bool enable)
        {
            TabButton.interactable = !enable;
            TabButton.GetComponent<Image>().material = TabButton.interactable ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
            TabText.color = enable ? new Color(0.563f, 0.730f, 0.820f, 1) : new Color(0.512f, 0.555f, 0.539f, 1);
            foreach (var displayObj in DisplayObjs)
            {
                displayObj.SetActive(enable);
            }

            UpdateData();
            // Runs after TabButton.interactable is set, because the tab-level badge only shows
            // while the tab is unselected.
            OnNoticeUpdated();

            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CHARACTER_LEVELUP.ToString() + "_Tab");
        }

        /// <summary>
        /// Full refresh: the evolution buttons, then the fast values, then the leader state, the
        /// leader skill and the passive row.
        /// </summary>
        public override void UpdateData()
        {
            // Does nothing while this GameObject is inactive, so the tab has to be refreshed again
            // once it is shown.
            if (!gameObject.activeSelf)
                return;

            var heroLogic = mParent.GetCurrentFocusHero(); 
            // Below max evolution only the evolve button shows, and at max the collection button
            // replaces it. EvolInfo is hidden in both cases.
            if (heroLogic.GetMaxEvolLevel() > heroLogic.CharacterStat.EvolutionLevel)
            {
                EvolButton.gameObject.SetActive(true);
                EvolInfo.gameObject.SetActive(false);
                CollectionButton.gameObject.SetActive(false);
            }
            else
            {
                EvolButton.gameObject.SetActive(false);
                EvolInfo.gameObject.SetActive(false);
                CollectionButton.gameObject.SetActive(true);
            }

            UpdateFastData();

            // Once the hero is leader the button is disabled and greyed, so leadership can be set
            // here but not removed.
            LeaderButton.interactable = !heroLogic.IsLeader();
            LeaderButtonImage.material = heroLogic.IsLeader() ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
            LeaderButtonText.text = heroLogic.IsLeader() ? "Current\nLeader" : "Set Leader";

            LeaderSkillActivaed.text = heroLogic.IsLeader() ? "<color=#00FF00>Actived</color>" : "<color=#FF0000>Deactived</color>";
            // The leader skill is always the first passive skill of evolution level 0, whatever
            // the hero's current evolution. Its description is a format string whose {0} receives
            // the first effect's Damage.
            var leaderSkill = heroLogic.CharacterInfo.EvolutionLevelInfos[0].PassiveSkills[0];
            LeaderSkillName.text = leaderSkill.Name;
            LeaderSkillDescription.text = string.Format(leaderSkill.Description, leaderSkill.SkillEffects[0].Damage);
            LeaderSkillImage.sprite = ResourceManager.Load<Sprite>(leaderSkill.AvatarPath);

            int availableSkillCount = 0;
                // An element counts as available when its lock image is hidden after UpdateData
                // with the hero's level.
                for (int i = 0; i < PassiveSkillObjs.Length; i++){
                    PassiveSkillObjs[i].UpdateData(heroLogic.CharacterInfo.EvolutionLevelInfos[0].PassiveSkills[i], heroLogic.CharacterStat.Level);
                    if (!PassiveSkillObjs[i].LockImage.activeSelf)
                        availableSkillCount++;
                }
            // The line fills in equal segments between available skills. With 4 elements and 3
            // unlocked, the fill is 1/3 × 2 ≈ 0.67, and with 0 or 1 unlocked it stays empty.
            if (availableSkillCount > 1)//Have at least 2 available skill
                PassiveSkillLineDeco.fillAmount = (1f / (PassiveSkillObjs.Length - 1)) * (availableSkillCount - 1);
            else
                PassiveSkillLineDeco.fillAmount = 0;
        }

        /// <summary>
        /// Refreshes only the values that change with level and gold, so it stays cheaper than
        /// UpdateData, which also calls it.
        /// </summary>
        public override void UpdateFastData()
        {
            if (!gameObject.activeSelf)
                return;

            var heroLogic = mParent.GetCurrentFocusHero();

            CurrentLevel.text = "LEVEL " + heroLogic.CharacterStat.Level;

            HeroDPSRightText.text = heroLogic.CurrentDamage.ToDisplayString();
            // The delta lines show what the next level adds, with the prefix "LV UP +".
            HeroDeltaDPSRightText.text = "LV UP +" + heroLogic.GetNextLevelBonusDPSDisplay().ToDisplayString();
            HeroHPRightText.text = heroLogic.GetMaxHP().ToDisplayString();
            HeroDeltaHPRightText.text = "LV UP +"  + heroLogic.GetNextLevelBonusHP().ToDisplayString();

            var price = heroLogic.CharacterStat.DamageUpgradePrice;
            // True when current gold covers the price; it enables the button and removes the
            // grey.
            var canAfford = SingletonMono<GameDataManager>.instance.GetCurrentGold() >= price;
            LevelUpButton.interactable = canAfford;
            // The grey material marks an unaffordable level-up, and the price text is shown either
            // way.
            LevelUpButtonImage.material = canAfford ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;

            LevelUpPriceText.text = price.ToDisplayString();
        }

        /// <summary>
        /// Shows collected pieces over the evolve cost, e.g. "12/30". The tab badge needs both an
        /// unselected tab and an "EvolNotice", and the level-up badge is always hidden.
        /// </summary>
        public override void OnNoticeUpdated()
        {
            var heroLogic = mParent.GetCurrentFocusHero();

            EvolButtonText.text = heroLogic.CharacterStat.EvolutionPieceCollected + "/" + heroLogic.EvolveCost;
            TabNotice.SetActive(TabButton.interactable && heroLogic.HasNewNotice("EvolNotice"));
            NoticeEvol.SetActive(heroLogic.HasNewNotice("EvolNotice"));
            NoticeLevelUp.SetActive(false);
        }

        /// <summary>
        /// Opens the evolution popup for the focused hero. When the hero has fewer pieces than
        /// EvolveCost, it first calls ViewNotice("EvolNotice", true); otherwise the notice is left
        /// as it is.
        /// </summary>
        private void OnEvolButtonPressed()
        {
            var heroLogic = mParent.GetCurrentFocusHero();
            if (heroLogic.CharacterStat.EvolutionPieceCollected < heroLogic.EvolveCost)
            {
                heroLogic.ViewNotice("EvolNotice", true);
            }
            var newPopup = SingletonMono<PopUpManager>.instance.PushPopup("PopupEvolHero") as PopupEvolHero;
            newPopup.InitUI(heroLogic);
        }
    }
}
