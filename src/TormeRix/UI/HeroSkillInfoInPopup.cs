/*
 * Holds references for a hero skill row inside a popup: the avatar image, level text, and the
 * level-up button with its label. It has no logic.
 */
using RalraLia;


using UnityEngine;
using UnityEngine.UI;

using TormeRix.Gameplay;
using TormeRix.Manager;

namespace TormeRix.UI
{
	public class HeroSkillInfoInPopup : MonoBehaviour
	{
        #region Properties
        public Image SkillAvatarImage;
        public Text SkillLevelTxt;
        public Button SkillLevelUpBtn;
        public Text LevelUpBtnTxt;
        #endregion
    }
}
