/*
 * Settings popup with music and sound toggles, links to the Facebook page and a feedback mail, a
 * gift-code popup and data clearing. Each action is forwarded to SettingManager or PopUpManager.
 * The two sliders only show state: each toggle button flips the setting in SettingManager, and
 * UpdateUI then sets the slider to 1 when enabled or 0 when not. Most actions send a SETTING
 * tracking event; the gift-code button does not.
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

namespace TormeRix.UI
{
    public class PopupSetting : PopupBase
    {
        /// <summary>
        /// Shows music as 0 or 1 and is set from code after MusicSliderButton flips the setting.
        /// </summary>
        public Slider MusicSlider;
        public Button MusicSliderButton;
        public Slider SFXSlider;
        public Button SFXSliderButton;

        public Button FacebookButton;
        public Button FeedbackButton;
        public Button ClaimGiftButton;
        public Button ClearDataButton;

        public Button CloudSaveButton;
        public Button LoadCloudButton;

        protected override void Awake()
        {
            base.Awake();
            MusicSliderButton.onClick.AddListener(() =>
            {
                // The setting is flipped first and then read back, so the slider matches the
                // stored state.
                SingletonMono<SettingManager>.instance.ChangeMusicStatus();
                UpdateUI();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SETTING.ToString(), "Choose", "Music");
            });
            SFXSliderButton.onClick.AddListener(() =>
            {
                SingletonMono<SettingManager>.instance.ChangeSFXStatus();
                UpdateUI();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SETTING.ToString(), "Choose", "SFX");
            });
            FacebookButton.onClick.AddListener(() =>
            {
                SingletonMono<SettingManager>.instance.GoToFacebookPage();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SETTING.ToString(), "Choose", "Facebook");
            });
            FeedbackButton.onClick.AddListener(() =>
            {
                SingletonMono<SettingManager>.instance.SendFeedbackMail();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SETTING.ToString(), "Choose", "Mail");
            });

            ClaimGiftButton.onClick.AddListener(() =>
            {
                // Pushes the gift-code popup; this action sends no tracking event.
                SingletonMono<PopUpManager>.instance.PushPopup("PopupGiftCode");
            });
            ClearDataButton.onClick.AddListener(() =>
            {
                SingletonMono<SettingManager>.instance.ClearData();
                // Tracked after ClearData returns.
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SETTING.ToString(), "Choose", "Clear_Data");
            });
        }
       
        /// <summary>
        /// Refreshes each time the popup is shown, so the sliders reflect the current settings.
        /// </summary>
        private void OnEnable()
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // Example: music enabled and sound disabled give slider values 1 and 0.
            MusicSlider.value = SingletonMono<SettingManager>.instance.IsMusicEnabled() ? 1 : 0;
            SFXSlider.value = SingletonMono<SettingManager>.instance.IsSFXEnabled() ? 1 : 0;
        }
    }
}
