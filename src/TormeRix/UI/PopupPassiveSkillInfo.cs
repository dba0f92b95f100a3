/*
 * Holds references to a popup's skill background, icon, title, description and lock text, with no
 * behavior beyond the PopupBase it extends.
 */
using RalraLia;
using RalraLia.CustomWidget;
using DG.Tweening;
using TormeRix.Manager;
using TormeRix.Ads;
using TormeRix.Cloud;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.IAP;
using TormeRix.Network;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class PopupPassiveSkillInfo : PopupBase
    {
        public Image SkilBG;
        public Image SkillImage;
        public Text SkillTitle, SkillDescription, SkillLockText;
    }
}
