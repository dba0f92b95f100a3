namespace TormeRix.Manager
{
    /// <summary>
    /// Hero ids in config order; callers cast with (int).
    /// </summary>
    public enum SpecialHeroes
    {
        Barbaros = 0,
        Mermaid = 1,
        Jack = 2,
        Kitty = 3,
        Aladdin = 4,
        Santa = 5,
    }
}
