/*
 * Serializable item record that holds a template id, an item type number and the list of rolled
 * effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TormeRix.Item
{
    [Serializable]
    public class ItemData
    {
        public int TemplateId;
        public int ItemType;

        public List<ItemEffectData> Effects;
    }
}
