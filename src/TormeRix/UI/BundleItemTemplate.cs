/*
 * Shows one time-limited bundle offer. SetData fills the image and price, and the buy button opens
 * a bundle info popup. Update counts down every frame to the expiry that GameDataManager stores
 * for BundleName and force-expires the bundle when it is reached, so BundleName must be set before
 * the first Update.
 */
using RalraLia;


using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TormeRix.Manager;
using TormeRix.Common;
using System;

namespace TormeRix.UI
{
    public class BundleItemTemplate : MonoBehaviour
    {
        #region Properties
        public string BundleName { get; set; }

        public Image BundleImage;
        public Text CountdownText;
        public Text RemainText;
        public Text PriceText;
        public Button BuyButton;
        public GameObject NoticeObj;
        private DateTime mTime;
        #endregion

        #region Local Function
        private void Start()
        {
            // Removing existing listeners first leaves the popup handler as the only click action
            // on this button.
            BuyButton.onClick.RemoveAllListeners();
            BuyButton.onClick.AddListener(delegate {
                // The view is recorded with GameDataManager before the popup is loaded with this
                // bundle's pack data.
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupBundleInfo", null).GetComponent<PopupBundleInfo>();
                SingletonMono<GameDataManager>.instance.ViewBundle(BundleName);
                popup.LoadData(BundleName, PopupAllShop_PackageTab.GetBundlePack(BundleName).Data);
            });

        }
        public void SetData(string time, string imagePath, string price)
        {
            mTime = System.DateTime.Parse(time);
            BundleImage.sprite = ResourceManager.Load<Sprite>(imagePath);
            PriceText.text = price;

            // Only these two bundle names show the daily remaining count that Update refreshes.
            if(BundleName == "legacygrimm.grimm.daily_boost" || BundleName == "legacygrimm.grimm.noel_pack") {
                RemainText.gameObject.SetActive(true);
            }
            else {
                RemainText.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            // The expiry string is parsed again each frame and subtracted from UtcNow, which gives
            // the seconds left as a double.
            var remaining = (DateTime.Parse(SingletonMono<GameDataManager>.instance.BundleGetData(BundleName).TimeExpired) - System.DateTime.UtcNow).TotalSeconds;
            
            // More than 14400 seconds (four hours) left hides the countdown text.
            if(remaining > 14400) {
                CountdownText.gameObject.SetActive(false);
            }

            if(remaining <= 0) {
                SingletonMono<GameDataManager>.instance.BundleForceExpire(BundleName);
                return;
            }

            // Formats as zero-padded hours, minutes and seconds; for example 3725 seconds becomes
            // 01:02:05.
            CountdownText.text =
                string.Format("{0}:{1}:{2}",
                ((int)(remaining / 3600)).ToString("00"),
                ((int)(remaining % 3600 / 60)).ToString("00"),
                ((int)(remaining % 60)).ToString("00"));

            if(RemainText.gameObject.activeSelf) {
                int countRemainOfSpecialBundle = SingletonMono<GameDataManager>.instance.GetRemain(BundleName);
                RemainText.text = string.Format("Today remain: {0}", countRemainOfSpecialBundle);
            }
        }
        #endregion
    }
}
