namespace TormeRix.Manager
{
    /// <summary>
    /// Compared as (int) with QuestInfo.difficulty.
    /// </summary>
    public enum QuestDifficult
    {
        EASY = 0,
        NORMAL = 1,
        HARD = 2,
    }
}
