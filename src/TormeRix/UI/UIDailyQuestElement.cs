using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    /// <summary>
    /// One row of the daily quest list; PopupDailyQuest fills it.
    /// </summary>
    public class UIDailyQuestElement : MonoBehaviour
    {
        public Text DescriptionTxt;
        public Text ProgressTxt;
        public Text RewardNumTxt;
        public Image ProgressImage;
        public Image RewardIcon;
        public Button BtnClaim;
    }
}
