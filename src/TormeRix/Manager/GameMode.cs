namespace TormeRix.Manager
{
    /// <summary>
    /// Keys of GameDataManager.GetModeData; CLASSIC is StagesManager.GameModeType.NORMAL.
    /// </summary>
    public static class GameMode
    {
        public const int CLASSIC = 0;
    }
}
