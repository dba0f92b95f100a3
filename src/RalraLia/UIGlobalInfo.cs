using UnityEngine;
using TormeRix.UI;

namespace RalraLia
{
    /// <summary>
    /// Shared UI assets and checks.
    /// </summary>
    public class UIGlobalInfo : SingletonMono<UIGlobalInfo>
    {
        /// <summary>
        /// Greys out a disabled button's image.
        /// </summary>
        public Material GreyMaterial;

        /// <summary>
        /// Without internet it shows "PopupOk" with a message and returns false.
        /// </summary>
        public static bool HasInternetOrShowPopup()
        {
            if (Utility.HasInternet())
            {
                return true;
            }
            var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk") as PopupYesNo;
            popup.Init("Please check your internet connection and try again");
            return false;
        }
    }
}
