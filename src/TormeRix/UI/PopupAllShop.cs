/*
 * Shop popup with four tabs, one per eShopType value; each tab's button, label and content holder
 * sit at the enum's index in three parallel arrays, and picking a tab shows its holder and hides
 * the others.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupAllShop : PopupBase
    {
        /// <summary>
        /// Values double as indices into TabButtons, TabTexts and TabObjectHolders, and NUM is the
        /// tab count, so each array needs at least NUM entries.
        /// </summary>
        public enum eShopType
        {
            Package = 0,
            Daily = 1,
            Gacha = 2,
            Diamond = 3,
            NUM
        }
        
        public Button[] TabButtons;
        public Text[]  TabTexts;
        public PopupAllShop_BaseTab[] TabObjectHolders;

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < (int)eShopType.NUM; i++)
            {
                // Per-iteration copy so each button's listener keeps its own tab type.
                eShopType type = (eShopType)i;
                TabButtons[i].onClick.RemoveAllListeners();
                TabButtons[i].onClick.AddListener(() => OnTabSelected(type));
            }
        }

        public void OnTabSelected(eShopType type)
        {
            for (int i = 0; i < (int)eShopType.NUM; i++)
            {
                bool isSelected = (int)type == i;
                // The selected tab's button is disabled and left without material, while the
                // others stay clickable and are greyed.
                TabButtons[i].interactable = !isSelected;
                TabButtons[i].GetComponent<Image>().material = (TabButtons[i].interactable ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null);
                TabTexts[i].color = (isSelected ? new Color(0.563f, 0.730f, 0.820f, 1f) : new Color(0.512f, 0.555f, 0.539f, 1f));
                TabObjectHolders[i].gameObject.SetActive(isSelected);
            }
        }
    }
}
