namespace TormeRix.Item
{
    using UnityEngine;
    using RalraLia;
    using TormeRix.Manager;

    [System.Serializable]
    public class EquipmentData : ItemData
    {
        public int UpgradeLevel;
        public int[] CharacterRequirement;

        /// <summary>
        /// Check item is viewed before.
        /// </summary>
        public bool IsViewed = false;

        /// <summary>
        /// Equip equipment to hero.
        /// </summary>
        public void Equip(object[] args = null)
        {
            SingletonMono<InventoryManager>.instance.EquipItem(this);
        }

        /// <summary>
        /// Discard the equipment.
        /// </summary>
        /// <param name="args"></param>
        public void Discard(object[] args = null)
        {
            SingletonMono<InventoryManager>.instance.DiscardItem(this);
        }

        /// <summary>
        /// Mark that item is viewed.
        /// </summary>
        public void View(object[] args = null)
        {
            // Notifies the managers only on the first view, so repeat views cause no update.
            if (IsViewed == false)
            {
                IsViewed = true;
                SingletonMono<InventoryManager>.instance.ForceOnEquipmentUpdated();
                Singleton<HeroesManager>.instance.UpdateNewNotify();
            }
        }
    }
}
