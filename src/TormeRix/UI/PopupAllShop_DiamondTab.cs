using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;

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
    }
}
