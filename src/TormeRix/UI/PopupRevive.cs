/*
 * Offers a revive paid with gems or earned with a rewarded video, or lets the player skip. The
 * result goes to the first entry of WavesManager's mEnemies through OnAcceptPopupRevive or
 * OnCancelPopupRevive. A five-second countdown cancels on its own and pauses while a video plays.
 * Button states follow the gem balance, video availability and whether a video is playing; Update
 * polls the balance, and an ad-availability callback registered while the popup is enabled also
 * refreshes them.
 */
using RalraLia;
using RalraLia.CustomWidget;
using TormeRix.Manager;
using TormeRix.Ads;
using TormeRix.Cloud;
using TormeRix.Config;
using TormeRix.Network;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TormeRix.UI
{
    public class PopupRevive : PopupBase
    {
        public Button SkipButton;
        public Button BuyButton;
        public Image BuyButtonImage;
        public Button AdsButton;
        public Image AdsButtonImage;

        /// <summary>
        /// True while a video is showing. It pauses the countdown and gem polling and disables
        /// every button.
        /// </summary>
        bool mViewAds=false;
        /// <summary>
        /// Cached result of the last gem check, so UpdateUI runs only when it changes.
        /// </summary>
        bool mEnoughGem = false;

        /// <summary>
        /// Seconds left before the automatic cancel. OnEnable sets it to 5 before the first Update,
        /// replacing this initial 10.
        /// </summary>
        float mCloseTime = 10f;

        /// <summary>
        /// Gems spent by ReviveByGem, and the amount the balance is compared against.
        /// </summary>
        int GEM_COST = 10;

        #region UI Callback
        void TrackRevive(string type)
            {SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.REVIVE.ToString(), "Choose", type);}
        protected override void Awake()
        {
            base.Awake();
            SkipButton.onClick.AddListener(() =>
            {
                Cancel();
                TrackRevive("Cancel");
            });
            BuyButton.onClick.AddListener(() =>
            {
                ReviveByGem();
                TrackRevive("Diamond");
            });

            AdsButton.interactable = true;
            AdsButton.onClick.AddListener(()=>
            {
                ViewVideo();
                // Refreshes at once so the buttons lock as soon as the video starts.
                UpdateUI();
                TrackRevive("Video");
            });
        }

        private void OnEnable()
        {
            if (ManualSingletonMono<UIBossWarning>.instance != null)
                ManualSingletonMono<UIBossWarning>.instance.ShowWarning(false);
            // This registration is paired with the unregistration in OnDisable.
            SingletonMono<Ads.AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdAvailable);

            mCloseTime = 5f;
            UpdateUI();
        }

        private void OnDisable()
        {
            SingletonMono<Ads.AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdAvailable);
        }

        private void Update()
        {
            if(mViewAds)
                return;

            // Polls the balance every frame but calls UpdateUI only when the result changes.
            bool enough = SingletonMono<GameDataManager>.instance.GetCurrentGem() >= GEM_COST;
            if (enough != mEnoughGem)
            {
                mEnoughGem = enough;
                UpdateUI();
            }

            // Example: at 60 fps the timer drops about 0.0167 per frame and cancels after about
            // 300 frames. It does not advance while mViewAds is set.
            if (mCloseTime>0f)
            {
                mCloseTime -= Time.deltaTime;
                // Cancel runs once, because the timer is no longer positive on later frames.
                if (mCloseTime <= 0f)
                {
                    Cancel();
                }
            }
        }

        void ReviveByGem()
        {
            SingletonMono<GameDataManager>.instance.UseGem(GEM_COST);
            Singleton<WavesManager>.instance.mEnemies[0].OnAcceptPopupRevive();
            OnButtonClose();
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Revive");
        }

        /// <summary>
        /// Goes through OnBackKey, so skipping, timing out and the back key all send the same
        /// cancel.
        /// </summary>
        void Cancel()
        {
            OnBackKey();
        }

        public override void OnBackKey()
        {
            Singleton<WavesManager>.instance.mEnemies[0].OnCancelPopupRevive();
            base.OnBackKey();
        }

        void ViewVideo()
        {
            // Does nothing when no video is available.
            if (SingletonMono<Ads.AdsManager>.instance.IsVideoAvaiable() == false)
                return;
            
            mViewAds = true;
            SingletonMono<Ads.AdsManager>.instance.ShowVideo(OnAdsVideoEnd);
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", "Revive");
        }

        /// <summary>
        /// Only a video that ends with error None revives and closes; any other result just
        /// re-enables the buttons.
        /// </summary>
        void OnAdsVideoEnd(Ads.AdsManager.AdsVideoEndError error)
        {
            if(error == Ads.AdsManager.AdsVideoEndError.None)
            {
                Singleton<WavesManager>.instance.mEnemies[0].OnAcceptPopupRevive();
                OnButtonClose();
            }
            mViewAds = false;
            UpdateUI();
        }

        void OnAdAvailable(bool avalable)
        {
            UpdateUI();
        }
        #endregion
        void UpdateUI()
        {
            SkipButton.interactable = !mViewAds;
            // Buying needs enough gems and no video playing.
            BuyButton.interactable = mEnoughGem & !mViewAds;
            AdsButton.interactable = !mViewAds && SingletonMono<Ads.AdsManager>.instance.IsVideoAvaiable();

            // The grey material shows only a lack of gems or of a video, and does not depend on
            // mViewAds.
            BuyButtonImage.material = (mEnoughGem) ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            AdsButtonImage.material = (SingletonMono<Ads.AdsManager>.instance.IsVideoAvaiable()) ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
        }
    }
}
