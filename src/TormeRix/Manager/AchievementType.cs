namespace TormeRix.Manager
{
    /// <summary>
    /// Achievement ids, the same numbers the other callers write as literals.
    /// </summary>
    public static class AchievementType
    {
        public const int AT_HERO_LEVEL = 0;
        public const int AT_BEROSE_COPIES = 1;
        public const int AT_HERO_EVOLVED = 5;
    }
}
