/*
 * Holds references to the parts of one daily reward entry's UI. It has no logic, so other code
 * sets its images, texts and fade state.
 */
using RalraLia;


using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class DailyRewardItem : MonoBehaviour
    {
        #region Properties
        public Image Background;
        public Image IconImage;

        public Text NumText;

        public Image ClaimedIcon;
        public Text RemainTimeText;

        public GameObject FadeObject;

        public Text DayText;
        public Image FX;
        #endregion
    }
}
