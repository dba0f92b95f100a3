/*
 * Holds the button, item image and lock image of one middle-column hero info item; it has no logic
 * of its own.
 */
using RalraLia;

using UnityEngine;
using UnityEngine.UI;

using TormeRix.Item;

using TormeRix.Gameplay;
using TormeRix.Manager;

using UnityEngine.Events;

namespace TormeRix.UI
{
    public class HeroInfoMiddleItem : MonoBehaviour
    {
        public Button ItemButton;
        public Image ItemImage;
        public Image LockImage;
    }
}
