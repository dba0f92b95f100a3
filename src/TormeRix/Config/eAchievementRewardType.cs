/*
 * Names the kinds of reward an AchievementReward's Type can hold.
 */
namespace TormeRix.Config
{
    public enum eAchievementRewardType
    {
        Diamond,
        WoodenChest,
        RareChest,
        CritDmgBuff,
        DamageBuff
    }
}
