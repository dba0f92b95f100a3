/*
 * Popup view that only holds text fields for damage, crit rate, crit damage and speed.
 */
using UnityEngine;
using UnityEngine.UI;

using RalraLia;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupDamageInfo : PopupBase
    {
        public Text DamageText;
        public Text CritRateText;
        public Text CritDamText;
        public Text SpeedText;
    }
}
