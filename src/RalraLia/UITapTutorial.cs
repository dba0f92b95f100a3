using UnityEngine;

namespace RalraLia
{
    /// <summary>
    /// The "tap here" hint; the player's first tap hides it.
    /// </summary>
    public class UITapTutorial : ManualSingletonMono<UITapTutorial>
    {
        public GameObject TapHint;

        public void UserTap()
        {
            TapHint.SetActive(false);
        }
    }
}
