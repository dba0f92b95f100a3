/*
 * Serializable save container holding equipment keyed by int and a save version number. The
 * dictionary type is subclassed so that it can be serialized.
 */
namespace TormeRix.Manager
{
    using System;
    using UnityEngine;
    using com.spacepuppy.Collections;
    using TormeRix.Item;

    [System.Serializable]
    public class InventoryData
    {
        [System.Serializable]
        public class EquipmentsDictionary : SerializableDictionaryBase<int, EquipmentData> { }

        public EquipmentsDictionary Equipments;

        /// <summary>
        /// Save version.
        /// </summary>
        public int SAVE_VERSION = 1;
    }
}
