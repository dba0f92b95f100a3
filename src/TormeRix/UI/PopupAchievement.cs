/*
 * Lists achievements in a scroll view, one row per entry of the achievement config list, and lets
 * the player claim each level's reward. The row index is also the achievement id. Row i comes from
 * config i, its claim button passes i to AchievementManager, and UpdateAchievementUISlot(i) reads
 * both the player's progress and the config by that same id. Start builds and wires the rows and
 * then redraws every row. Every row is redrawn again on each later enable, and a single row is
 * redrawn right after its claim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Const;
using TormeRix.Manager;
using TormeRix.Config;

namespace TormeRix.UI
{
    public class PopupAchievement : PopupBase
    {
        /// <summary>
        /// Row prefab, cloned once per achievement under ScrollContent; it must carry a
        /// UIAchievementElement, since each clone's component is added to mUIAchievements.
        /// </summary>
        public GameObject UIAchievementTemplate;
        public Transform ScrollContent;

        private List<AchievementInfo> mAchievementConfigs;
        private List<UIAchievementElement> mUIAchievements = new List<UIAchievementElement>();
        
        private void Start()
        {
            mUIAchievements.Clear();
            mAchievementConfigs = Singleton<ConfigManager>.instance.mConfigAchievement.GetConfigList();
            for (int i = 0; i < mAchievementConfigs.Count; i++)
            {
                // Own copy of i for the closure; capturing the loop variable itself would give
                // every button the value left after the loop, which is Count.
                int id = i;
                GameObject rowObject = Instantiate<GameObject>(UIAchievementTemplate, ScrollContent);
                mUIAchievements.Add(rowObject.GetComponent<UIAchievementElement>());
                // Indexing by i works because the list was cleared above and each row is appended
                // in order.
                mUIAchievements[i].BtnClaim.onClick.AddListener(() =>
                {
                    Singleton<AchievementManager>.instance.ClaimAchievementReward(id);
                    UpdateAchievementUISlot(id);
                });
            }
            UpdateAllUI();
            
            // The template is hidden only after cloning, because Instantiate copies its active
            // state; hiding it first would make every row inactive.
            UIAchievementTemplate.SetActive(false);
        }

        /// <summary>
        /// On the first activation OnEnable runs before Start, while mUIAchievements is still
        /// empty, so this only redraws on later openings of the popup.
        /// </summary>
        private void OnEnable()
        {
            UpdateAllUI();
        }
        
        private void UpdateAllUI()
        {
            for (int i = 0; i < mUIAchievements.Count; i++)
            {
                UpdateAchievementUISlot(i);
            }
        }
        
        private void UpdateAchievementUISlot(int id)
        {
            var achievementData = Singleton<AchievementManager>.instance.GetAchievementData(id);
            var config = Singleton<ConfigManager>.instance.mConfigAchievement.GetConfig(id);

            // All three values are looked up at ClaimedLevel, the level the player would claim
            // next.
            long requirement = config.GetRequirement(achievementData.ClaimedLevel);
            long rewardNum = config.GetRewardNum(achievementData.ClaimedLevel);
            eAchievementRewardType rewardType = config.GetRewardType(achievementData.ClaimedLevel);
            // Stays null for reward types without a case, and then the row keeps whatever sprite
            // it already shows.
            Sprite rewardIcon = null;
            switch (rewardType)
            {
                case eAchievementRewardType.Diamond:
                    rewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/diamon.png");
                    break;
                case eAchievementRewardType.WoodenChest:
                    rewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/1.png");
                    break;
                case eAchievementRewardType.RareChest:
                    rewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/2.png");
                    break;
                case eAchievementRewardType.CritDmgBuff:
                    rewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/VS.png");
                    break;
                case eAchievementRewardType.DamageBuff:
                    rewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/VS.png");
                    break;
            }
            
            // config.Description is used as a format string with the requirement as {0}; for
            // example "Reach {0} points" with requirement 500 reads "Reach 500 points".
            mUIAchievements[id].DescriptionTxt.text = String.Format(config.Description, requirement);
            // Fill fraction capped at 1: 30 of 100 fills 0.3, while 150 of 100 stays at 1.0
            // instead of overflowing.
            mUIAchievements[id].ProgressImage.fillAmount = Mathf.Min(1f, (float)((double)achievementData.CurrentPoint / (double)requirement));
            mUIAchievements[id].ProgressTxt.text = $"{achievementData.CurrentPoint}/{requirement}";

            if (rewardType == eAchievementRewardType.CritDmgBuff)
            {
                mUIAchievements[id].RewardNumTxt.text = $"+{rewardNum}% Crit DMG";
            }
            else if (rewardType == eAchievementRewardType.DamageBuff)
            {
                mUIAchievements[id].RewardNumTxt.text = $"+{rewardNum}% DMG";
            }
            else
            {
                mUIAchievements[id].RewardNumTxt.text = rewardNum.ToString();
            }

            if (rewardIcon != null)
            {
                mUIAchievements[id].RewardIcon.sprite = rewardIcon;
            }

            // Once every level is claimed the button is hidden; otherwise it is shown but
            // clickable only when current points reach the requirement for the next level.
            if (achievementData.ClaimedLevel >= config.MaxLevel)
            {
                mUIAchievements[id].BtnClaim.gameObject.SetActive(false);
            }
            else
            {
                mUIAchievements[id].BtnClaim.gameObject.SetActive(true);
                mUIAchievements[id].BtnClaim.interactable = achievementData.CurrentPoint >= requirement;
            }
        }
        
    }
}
