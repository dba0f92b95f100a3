/*
 * Offers a reward with two paths: take the default amount, or get the larger amount by watching a
 * video. When no video is available, the video path is swapped for a gem purchase. The static Show
 * method stores the reward amounts and tracking event names in static fields, pushes the popup and
 * fills its texts. The button listeners added once in Awake read those static fields, so they
 * always use the values from the latest Show call. Every path ends with a gold rain through the
 * waves manager and then closes the popup. The skip and video paths also send a tracking event.
 */
using UnityEngine;
using UnityEngine.UI;

using RalraLia;
using TormeRix.Manager;
using TormeRix.Ads;

namespace TormeRix.UI
{
    /// <summary>
    /// The popup dialog to ask user to select reward with option to enhance it with watching video ads
    /// </summary>
    public class PopupEnhanceRewardAds : PopupBase
    {
        public Text PopupTitle;
        public Text PopupDescription;

        public Text RewardName;
        public Image RewardImage;
        public Text RewardAmount;

        public Button AdsButton;
        public Image AdsButtonImage;
        public Text AdsButtonText;

        public Button SkipButton;

        public Button BuyButton;
        public Text PriceText;

        /// <summary>
        /// Static, so Show can set the amounts before the popup instance's listeners run. Only one
        /// offer's values exist at a time.
        /// </summary>
        private static BigInteger sDefaultReward;
        private static BigInteger sAdsReward;
        private static string sSkipTrackingEvent;
        private static string sViewTrackingEvent;

		private const int BUY_DOUBLE_PRICE = 10;

        /// <summary>
        /// True from the video request until its result arrives. While set, the skip and video
        /// buttons are locked and the buy button is hidden.
        /// </summary>
        private bool mViewAds;

        public static PopupBase Show(string title, string description,
            string rewardName, Sprite rewardIcon, string rewardText, BigInteger defaultReward, BigInteger adsReward,
            string skipTrackingEvent, string viewTrackingEvent, string customAdsText="WATCH VIDEO"
            )
        {
            sDefaultReward = defaultReward;
            sAdsReward = adsReward;
            sSkipTrackingEvent = skipTrackingEvent;
            sViewTrackingEvent = viewTrackingEvent;

            var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupEnhanceRewardAds") as PopupEnhanceRewardAds;
            popup.PopupTitle.text = title;
            popup.PopupDescription.text = description;

            popup.RewardName.text = rewardName;
            popup.RewardImage.sprite = rewardIcon;
            popup.RewardAmount.text = rewardText;

            popup.AdsButtonText.text = customAdsText;

            popup.UpdateUI();

            return popup;
        }

        protected override void Awake()
        {
            base.Awake();

            SkipButton.onClick.AddListener(() => {
                SelectDefaultReward();
            });
            AdsButton.onClick.AddListener(() =>
            {
                ViewVideo();
                UpdateUI();

                TrackingManager.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", "Fairy");
            });
            BuyButton.onClick.AddListener(() =>
            {
                // With fewer than BUY_DOUBLE_PRICE gems the click does nothing and the popup stays
                // open; in that case UpdateUI has already greyed the button.
                if(GameDataManager.instance.GetCurrentGem() < BUY_DOUBLE_PRICE) {
					return;
				}
				GameDataManager.instance.UseGem(BUY_DOUBLE_PRICE);
				// The buy path pays out the same amount as a finished video.
				WavesManager.instance.SpawnGoldRain(sAdsReward, BUY_DOUBLE_PRICE, 4);
				OnButtonClose();
            });
        }

        void OnEnable()
        {
            AdsManager.instance.RegisterAdsVideoAvaiable(OnAdAvailable);
        }

        void OnDisable()
        {
            AdsManager.instance.UnregisterAdsVideoAvaiable(OnAdAvailable);
        }

        void SelectDefaultReward()
        {
			WavesManager.instance.SpawnGoldRain(sDefaultReward, BUY_DOUBLE_PRICE, 4);
            TrackingManager.instance.TrackEvent(sSkipTrackingEvent, "Choose", "NextTime");

			OnButtonClose();
        }

        void ViewVideo()
        {
            // Without a video nothing happens; the listener's following UpdateUI call then swaps
            // in the buy button.
            if (!AdsManager.instance.IsVideoAvaiable())
                return;
            mViewAds = true;
            AdsManager.instance.ShowVideo(OnAdsVideoEnd);
        }


        void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
        {
            // Only a video that ended without error pays the larger reward. The popup closes on
            // any result, so a failed video pays nothing at all.
            if (error == AdsManager.AdsVideoEndError.None)
            {
				WavesManager.instance.SpawnGoldRain(sAdsReward, BUY_DOUBLE_PRICE, 4);
                TrackingManager.instance.TrackEvent(sViewTrackingEvent, "Choose", "Video");
            }

            OnButtonClose();
            mViewAds = false;
        }

        void OnAdAvailable(bool avalable)
        {
            // Availability changes that arrive while the popup is hidden are ignored.
            if (!gameObject.activeSelf)
                return;

            UpdateUI();
        }

        void UpdateUI()
        {
            // The buy button replaces the video button only when no video is available and none is
            // playing; the two are never shown together.
            BuyButton.gameObject.SetActive(!mViewAds && !AdsManager.instance.IsVideoAvaiable());
            if(BuyButton.gameObject.activeSelf) {
                PriceText.text = BUY_DOUBLE_PRICE.ToString();
                BuyButton.image.material = GameDataManager.instance.GetCurrentGem() >= BUY_DOUBLE_PRICE ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            }

            AdsButton.gameObject.SetActive(!BuyButton.gameObject.activeSelf);
            AdsButton.interactable = !mViewAds && AdsManager.instance.IsVideoAvaiable();
            AdsButtonImage.material = AdsManager.instance.IsVideoAvaiable() ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            SkipButton.interactable = !mViewAds;
        }
    }
}
