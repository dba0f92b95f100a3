/*
 * Keeps a daily claim timer and a day counter, saved through SaveGameManager, and pays out the
 * config row for the current day. SetData must run before the other methods, because they read
 * mData. Init loads the config once and opens the reward popup when a claim is open and tutorial 0
 * is complete. Each claim moves the next opening to the following UTC midnight.
 */
using System.Collections.Generic;
using UnityEngine;
using RalraLia;
using System;

namespace TormeRix.Manager
{
    public class DailyRewardManager : Singleton<DailyRewardManager>, RalraLia.ISaveData
    {
        /// <summary>
        /// NextTime is stored as a sortable ("s") DateTime string, the same in every culture, and read
        /// back with DateTime.Parse, which also reads the current culture's text of older saves.
        /// </summary>
        private class DailyRewardSaveData
        {
            public string NextTime;
            public int ClaimedDay;

            public DailyRewardSaveData()
            {
                // A new save's first claim time is today's UTC midnight, so it can claim right
                // away.
                NextTime = DateTime.UtcNow.Date.ToString("s");
                ClaimedDay = 0;
            }
        }

        public enum eDailyRewardType
        {
            Diamond,
            Gold,
            WoodenChest,
            RareChest,
            LegendChest,
            RainGold,
            InstantKill

        }

        [Serializable]
        public class DailyReward
        {
            public eDailyRewardType Type;
            public long Num;
        }

        [Serializable]
        public class DailyRewardConfig : GConfigDataTable<DailyReward>
        {
            public DailyRewardConfig() : base("DailyRewardConfig")
            {

            }

            public List<DailyReward> GetConfigList()
            {
                return records;
            }
        }

        /// <summary>
        /// The rows form the day sequence; their order decides which reward belongs to each day.
        /// </summary>
        private DailyRewardConfig mDailyRewardConfig;
        private bool mIsInited = false;

        private DailyRewardSaveData mData;

        public void Init()
        {
            if (mIsInited)
                return;

            // The config is loaded only on the first Init, guarded by mIsInited.
            ConfigLoader.LoadDataConfig(ref mDailyRewardConfig, "Assets/Resources_Asset/Common/Config/ConfigDailyReward.json");

            mIsInited = true;

            if (HaveRewardToClaim() && TutorialManager.instance.IsCompleteTutorial(0))
            {
                PopUpManager.instance.PushPopup("PopupDailyReward", null);
            }
        }

        public bool HaveRewardToClaim()
        {
            // True once the current UTC time is past NextTime.
            if ((DateTime.UtcNow - DateTime.Parse(mData.NextTime)).TotalSeconds > 0)
                return true;

            return false;
        }

        public double GetRemainTime()
        {
            // Seconds until NextTime, when the next claim opens.
            return (DateTime.Parse(mData.NextTime) - DateTime.UtcNow).TotalSeconds;
        }

        public int GetClaimedDay()
        {
            return mData.ClaimedDay;
        }

        public List<DailyReward> GetDailyRewardList()
        {
            // Returns the 30-row page that holds the current day. For example, with 60 rows and
            // ClaimedDay 45, day 45 is on page 1, rows 30 to 59. The config needs at least (page +
            // 1) × 30 rows.
            int currentDay = mData.ClaimedDay % mDailyRewardConfig.GetConfigList().Count;
            int currentIndex = currentDay / 30;
            return mDailyRewardConfig.GetConfigList().GetRange(currentIndex * 30, 30);
        }

        public void ClaimReward(bool x2Reward = false)
        {
            if (!HaveRewardToClaim())
                return;

            // The counter wraps; with 60 rows, ClaimedDay 60 pays row 0 again.
            int currentDay = mData.ClaimedDay % mDailyRewardConfig.GetConfigList().Count;
            var dailyReward = mDailyRewardConfig.GetConfigList()[currentDay];

            // The next claim opens at the next UTC midnight, not 24 h later. A claim at 23:00 UTC
            // opens again one hour later.
            mData.NextTime = DateTime.UtcNow.Date.AddDays(1).ToString("s");
            mData.ClaimedDay += 1;
            int multiply = 1;
            if (x2Reward)
            {
                multiply = 2;
            }

            switch (dailyReward.Type)
            {
                case eDailyRewardType.Diamond:
                    GameDataManager.instance.AddGem(dailyReward.Num * multiply);
                    break;
                case eDailyRewardType.Gold:
                    GameDataManager.instance.AddGold(dailyReward.Num * multiply);
                    break;
                case eDailyRewardType.RareChest:
                    // Chest counts cast Num to int before doubling. Chest indexes are 0 wooden, 1
                    // rare and 2 legend.
                    GameDataManager.instance.AddFreeChest(1, (int)dailyReward.Num * multiply);
                    break;
                case eDailyRewardType.WoodenChest:
                    GameDataManager.instance.AddFreeChest(0, (int)dailyReward.Num * multiply);
                    break;
                case eDailyRewardType.LegendChest:
                    GameDataManager.instance.AddFreeChest(2, (int)dailyReward.Num * multiply);
                    break;
                case eDailyRewardType.RainGold:
                    GameDataManager.instance.AddDiamondSkill_GoldRain((int)dailyReward.Num * multiply);
                    break;
                case eDailyRewardType.InstantKill:
                    GameDataManager.instance.AddDiamondSkill_InstantKill((int)dailyReward.Num * multiply);
                    break;
            }
        }

        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            // With no saved text, this starts from fresh defaults.
            if (string.IsNullOrEmpty(data))
                mData = new DailyRewardSaveData();
            else
                mData = JsonUtility.FromJson<DailyRewardSaveData>(data);
        }

        public void RegisterSaveData()
        {
            // Registered as mandatory save data under the key "DailyRewardData".
            SaveGameManager.instance.RegisterMandatoryData("DailyRewardData", this);
        }
    }
}
