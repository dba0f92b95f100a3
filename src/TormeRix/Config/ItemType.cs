namespace TormeRix.Config
{
    /// <summary>
    /// The category of a ConfigItems record. No category is named in the code; the data gives numbers.
    /// </summary>
    public enum ItemType
    {
    }
}
