namespace TormeRix.Manager
{
    /// <summary>
    /// Main is the key of the normal-mode entry in GameData's mode progress; MAX is the hero count.
    /// </summary>
    public static class HeroType
    {
        public const int Main = -1;
        public const int MAX = 6;
    }
}
