namespace TormeRix.Manager
{
    /// <summary>
    /// Indices into HeroStat.SkillLevel.
    /// </summary>
    public enum ECharacterSkill
    {
        ActiveSkill1 = 0,
    }
}
