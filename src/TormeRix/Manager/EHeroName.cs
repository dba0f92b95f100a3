namespace TormeRix.Manager
{
    /// <summary>
    /// Yukiko is the hero unlocked by pieces, SpecialHeroes.Santa.
    /// </summary>
    public enum EHeroName
    {
        Yukiko = 5,
    }
}
