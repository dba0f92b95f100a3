/*
 * Lets the player pick a rating of one to five stars, then opens either the app's store page or a
 * feedback email. Stars up to the chosen value look normal and the rest use the grey material. The
 * choice resets to one star each time the popup is enabled. Choosing, rating and skipping each
 * send a tracking event.
 */
using RalraLia;
using RalraLia.CustomWidget;
using System.Linq;
using System.Text;
using TormeRix.Manager;
using TormeRix.Ads;
using TormeRix.Cloud;
using TormeRix.Config;
using TormeRix.Network;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class PopupRating : PopupBase
    {
        public Button RateButton;
        public Button SkipButton;
        public Button[] StarButtons;
        public Image[] StarImages;

        /// <summary>
        /// The selected star count, from 1 to 5.
        /// </summary>
        int mValue;

        protected override void Awake()
        {
            base.Awake();
            RateButton.onClick.AddListener(() =>
            {
                OpenRatingWebsite();
            });
            SkipButton.onClick.AddListener(() =>
            {
                OnButtonClose();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FILTER_RATING.ToString(), "Choose", "Later");
            });

            // StarButtons and StarImages each need at least five entries.
            for (int i = 0; i < 5; ++i)
            {
                // Copied on each pass so every listener keeps its own star value; capturing i
                // would give every listener the loop's final value of 5, so each would set 6.
                int value = i + 1;
                StarButtons[i].onClick.AddListener(()=>
                {
                    mValue = value;
                    UpdateUI();
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FILTER_RATING.ToString(), "Choose", string.Format("Rating{0}", mValue));
                });
            }
        }

        private void OnEnable()
        {
            mValue = 1;
            UpdateUI();
        }

        void UpdateUI()
        {
            for (int i = 0; i < 5; ++i )
            {
                // Example: with mValue 3, stars 0 to 2 keep their own material and stars 3 and 4
                // turn grey.
                StarImages[i].material = (i >= mValue) ? 
                    SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
            }
        }

        public void OpenRatingWebsite()
        {
            // Four or five stars open the store page; one to three open a feedback email. Either
            // way RateGame is set and the popup closes.
            if(mValue >= 4)
                Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.identifier);
            else
                OpenMailToFeedback();
            SingletonMono<SettingManager>.instance.RateGame = true;
            OnButtonClose();
        }

        /// <summary>
        /// Builds a mailto URL with an escaped subject and body; the body ends with the device
        /// model and the id from Utility.GetUDID.
        /// </summary>
        public static void OpenMailToFeedback()
        {
            StringBuilder _body = new StringBuilder();
            StringBuilder _url = new StringBuilder();
            _body.Append("Feedback ...\n\n\n\n")
                .Append("-------------------------------\n")
                .Append("We'd love to know how we make Legacy Grimm better. \n\n")
                .Append("-------------------------------\n")
                .Append("Sent from ").Append(SystemInfo.deviceModel).Append("\n")
                .Append("Id: ").Append(Utility.GetUDID());

            _url.Append("mailto:").Append("feedback@studio.example");
            _url.Append("?subject=").Append(System.Uri.EscapeDataString("[Legacy Grimm] Feedback User"));
            // The body goes into the mailto URL escaped, newlines included.
            _url.Append("&body=").Append(System.Uri.EscapeDataString(_body.ToString()));

            Application.OpenURL(_url.ToString());
        }
    }
}
