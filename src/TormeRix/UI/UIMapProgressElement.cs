using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    /// <summary>
    /// One chapter row of PopupMapProgress.
    /// </summary>
    public class UIMapProgressElement : MonoBehaviour
    {
        public Image ProgressImage;
        public Image ProgressBGImage;
        public Text MapNameText;
        public Text MapRewardText;

        /// <summary>
        /// The share of the chapter's stages passed, shown as the image fill.
        /// </summary>
        public void SetProgress(float progress)
        {
            ProgressImage.fillAmount = Mathf.Clamp01(progress);
        }
    }
}
