/*
 * Shows one chest reward card. Init records the reward's type, rarity, image path and amount,
 * fills in the name text, amount text and sprite, and shrinks the card to scale zero. Add can then
 * raise the shown amount, and PlayAnimation grows the card to full size over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RalraLia;

namespace TormeRix.UI
{
    /// <summary>
    /// One reward card of PopupOpenChest. It stays hidden (scale 0) until PlayAnimation.
    /// </summary>
    public class UIGachaRewardElement : MonoBehaviour
    {
        public Text RewardNameText;
        public Text AmountText;
        public Image RewardImage;

        public PopupAllShop_GachaTab.GachaRarity RewardRarity { get; private set; }
        public PopupAllShop_GachaTab.GachaType Type { get; private set; }
        public string RewardImagePath { get; private set; }

        private BigInteger mAmount;

        public void Init(PopupAllShop_GachaTab.GachaType type, PopupAllShop_GachaTab.GachaRarity rarity, string rewardName, BigInteger amount, string imagePath)
        {
            Type = type;
            RewardRarity = rarity;
            RewardImagePath = imagePath;
            mAmount = amount;
            RewardNameText.text = rewardName;
            AmountText.text = "x" + mAmount.ToDisplayString();
            RewardImage.sprite = ResourceManager.Load<Sprite>(imagePath);
            transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Adds to the amount shown (gold cards of the same rarity merge).
        /// </summary>
        public void Add(BigInteger amount)
        {
            // The running total lives in mAmount, so each Add shows the sum: Init with 100 and
            // then Add with 50 gives "x" followed by 150 in display format.
            mAmount = mAmount + amount;
            AmountText.text = "x" + mAmount.ToDisplayString();
        }

        public void PlayAnimation()
        {
            transform.DOScale(Vector3.one, 0.3f);
        }
    }
}
