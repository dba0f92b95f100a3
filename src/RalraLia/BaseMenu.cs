using UnityEngine;

namespace RalraLia
{
    /// <summary>
    /// Base of the full-screen menus that MenuManager creates.
    /// </summary>
    public class BaseMenu : MonoBehaviour
    {
    }
}
