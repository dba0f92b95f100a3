/*
 * Shows one passive skill icon, greyed and locked until the hero reaches the skill's unlock level,
 * and opens a skill info popup at the icon's position when clicked. UpdateData fills it and can be
 * called again to refresh it.
 */
using RalraLia;


using UnityEngine;
using UnityEngine.UI;

using TormeRix.Gameplay;
using TormeRix.Manager;

namespace TormeRix.UI
{
	public class PassiveSkillElement : MonoBehaviour
	{
        #region Properties
        public Button SkillButton;
        public Image SkillButtonImage;
        public Image SkillImage;
        public Text LockText;
        public GameObject LockImage;

        private SkillStat mSkillInfo;
        #endregion

        #region Instance Function
        public void UpdateData(SkillStat skillInfo, int heroLevel)
        {
            mSkillInfo = skillInfo;

            // Example: heroLevel 5 with LevelUnlock 10 shows grey materials, a grey tint, the lock
            // image and "Level 10"; heroLevel 10 or more unlocks.
            var unlocked = heroLevel >= skillInfo.LevelUnlock;

            SkillButtonImage.material = unlocked ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            SkillImage.material = unlocked ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            SkillImage.sprite = ResourceManager.Load<Sprite>(skillInfo.AvatarPath);
            SkillImage.color = unlocked ? Color.white : Color.grey;

            LockImage.gameObject.SetActive(!unlocked);
            LockText.gameObject.SetActive(!unlocked);
            LockText.text = string.Format("Level <color=#20A2E3>{0}</color>", skillInfo.LevelUnlock);

            // Clearing listeners keeps repeated UpdateData calls from opening several popups per
            // click.
            SkillButton.onClick.RemoveAllListeners();
            // The handler captures the unlocked value from this call, so it reflects the hero
            // level passed most recently.
            SkillButton.onClick.AddListener(delegate {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupPassiveSkillInfo", null) as PopupPassiveSkillInfo;
                popup.SkilBG.material = unlocked ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                popup.SkillImage.sprite = SkillImage.sprite;
                popup.SkillImage.color = unlocked ? Color.white : Color.gray;
                popup.SkillTitle.text = mSkillInfo.Name;
                // The description is a format string filled with the first effect's Damage, so
                // SkillEffects needs at least one entry.
                popup.SkillDescription.text = string.Format(mSkillInfo.Description, mSkillInfo.SkillEffects[0].Damage);
                popup.SkillLockText.text = "Unlock at level " + mSkillInfo.LevelUnlock;
                popup.SkillLockText.gameObject.SetActive(!unlocked);

                // Set position 
                var elementPosition = gameObject.GetComponent<RectTransform>().position;
                popup.GetComponent<RectTransform>().position = elementPosition;
            });
        }
        #endregion
    }
}
