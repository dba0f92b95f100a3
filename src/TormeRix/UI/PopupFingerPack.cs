/*
 * Starter-pack offer popup that buys the in-app package named by StarterPackName. Awake wires the
 * buy button once. If the store items have not loaded, a click only shows a message; otherwise it
 * starts the purchase and sends a tracking event with play time and the current level. Each time
 * the popup is enabled, it increments the IAP manager's show counter and sets up the buy button
 * from the package found under that name.
 */
using UnityEngine;
using UnityEngine.UI;

using RalraLia;
using TormeRix.Config;
using TormeRix.IAP;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupFingerPack : PopupBase
    {
        public string StarterPackName;
        public Text CountdownText;
        public Button BuyButton;
        public Text BuyButtonText;

        protected override void Awake() {
            base.Awake();
            BuyButton.onClick.AddListener(() => {
                if (!IAPManager.instance.IsItemLoaded) {
                    var ad = (PopupYesNo)SingletonMono<PopUpManager>.instance.PushPopup("PopupOk");
                    ad.Init("Please check your internet conntection and wait a while", null);
                    return;
                }

                IAPManager.instance.PurchaseItem(StarterPackName);

                var properties = new System.Collections.Generic.Dictionary<string, object>();
                // Time since app start and the current stage level are both sent as strings.
                properties["Time"] = Time.realtimeSinceStartup.ToString();
                properties["Level"] = StagesManager.instance.GetCurrentLevel().ToString();
                TrackingManager.instance.TrackEvent(TrackType.STARTER_PACK.ToString(), properties);
            });
        }

        void OnEnable()
        {
            SingletonMono<IAPManager>.instance.ShowStarterPackCounter++;
            var package = SingletonMono<IAPManager>.instance.FindPackage(StarterPackName);
            // The buy button is hidden when no package matches the name. The localized price
            // replaces the button text only once store items are loaded; otherwise the existing
            // text stays.
            if (package == null)
            {
                BuyButton.gameObject.SetActive(false);
            }
            else
            {
                BuyButton.gameObject.SetActive(true);
                if (SingletonMono<IAPManager>.instance.IsItemLoaded)
                {
                    BuyButtonText.text = package.LocalCurrency + " " + package.LocalPrice;
                }
            }
        }

    }
}
