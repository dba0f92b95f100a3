/*
 * Detail popup for one piece of equipment, where the player can equip or unequip it, or sell it
 * for gold. Show takes the item's id and data through its args array. It derives the rarity label
 * from the number of effects, lists each effect on its own line, and prices the item as the
 * stage's enemy gold times a multiplier picked by effect count. The hero named first in the item's
 * requirements decides the equip button's label and whether it can be pressed. Selling goes
 * through a yes/no confirmation before gold is added and the item is discarded.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.Config;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupEquipItem : PopupBase
    {
        public Image ItemImage;
        public Text ItemName;
        public Text ItemRarity;
        public Text ItemDescription;
        public Button EquipButton;
        public Image EquipButtonImage;
        public Text EquipButtonText;
        public Button DiscardButton;
        public Text PriceText;

        /// <summary>
        /// Indexed by effect count minus one: 1 to 4 effects give 3, 10, 20 and 40. For example,
        /// enemy gold 100 on a 2-effect item gives a price of 1000.
        /// </summary>
        private static int[] SELL_MULTIPLIER = new[] { 3, 10, 20, 40 };

        private int mItemId;
        private EquipmentData mItem;

        public override void Show(object[] args = null) {
            base.Show(args);
            // args[0] must hold the item id as a boxed int, and args[1] must hold its
            // EquipmentData.
            mItemId = (int)args[0];
            mItem = args[1] as EquipmentData;

            var config = ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(mItem.TemplateId);
            ItemImage.sprite = ResourceManager.Load<Sprite>(config.ImagePath);
            ItemName.text = config.Description;
            ItemRarity.text = GetRarity(mItem.Effects.Count);

            //Show item effect
            var effectText = string.Empty;
            foreach (var effect in mItem.Effects)
            {
                effectText += GetEffectDes(effect);
                effectText += "\n";
            }
            ItemDescription.text = effectText;

            PriceText.text = (StagesManager.instance.EnemyGold * SELL_MULTIPLIER[mItem.Effects.Count - 1]).ToDisplayString();

            var heroLogic = HeroesManager.instance.GetCreatedHero(mItem.CharacterRequirement[0]);
            var isItemEquiped = ((HeroStat)heroLogic.CharacterStat).IsEquiped(mItemId);
            var canEquipMore = ((HeroStat)heroLogic.CharacterStat).CanEquipMore();
            // Equipped items show UNEQUIP. Unequipped items show EQUIP when the hero has a free
            // slot, and NO SLOT otherwise, which also greys out and disables the button.
            EquipButtonText.text = isItemEquiped ? "UNEQUIP" : (canEquipMore ? "EQUIP" : "NO SLOT");
            EquipButtonImage.material = (!isItemEquiped && !canEquipMore) ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
            EquipButton.interactable = isItemEquiped || canEquipMore;

            // Listeners are replaced on every Show, because the same popup instance is reused for
            // different items.
            EquipButton.onClick.RemoveAllListeners();
            EquipButton.onClick.AddListener(() => {
                // The same Equip call runs whether the label reads EQUIP or UNEQUIP.
                mItem.Equip();
                OnButtonClose();
            });

            DiscardButton.onClick.RemoveAllListeners();
            DiscardButton.onClick.AddListener(() => {
                var popup = (PopupYesNo)SingletonMono<PopUpManager>.instance.PushPopup("PopupYesNo");
                popup.Init("Are you sure you want to sell this item?", DiscardConfirm);
            });
        }

        void DiscardConfirm(bool result) {
            if(result) {
                // The gold added uses the same formula as the price shown in Show, so the player
                // receives the displayed amount.
                SingletonMono<GameDataManager>.instance.AddGold(StagesManager.instance.EnemyGold * SELL_MULTIPLIER[mItem.Effects.Count - 1]);
                mItem.Discard();
                OnButtonClose();
            }
        }

        /// <summary>
        /// Rarity follows the effect count from 1 (Common) to 4 (Legend). Any other count returns
        /// "Unknow".
        /// </summary>
        private static string GetRarity(int count)
        {
            switch (count)
            {
                case 1:
                    return "<color=#F0F0F0>Common</color>";
                case 2:
                    return "<color=#0000FF>Rare</color>";
                case 3:
                    return "<color=#F000F0>Epic</color>";
                case 4:
                    return "<color=#FDC70C>Legend</color>";
                default:
                    return "Unknow";
            }
        }

        private static string GetEffectDes(ItemEffectData effect)
        {
            return GameDataManager.GetRewardText(effect.Name, effect.Percentage);
        }
    }
}
