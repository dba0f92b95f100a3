/*
 * Base for the hero info popup's tabs. It holds the tab button and label, finds the PopupHeroInfo
 * on the same GameObject in Awake, and gives empty virtual refresh hooks for each tab to override.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RalraLia;

namespace TormeRix.UI
{
    public class PopupHeroInfo_Tab : MonoBehaviour
    {
        [Header("Tab Button")]
        public Button TabButton;
        public Text TabText;

        protected PopupHeroInfo mParent;
        protected virtual void Awake()
        {
            mParent = GetComponent<PopupHeroInfo>();
        }

        public Button GetTabButton()
        {
            return TabButton;
        }

        public virtual void OnTabInteract(bool enable)
        {

        }

        public virtual void UpdateData()
        {

        }

        public virtual void UpdateFastData()
        {
        }

        public virtual void OnNoticeUpdated()
        {
            
        }
    }
}
