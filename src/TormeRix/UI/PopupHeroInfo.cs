/*
 * Drives the hero details popup. It has a left column of hero buttons and a middle panel with the
 * animated avatar, DPS, name, element icon and evolution stars. It also has three tabs (level up,
 * skill up, equipment), which are components on the same object and call back through
 * GetCurrentFocusHero. mCurrentSelectedHero and mCurrentTab are indices into HeroButtons and
 * HeroTabs, and every refresh resolves the focused hero from them. While enabled, it listens to
 * HeroLogic level, skill and evolution events and to gold updates, and refreshes the DPS text and
 * the current tab from them.
 */
using TormeRix.Config;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.Manager;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
	public class PopupHeroInfo : PopupBase
	{
		[Header("Left Group")]
		public PopupHeroInfo_HeroButton[] HeroButtons;

		[Header("Middle Group")]
		public GameObject UnlockHeroObject;
		public GameObject LockHeroInfoObj;
		public Text LockHeroText;
		public GameObject HeroAvatarAnimationObj;
		public Text HeroDPSMidleText;
		public Text HeroLvAndNameText;
		public Image ElementIcon;
		public Button ElementHelperButton;
		public Image[] EvolStars;
		/// <summary>
		/// Filled in Awake in a fixed order (0 level up, 1 skill up, 2 equipment); mCurrentTab and
		/// the EHeroInfoTab cases in OnCurrencyUpdated index into this order.
		/// </summary>
		private PopupHeroInfo_Tab[] HeroTabs;

        [Header("Special Group")]
        public GameObject SpecialGroup;
        public Button SpecialGroup_UnlockButton;
        public GameObject SpecialGroup_UnlockInfo;
        public Text SpecialGroup_UnlockInfo_Text;
        public Image SpecialGroup_UnlockInfo_Ratio;

        /// <summary>
        /// Both start at 0, so the first opening shows the first hero button and the first tab.
        /// </summary>
        private int mCurrentSelectedHero;
        private int mCurrentTab;

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < HeroButtons.Length; i++)
            {
                // Copied into a local each iteration so every listener captures its own button
                // rather than the shared loop state.
                PopupHeroInfo_HeroButton btn = HeroButtons[i];
                btn.AvatarBtn.onClick.AddListener(() => {
                    OnHeroSelected(btn.HeroId);
                });

                // The button's own Awake also calls Init; its guard makes the hero lookup and
                // event subscription happen once, whichever call comes first.
                btn.Init();
            }

            HeroTabs = new PopupHeroInfo_Tab[3];
            HeroTabs[0] = gameObject.GetComponent<PopupHeroInfo_LevelUpTab>();
            HeroTabs[1] = gameObject.GetComponent<PopupHeroInfo_SkillUpTab>();
            HeroTabs[2] = gameObject.GetComponent<PopupHeroInfo_EquipmentTab>();

            for (int i = 0; i < HeroTabs.Length; ++i)
            {
                // A fresh copy per iteration; capturing i directly would make every tab listener
                // see the loop's final value, 3.
                int id = i;

                HeroTabs[id].GetTabButton().onClick.AddListener(() =>
                {
                    OnTabSelected(id);
                });
            }

            ElementHelperButton.onClick.AddListener(() => {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupElementInfo");
                // Places the element info popup at the helper button's screen position.
                popup.GetComponent<RectTransform>().position = ElementHelperButton.GetComponent<RectTransform>().position;
            });
        }

        /// <summary>
        /// Runs each time the popup is shown, redrawing the panel for the remembered hero and tab
        /// after hooking the events that OnDisable unhooks.
        /// </summary>
        private void OnEnable()
        {
            foreach (HeroLogic hero in Singleton<HeroesManager>.instance.Heroes.Values)
            {
                HeroLogic.OnLevelUp += OnHeroLevelUp;
                HeroLogic.OnSkillUp += OnHeroSkillUp;
                HeroLogic.OnEvol += OnHeroEvol;
            }

            SingletonMono<GameDataManager>.instance.OnGoldUpdated += OnCurrencyUpdated;

            OnHeroSelected(mCurrentSelectedHero);

            if(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroButtons[mCurrentSelectedHero].HeroId))
            {
                OnTabSelected(mCurrentTab);
            }
        }

        private void OnDisable()
        {
            foreach (HeroLogic hero in Singleton<HeroesManager>.instance.Heroes.Values)
            {
                HeroLogic.OnLevelUp -= OnHeroLevelUp;
                HeroLogic.OnSkillUp -= OnHeroSkillUp;
                HeroLogic.OnEvol -= OnHeroEvol;
            }

            SingletonMono<GameDataManager>.instance.OnGoldUpdated -= OnCurrencyUpdated;
        }

        /// <summary>
        /// Unhooks the tabs' notice handlers from the previous hero before the index changes, then
        /// hooks them to the new one, so only the focused hero's notices reach the tabs. Viewing
        /// "UnlockNotice" clears the new badge on that hero's button.
        /// </summary>
        private void OnHeroSelected(int id)
        {
            var currentFocusHero = GetCurrentFocusHero();
            for (int i = 0; i < HeroTabs.Length; i++)
            {
                currentFocusHero.OnNoticeUpdated -= HeroTabs[i].OnNoticeUpdated;
            }

            mCurrentSelectedHero = id;

            currentFocusHero = GetCurrentFocusHero();
            for (int i = 0; i < HeroTabs.Length; i++)
            {
                currentFocusHero.OnNoticeUpdated += HeroTabs[i].OnNoticeUpdated;
            }

            currentFocusHero.ViewNotice("UnlockNotice");

            for (int i = 0; i < HeroButtons.Length; i++)
            {
                // The selected button shows its border and cannot be clicked again; each button's
                // notice is refreshed afterwards because HeroButton hides its notice icon while
                // its border is active.
                var isSelected = i == id;
                HeroButtons[i].AvatarBorder.SetActive(isSelected);
                HeroButtons[i].AvatarBtn.interactable = !isSelected;
                HeroButtons[i].OnNoticeUpdated();
            }

			UpdateHeroAnimation();

			//update right group
			if(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroButtons[mCurrentSelectedHero].HeroId))
			{

				HeroAvatarAnimationObj.GetComponent<SkeletonGraphic>().material.color = Color.white;
                OnTabSelected(mCurrentTab);
				
				LockHeroInfoObj.SetActive(false);
				UnlockHeroObject.SetActive(true);
            }
			else
			{			
				LockHeroInfoObj.SetActive(true);
				UnlockHeroObject.SetActive(false);

                // A positive UnlockPrice is shown as a stage number (25 gives "Unlock this hero at
                // Stage 25"); zero or less shows the collect message instead.
                if (currentFocusHero.CharacterInfo.UnlockPrice > 0)
                {
                    LockHeroText.text = "Unlock this hero at Stage " + currentFocusHero.CharacterInfo.UnlockPrice;
                }
                else
                {
                    LockHeroText.text = string.Format("Collect {0} to unlock", currentFocusHero.CharacterInfo.Name);
                }

                // Takes the current tab out of its selected state while the locked panel is shown.
                HeroTabs[mCurrentTab].OnTabInteract(false);
			}

			UpdateFastData();
			HeroTabs[mCurrentTab].UpdateFastData();
			UpdateStars();

            HeroLvAndNameText.text = currentFocusHero.CharacterInfo.Name;
            if (currentFocusHero.CharacterInfo.CharacterElement != Element.None)
            {
                // The sprite file name is the element's numeric enum value.
                ElementIcon.sprite = ResourceManager.Load<Sprite>(string.Format("Assets/Resources_Asset/Common/Image/Elements/{0}.png", (int)currentFocusHero.CharacterInfo.CharacterElement));
                ElementIcon.gameObject.SetActive(true);
            }
            else
            {
                ElementIcon.gameObject.SetActive(false);
            }

            // Only the Yukiko entry with a negative evolution level gets the special group. With
            // enough evolution pieces it offers a buy button; otherwise it shows progress, e.g. 3
            // of 10 pieces fills 0.3 and reads "3/10".
            if (mCurrentSelectedHero == (int)EHeroName.Yukiko && (currentFocusHero.CharacterStat as HeroStat).EvolutionLevel < 0)
            {
                SpecialGroup.SetActive(true);
                if ((currentFocusHero.CharacterStat as HeroStat).EvolutionPieceCollected >= currentFocusHero.EvolveCost)
                {
                    // Listeners are cleared first because this method runs on every selection, and
                    // stacked listeners would each buy and reselect on a single click. The
                    // reselect redraws the panel with the hero now bought.
                    SpecialGroup_UnlockButton.onClick.RemoveAllListeners();
                    SpecialGroup_UnlockButton.onClick.AddListener(() =>
                    {
                        Singleton<HeroesManager>.instance.BuyHero((int)EHeroName.Yukiko);
                        SpecialGroup.SetActive(false);
                        OnHeroSelected((int)EHeroName.Yukiko);
                    });

                    SpecialGroup_UnlockButton.gameObject.SetActive(true);
                    SpecialGroup_UnlockInfo.SetActive(false);
                }
                else
                {
                    SpecialGroup_UnlockButton.onClick.RemoveAllListeners();
                    SpecialGroup_UnlockButton.gameObject.SetActive(false);
                    SpecialGroup_UnlockInfo.SetActive(true);
                    // The float cast avoids integer division, which would give 0 until the count
                    // reaches the cost.
                    SpecialGroup_UnlockInfo_Ratio.fillAmount = (float)(currentFocusHero.CharacterStat as HeroStat).EvolutionPieceCollected / currentFocusHero.EvolveCost;
                    SpecialGroup_UnlockInfo_Text.text = string.Format("{0}/{1}", (currentFocusHero.CharacterStat as HeroStat).EvolutionPieceCollected, currentFocusHero.EvolveCost);
                }
            }
            else
            {
                SpecialGroup.SetActive(false);
            }
		}

		/// <summary>
		/// Stores the tab, tells every tab whether it is the selected one, then refreshes
		/// currency-dependent data through OnCurrencyUpdated.
		/// </summary>
		private void OnTabSelected(int id)
		{
			var currentFocusHero = GetCurrentFocusHero();

			mCurrentTab = id;
			for (int i = 0; i < HeroTabs.Length; i++)
			{
				HeroTabs[i].OnTabInteract(mCurrentTab == i);
			}
			OnCurrencyUpdated();
		}

		/// <summary>
		/// Copies the skeleton data, initial skin, current skin and idle animation from a world
		/// SkeletonAnimation onto a UI SkeletonGraphic. Nothing changes if either component is
		/// missing.
		/// </summary>
		public static void UpdateUIHeroAnimation(SkeletonGraphic currentAni, HeroGraphic newData)
		{
			if (currentAni == null)
				return;

			SkeletonAnimation newAni = newData.GetComponent<SkeletonAnimation>();
			if (newAni == null)
				return;

			string newName = newData.mIdleAniName;
			// Returns early only when the data asset and initial skin match and both current skins
			// exist with equal names, so reopening the same hero does not restart its animation; a
			// null skin on either side forces a rebuild.
			if(currentAni.SkeletonDataAsset == newAni.SkeletonDataAsset && currentAni.initialSkinName == newAni.initialSkinName)
			{
				if (currentAni.Skeleton.Skin != null && newAni.Skeleton.Skin != null)
				{
					if (currentAni.Skeleton.Skin.name == newAni.Skeleton.Skin.name)
						return;
				}
			}

			currentAni.skeletonDataAsset = newAni.SkeletonDataAsset;
			currentAni.initialSkinName = newAni.initialSkinName;
			
			// Rebuilds the skeleton from the newly assigned data. It must follow those assignments
			// and precede SetSkin and SetAnimation, which act on the rebuilt skeleton.
			currentAni.Initialize(true);

			if (newAni.Skeleton.Skin != null)
				currentAni.Skeleton.SetSkin(newAni.Skeleton.Skin.name);

			currentAni.AnimationState.SetAnimation(0, newName, true);
			// Turning the object off and on sends the graphic through Unity's OnDisable and
			// OnEnable.
			currentAni.gameObject.SetActive(false);
			currentAni.gameObject.SetActive(true);
		}

		/// <summary>
		/// A level change alters DPS, so the middle text and the open tab's full data are
		/// refreshed.
		/// </summary>
		private void OnHeroLevelUp()
		{
			var currentFocusHero = GetCurrentFocusHero();
			UpdateFastData();
			HeroTabs[mCurrentTab].UpdateData();
		}

		private void OnHeroSkillUp()
		{
			HeroTabs[mCurrentTab].UpdateData();
		}

		/// <summary>
		/// Evolution can change the hero's skin and star count, so the avatar animation and the
		/// stars are redrawn.
		/// </summary>
		private void OnHeroEvol()
		{
			UpdateHeroAnimation();
			UpdateStars();

			HeroTabs[mCurrentTab].UpdateData();
		}

		private void UpdateHeroAnimation()
		{
			UpdateUIHeroAnimation(HeroAvatarAnimationObj.GetComponent<SkeletonGraphic>(), GetCurrentFocusHero().mCharacterGraphic as HeroGraphic);
		}

		private void UpdateStars()
		{
			var hero = GetCurrentFocusHero();
			// Locked heroes use -1 so every star is greyed. An unlocked hero at evolution level 2
			// shows stars 0 to 2 with the default material and greys the rest.
			var level = Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroButtons[mCurrentSelectedHero].HeroId) ? GetCurrentFocusHero().CharacterStat.EvolutionLevel : -1;
			for (int i = 0; i < EvolStars.Length; i++)
			{
				var isShow = i <= level;

				EvolStars[i].material = isShow ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
			}
		}

		/// <summary>
		/// Only the Upgrade and Skill tabs refresh on gold changes. Those enum values are compared
		/// with mCurrentTab, so they must equal the tabs' indices in HeroTabs.
		/// </summary>
		private void OnCurrencyUpdated()
		{
			switch (mCurrentTab)
			{
				case (int)EHeroInfoTab.Upgrade:
				case (int)EHeroInfoTab.Skill:
					HeroTabs[mCurrentTab].UpdateFastData();
					break;
			}
		}

		public void UpdateFastData()
		{
			HeroDPSMidleText.text = "DPS " + GetCurrentFocusHero().GetCurrentDPS().ToDisplayString();
		}

		/// <summary>
		/// Maps the selected index to its button's HeroId; the tabs reach the focused hero through
		/// this call on their parent.
		/// </summary>
		public HeroLogic GetCurrentFocusHero()
		{
			return Singleton<HeroesManager>.instance.GetCreatedHero(HeroButtons[mCurrentSelectedHero].HeroId);
		}
	}
}
