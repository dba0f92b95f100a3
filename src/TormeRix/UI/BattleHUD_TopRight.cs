/*
 * Runs the top-right battle menu: a sub menu opened and closed by swapping positions with its open
 * button, shortcut buttons that push popups, and badge dots showing pending shop, casino, gacha
 * and achievement items. Awake hides the bundle and promo buttons, parks the sub menu off-screen,
 * binds every button and subscribes to manager events that recompute the badges. Update polls for
 * a free package once game data is ready. Tutorial events can force the menu open, and
 * GetFreeChestTarget reports whichever object currently shows the gacha entry.
 */
using UnityEngine;
using UnityEngine.UI;
using ScrollView.SelectionGroup;
using RalraLia;
using DG.Tweening;
using TormeRix.UI;
using TormeRix.Manager;
using TormeRix.IAP;

namespace TormeRix.UI
{
	public class BattleHUD_TopRight : SingletonMono<BattleHUD_TopRight> 
	{
		public GameObject SubMenuObj;
		public Button OpenSubMenu;
		public Button CloseSubMenu;
		public Button SettingBtn;
        public Button CasinoBtn;
        public Button ShopBtn;
		public Button DailyRewardBtn;
		public Button GachaBtn;
		public Button CheatBtn;
		public Button AchievementBtn;
		public ScrollRect MenuScrollView;

		public GameObject SubMenuNotice;
        public GameObject CasinoNotice;
		public GameObject ShopNotice;
		public GameObject GachaNotice;
		public GameObject AchievementNotice;

		public Button BundlePacksBtn;
		public Button PromoPackBtn;
		public Text PromoPackBtnText;
        public GameObject PromoPackNotice;
		public GameObject BundlePackNotice;

		/// <summary>
		/// Resting world position shared by the open button and the sub menu; whichever of the two
		/// is hidden sits 9999 units above it.
		/// </summary>
		private Vector3 mSubMenuOriginPos;

        /// <summary>
        /// Promo bundle product ids, checked in this order when the promo button is pressed; the
        /// first available one wins.
        /// </summary>
        private static string[] sPromoPackList = new string[] { "legacygrimm.grimm.legacy.starter_pack", "legacygrimm.grimm.santa_pack_1", "legacygrimm.grimm.beast_ultimate", "legacygrimm.grimm.santa_pack_2" };

        private void Awake()
		{
			// The bundle and promo buttons stay hidden until OnIAPBundleUpdated decides they
			// apply.
			BundlePacksBtn.gameObject.SetActive (false);
			PromoPackBtn.gameObject.SetActive (false);
			BundlePackNotice.SetActive (false);

			mSubMenuOriginPos = OpenSubMenu.transform.position;
			OpenSubMenu.transform.position = mSubMenuOriginPos;
			// The sub menu starts closed, parked 9999 units above the open button's spot.
			SubMenuObj.transform.position = mSubMenuOriginPos + new Vector3(0, 9999, 0);
			if(OpenSubMenu != null)
				OpenSubMenu.onClick.AddListener(()=> TriggerSubMenu(true));
			if(CloseSubMenu != null)
				CloseSubMenu.onClick.AddListener(()=> TriggerSubMenu(false));
			if(SettingBtn != null)
				SettingBtn.onClick.AddListener(()=> { SingletonMono<PopUpManager>.instance.PushPopup("PopupSetting_iOS", null);});
			if(CasinoBtn != null)
                CasinoBtn.onClick.AddListener (() => {SingletonMono<PopUpManager>.instance.PushPopup("PopupCasino", null);SingletonMono<TrackingManager>.instance.TrackEvent (TrackType.CASINO.ToString());});
			if(GachaBtn != null)
                GachaBtn.onClick.AddListener(()=> { var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop; popup.OnTabSelected(PopupAllShop.eShopType.Gacha); });
			if (DailyRewardBtn != null)
				DailyRewardBtn.onClick.AddListener (() => { SingletonMono<PopUpManager>.instance.PushPopup("PopupDailyReward", null);});

			CheatBtn.gameObject.SetActive (false);
			if(CheatBtn != null)
				CheatBtn.onClick.AddListener(()=> { SingletonMono<PopUpManager>.instance.PushPopup("PopUpCheat", null);});
			if (AchievementBtn != null)
				AchievementBtn.onClick.AddListener (() => {SingletonMono<PopUpManager>.instance.PushPopup("PopupAchievement", null);AchievementNotice.SetActive (false);OnNoticeUpdated();});
			if (BundlePacksBtn != null)
				BundlePacksBtn.onClick.AddListener (() => {var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop; popup.OnTabSelected(PopupAllShop.eShopType.Package);});
			if (PromoPackBtn != null)
				PromoPackBtn.onClick.AddListener (() => {
					// Scans in list order and stops at the first id GameDataManager reports as
					// available; if none is, the press does nothing.
					string targetbundle = string.Empty;
					for(int i=0; i<sPromoPackList.Length; i++)
					{
						if(SingletonMono<GameDataManager>.instance.IsBundleAvaialbe(sPromoPackList[i], true))
						{
							targetbundle = sPromoPackList[i];
							break;
						}
					}
					if(!string.IsNullOrEmpty(targetbundle))
					{
						var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupBundleInfo", null).GetComponent<PopupBundleInfo>();
						popup.LoadData(targetbundle, PopupAllShop_PackageTab.GetBundlePack(targetbundle).Data);
						// Records with GameDataManager that this bundle was viewed.
						SingletonMono<GameDataManager>.instance.ViewBundle(targetbundle);
					}
				});
			if (ShopBtn != null)
				ShopBtn.onClick.AddListener (() => { var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop; popup.OnTabSelected(PopupAllShop.eShopType.Diamond); });

			SingletonMono<CasinoManager>.instance.OnNoticeUpdated += OnNoticeUpdated;
			SingletonMono<GameDataManager>.instance.OnFreeGacha += OnNoticeUpdated;
			SingletonMono<GameDataManager>.instance.OnDiamondUpdated += OnNoticeUpdated;
			SingletonMono<TutorialManager>.instance.OnTutorialEvent += onTutorialEvent;
			SingletonMono<GameDataManager>.instance.OnIAPBundleUpdated += OnIAPBundleUpdated;
			// Runs once so the badges match the current state before any event arrives.
			OnNoticeUpdated ();
		}

		private void Update()
		{
			if (!SingletonMono<GameDataManager>.instance.IsReady ())
				return;

			UpdatePromoPack ();

			// Catches a free package appearing without an event. While the shop notice's parent is
			// inactive, OnNoticeUpdated keeps the notice off, so this call repeats every frame.
			if (!ShopNotice.activeSelf && SingletonMono<IAPManager>.instance.IsFreePackageAvaiable () && SingletonMono<TutorialManager>.instance.IsCompleteTutorial (12)) {
				OnNoticeUpdated ();
			}
		}

		/// <summary>
		/// Each badge shows only when its condition holds and its parent object is active, so a
		/// badge under a hidden button stays off. The sub-menu badge is the OR of the four; for
		/// example, a free chest alone lights GachaNotice and therefore SubMenuNotice.
		/// AchievementNotice is not recomputed here; only the achievement button clears it.
		/// </summary>
		public void OnNoticeUpdated()
		{
			ShopNotice.SetActive(SingletonMono<TutorialManager>.instance.IsCompleteTutorial(12) && SingletonMono<IAPManager>.instance.IsFreePackageAvaiable() && ShopNotice.transform.parent.gameObject.activeSelf);
            CasinoNotice.SetActive(SingletonMono<CasinoManager>.instance.IsNoticeActive() && CasinoNotice.transform.parent.gameObject.activeSelf);
			GachaNotice.SetActive(SingletonMono<GameDataManager>.instance.HasFreeChest() && GachaNotice.transform.parent.gameObject.activeSelf);
			SubMenuNotice.SetActive(ShopNotice.activeSelf || CasinoNotice.activeSelf || GachaNotice.activeSelf || AchievementNotice.activeSelf);
		}

		private void TriggerSubMenu(bool open)
		{
			if (open) {
				// Resets the scroll content to y = 0 so the list opens at its start.
				Vector3 originScrollRectPos = MenuScrollView.content.localPosition;
				originScrollRectPos.y = 0.0f;
				MenuScrollView.content.localPosition = originScrollRectPos;

				// Swaps positions: the open button jumps 9999 up and the sub menu takes its place.
				// Closing reverses the swap.
				OpenSubMenu.transform.position = mSubMenuOriginPos + new Vector3 (0, 9999, 0);
				SubMenuObj.transform.position = mSubMenuOriginPos;
			} else {
				OpenSubMenu.transform.position = mSubMenuOriginPos;
				SubMenuObj.transform.position = mSubMenuOriginPos + new Vector3(0, 9999, 0);
			}
		}

		private void onTutorialEvent(int id, TutorialManager.ETutorialEventTrigger trigger)
		{
			// When tutorial steps 4 or 13 spawn their object, the sub menu is forced open, which
			// also makes GetFreeChestTarget return the gacha button.
			if (trigger == TutorialManager.ETutorialEventTrigger.SpawnGameObject) {
				if (id == 4 || id == 13) {
					TriggerSubMenu (true);
				}
			}
		}

		/// <summary>
		/// Tells which object currently shows the free-chest entry. While the open button sits near
		/// its origin (y under 5000, well short of the 9999 offset), the menu is closed and the
		/// open button is returned; otherwise the gacha button inside the open menu is returned.
		/// </summary>
		public GameObject GetFreeChestTarget()
		{
			if (OpenSubMenu.transform.position.y < 5000.0f) {
				return OpenSubMenu.gameObject;
			}

			return GachaBtn.gameObject;
		}

		private void OnIAPBundleUpdated(string packageName) {
			// The bundle button shows if any bundle or booster upgrade is available. Only then is
			// its notice refreshed and the promo button hidden.
			BundlePacksBtn.gameObject.SetActive (SingletonMono<GameDataManager> .instance .IsAnyBundleAvaialbe () || BoosterUpgradeTemplate.IsBoosterAvailable ());

			if (BundlePacksBtn.gameObject.activeSelf) {
				BundlePackNotice.SetActive (SingletonMono<GameDataManager>.instance.IsBundleNoticeAvailable ());

				PromoPackBtn.gameObject.SetActive (false);

				UpdatePromoPack ();
			}
		}

		private void UpdatePromoPack()
		{

		}
	}
}
