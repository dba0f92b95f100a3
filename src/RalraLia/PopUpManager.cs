using System.Collections.Generic;
using UnityEngine;

namespace RalraLia
{
    /// <summary>
    /// Stack of open popups. A popup is loaded from its prefab by name on its first push and
    /// kept afterwards, so later pushes reuse the same instance.
    /// </summary>
    public class PopUpManager : SingletonMono<PopUpManager>
    {
        public static string PopupPrefabPath = "Assets/Resources_Asset/Common/Prefabs/UI/Popups/";

        private List<PopupBase> mPopupStack = new List<PopupBase>();
        private Dictionary<string, PopupBase> mPopups = new Dictionary<string, PopupBase>();

        /// <summary>
        /// Puts the popup on top of the stack, activates it and passes args to its Show.
        /// </summary>
        public PopupBase PushPopup(string name, params object[] args)
        {
            PopupBase popup;
            if (!mPopups.TryGetValue(name, out popup) || popup == null)
            {
                GameObject prefab = ResourceManager.Load<GameObject>(PopupPrefabPath + name + ".prefab");
                popup = Instantiate(prefab, transform).GetComponent<PopupBase>();
                mPopups[name] = popup;
            }
            // A popup already open moves to the top instead of being stacked twice.
            mPopupStack.Remove(popup);
            mPopupStack.Add(popup);
            popup.transform.SetAsLastSibling();
            popup.gameObject.SetActive(true);
            popup.Show(args);
            return popup;
        }

        /// <summary>
        /// Closes the top popup; destroy also drops the kept instance.
        /// </summary>
        public void PopPopup(bool destroy)
        {
            PopupBase popup = GetCurrentPopup();
            if (popup == null)
            {
                return;
            }
            ClosePopup(popup);
            if (destroy)
            {
                foreach (var kvp in mPopups)
                {
                    if (kvp.Value == popup)
                    {
                        mPopups.Remove(kvp.Key);
                        break;
                    }
                }
                Destroy(popup.gameObject);
            }
        }

        public void ClosePopup(PopupBase popup)
        {
            mPopupStack.Remove(popup);
            popup.gameObject.SetActive(false);
        }

        public PopupBase GetCurrentPopup()
        {
            return mPopupStack.Count > 0 ? mPopupStack[mPopupStack.Count - 1] : null;
        }

        public PopupBase GetPopup(string name)
        {
            PopupBase popup;
            return mPopups.TryGetValue(name, out popup) ? popup : null;
        }

        public bool OnStackPopup(string name)
        {
            PopupBase popup;
            return mPopups.TryGetValue(name, out popup) && mPopupStack.Contains(popup);
        }

        /// <summary>
        /// The back key goes to the top popup only.
        /// </summary>
        public void OnBackKey()
        {
            PopupBase popup = GetCurrentPopup();
            if (popup != null)
            {
                popup.OnBackKey();
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackKey();
            }
        }
    }
}
