using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;
using TormeRix.IAP;

namespace TormeRix.UI
{
    public class PopupAllShop_DiamondTab : PopupAllShop_BaseTab
    {
        public Transform Content;

        /// <summary>
        /// Resets the horizontal scroll to the start each time the tab opens; the null check lets
        /// the tab work without a Content assigned.
        /// </summary>
        void OnEnable()
        {
            if (Content != null)
            {
                Vector3 localPos = Content.localPosition;
                localPos.x = 0f;
                Content.localPosition = localPos;
            }
        }

        /// <summary>
        /// A gem pack's buy button, wired in the prefab with the pack's store id.
        /// </summary>
        public void BuyPackage(string packageID)
        {
            SingletonMono<IAPManager>.instance.PurchaseItem(packageID);
        }
    }
}
