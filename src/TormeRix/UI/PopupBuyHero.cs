/*
 * Declares a popup holding only inspector references to a hero's skeleton image, name and unlock
 * text, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupBuyHero : PopupBase
    {
        #region Variable

        public SkeletonGraphic HeroImage;
        public Text HeroName;
        public Text UnlockText;

        #endregion
    }
}
