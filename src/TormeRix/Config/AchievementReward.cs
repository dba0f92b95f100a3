using System;

namespace TormeRix.Config
{
    /// <summary>
    /// One level's achievement reward: Num of Type.
    /// </summary>
    [Serializable]
    public class AchievementReward
    {
        public eAchievementRewardType Type;
        public long Num;
    }
}
