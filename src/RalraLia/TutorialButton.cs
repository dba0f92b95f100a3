using UnityEngine;

namespace RalraLia
{
    /// <summary>
    /// Marks an object that a tutorial step points at.
    /// </summary>
    public class TutorialButton : MonoBehaviour
    {
    }
}
