namespace TormeRix.Config
{
    /// <summary>
    /// Daily quest types are numbered from DAILY_QUEST_SKILL_TYPE up to NUM; QuestManager keeps its
    /// three daily quests of different types, one for each objective ("skill", "kill", "upgrade").
    /// </summary>
    public enum QuestType
    {
        DAILY_QUEST_SKILL_TYPE,
        DAILY_QUEST_KILL_TYPE,
        DAILY_QUEST_UPGRADE_TYPE,
        NUM
    }
}
