/*
 * Holds the widgets of one daily-shop slot; PopupAllShop_DailyItemTab keeps them in ItemList by
 * slot index, wires BuyButton in Awake and fills the rest in UpdateUI.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupAllShop_DailyItemTab_Item : MonoBehaviour
    {
        public Text ItemName;
        public Image ItemImage;
        public Text  AmountText;
        public GameObject BuyObject;
        public GameObject SelloutObject;
        public GameObject UnlockObject;
        public Button BuyButton;
        public Image CurrencyImage;
        public Text  PriceText;
        public Text  UnlockText;
    }
}
