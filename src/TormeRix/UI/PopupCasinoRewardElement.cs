/*
 * Marks one wheel slot, with icons indexed by reward type and an amount text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class PopupCasinoRewardElement : MonoBehaviour
    {
        public GameObject[] RewardObjs;
        public Text Amount;
    }
}
