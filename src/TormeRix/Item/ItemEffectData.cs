/*
 * Serializable record of one rolled effect: its name, percentage, flat amount and duration.
 */
using System;
using UnityEngine;

namespace TormeRix.Item
{
    [Serializable]
    public class ItemEffectData
    {
        public string Name;
        public int Percentage;
        public int Amount;
        public float Duration;
    }
}
