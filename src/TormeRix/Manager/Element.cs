using TormeRix.Gameplay;

namespace TormeRix.Manager
{
    /// <summary>
    /// Compared with CharacterInfo.CharacterElement, so its values are eCharacterElement ones.
    /// </summary>
    public static class Element
    {
        public const eCharacterElement None = eCharacterElement.ECE_NONE;
    }
}
