namespace TormeRix.Manager
{
    /// <summary>
    /// Hero ids passed straight to HeroesManager lookups, so they are int constants.
    /// </summary>
    public static class eHeroId
    {
        public const int ALIEN = 0;
        public const int CHRISTMAS = 5;
    }
}
