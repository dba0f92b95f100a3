using UnityEngine;
using UnityEngine.UI;

namespace RalraLia
{
    /// <summary>
    /// The UI root of the scene: the fade image for cut scenes, the event system that they turn
    /// off, the cloud save conflict dialog, and a per-frame callback for UI timers.
    /// </summary>
    public class UIManager : SingletonMono<UIManager>
    {
        public Image FadeBG;
        public GameObject mUIEventSystem;
        public GameObject ConfictDataDialog;

        /// <summary>
        /// Invoked once a frame while this object is active.
        /// </summary>
        public CustomDelegate.void_None OnUIUpdate;

        void Update()
        {
            if (OnUIUpdate != null)
            {
                OnUIUpdate();
            }
        }
    }
}
