using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    /// <summary>
    /// One row of the achievement list; PopupAchievement fills it.
    /// </summary>
    public class UIAchievementElement : MonoBehaviour
    {
        public Text DescriptionTxt;
        public Text ProgressTxt;
        public Text RewardNumTxt;
        public Image ProgressImage;
        public Image RewardIcon;
        public Button BtnClaim;
    }
}
