namespace TormeRix.Manager
{
    /// <summary>
    /// Tab indices of PopupHeroInfo.HeroTabs.
    /// </summary>
    public enum EHeroInfoTab
    {
        Upgrade = 0,
        Skill = 1,
    }
}
