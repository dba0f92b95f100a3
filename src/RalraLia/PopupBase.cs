using UnityEngine;

namespace RalraLia
{
    /// <summary>
    /// Base of every popup. PopUpManager calls Show after each push; closing hides the popup and
    /// keeps the instance for the next push of the same name.
    /// </summary>
    public class PopupBase : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Receives the extra arguments given to PushPopup (null when none were given).
        /// </summary>
        public virtual void Show(object[] args = null)
        {
        }

        /// <summary>
        /// The back key closes the popup unless a popup overrides it.
        /// </summary>
        public virtual void OnBackKey()
        {
            OnButtonClose();
        }

        /// <summary>
        /// Closes this popup even when another one is above it.
        /// </summary>
        public void OnButtonClose()
        {
            SingletonMono<PopUpManager>.instance.ClosePopup(this);
        }
    }
}
