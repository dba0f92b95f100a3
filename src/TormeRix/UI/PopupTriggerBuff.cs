/*
 * Offers a buff bought with gems or earned by watching a rewarded video, and passes the outcome to
 * a callback set by Init. The callback gets true for a free grant, during the tutorial or after a
 * completed video, and false for a gem purchase outside the tutorial; no gems are deducted in this
 * class. Button states follow the gem balance, tutorial mode, video availability and whether a
 * video is playing. Update polls the balance, and an ad-availability callback also refreshes them.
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
    public class PopupTriggerBuff : PopupBase
    {
        public Text TitleText;
        public Text DescriptionText;

        public Button BuyButton;
        public Image BuyButtonImage;
        public Text BuyButtonPrice;

        public Button AdsButton;
        public Image AdsButtonImage;
        /// <summary>
        /// True while a video is showing; it pauses gem polling and locks the buttons.
        /// </summary>
        bool mViewAds = false;
        bool mEnoughGem = false;

        public Text FreeText;
        public Image DiamondIconImage;
        /// <summary>
        /// Called with isFree, and must be set by Init before either grant path runs.
        /// </summary>
        CustomDelegate.void_Bool mTriggerFunc;
        /// <summary>
        /// Stays at 10 until Init sets it.
        /// </summary>
        int mGemCost = 10;

        /// <summary>
        /// Must run before a button is used, since both grant paths call mTriggerFunc.
        /// </summary>
        public void Init(string Title, string Description, int GemCost, CustomDelegate.void_Bool TriggerFunc)
        {
            TitleText.text = Title;
            DescriptionText.text = Description;
            BuyButtonPrice.text = GemCost.ToString();
            mGemCost = GemCost;
            mTriggerFunc = TriggerFunc;
        }

        protected override void Awake()
        {
            base.Awake();
            BuyButton.onClick.AddListener(() =>
            {
                // The tutorial flag is passed as isFree, so a purchase during the tutorial is
                // free.
                BuyBuff(SingletonMono<RalraLia.TutorialManager>.instance.OnTutorial);
            });

            AdsButton.onClick.AddListener(() =>
            {
                ViewVideo();
                UpdateUI();
                // Tracked as Boost_x2Gold for every buff, even when ViewVideo returns because no
                // video is available.
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", "Boost_x2Gold");
            });
        }

        private void OnEnable()
        {
            SingletonMono<Ads.AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdAvailable);
            UpdateUI();
        }

        private void OnDisable()
        {
            SingletonMono<Ads.AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdAvailable);
        }

        private void Update()
        {
            if (mViewAds)
                return;

            // Polls the balance and calls UpdateUI only when the result changes.
            bool enough = SingletonMono<GameDataManager>.instance.GetCurrentGem() >= mGemCost;
            if (enough != mEnoughGem)
            {
                mEnoughGem = enough;
                UpdateUI();
            }
        }

        void BuyBuff(bool isFree)
        {
            mTriggerFunc(isFree);
            OnButtonClose();
        }

        void ViewVideo()
        {
            if (SingletonMono<Ads.AdsManager>.instance.IsVideoAvaiable() == false)
                return;

            mViewAds = true;
            SingletonMono<Ads.AdsManager>.instance.ShowVideo(OnAdsVideoEnd);
        }

        /// <summary>
        /// Only error None grants the buff for free and closes the popup.
        /// </summary>
        void OnAdsVideoEnd(Ads.AdsManager.AdsVideoEndError error)
        {
            if (error == Ads.AdsManager.AdsVideoEndError.None)
            {
                mTriggerFunc(true);
                OnButtonClose();
            }
            mViewAds = false;
            UpdateUI();
        }

        void OnAdAvailable(bool avalable)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // During the tutorial, buying stays enabled whatever the gems or video state.
            BuyButton.interactable = (SingletonMono<RalraLia.TutorialManager>.instance.OnTutorial) ? true : mEnoughGem & !mViewAds;
            // With no video available the ads button is only greyed, not disabled, and ViewVideo
            // then returns without showing one.
            AdsButton.interactable = !mViewAds;

            // During the tutorial a free label replaces the price and diamond icon.
            if (SingletonMono<TutorialManager>.instance.OnTutorial)
            {
                FreeText.gameObject.SetActive(true);
                DiamondIconImage.gameObject.SetActive(false);
                BuyButtonPrice.gameObject.SetActive(false);
            }
            else
            {
                FreeText.gameObject.SetActive(false);
                DiamondIconImage.gameObject.SetActive(true);
                BuyButtonPrice.gameObject.SetActive(true);
            }

            BuyButtonImage.material = (mEnoughGem || SingletonMono<TutorialManager>.instance.OnTutorial) ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            AdsButtonImage.material = (SingletonMono<Ads.AdsManager>.instance.IsVideoAvaiable()) ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
        }
    }
}
