namespace RalraLia.UILogic
{
    /// <summary>
    /// Callback stored in UI data and run by the commands; slot 0 is the target's GameObject.
    /// </summary>
    public delegate void void_UICallbackDelegate(params object[] args);
}
