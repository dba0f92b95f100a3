/*
 * Runs the battle HUD switch that moves the hero buttons between upgrade mode and set-leader mode.
 * Start records the anchor and hero-group positions, shows the crown icon, and wires the hide
 * button to flip the mode. The button stays hidden until Update sees hero 1 unlocked.
 * ShowHeroUpgradeButton swaps the icons and calls every entry of the shared HeroButtons array.
 */
using System.Collections.Generic;
using RalraLia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TormeRix.Manager;
using TormeRix.Gameplay;
using TormeRix.GameState;

namespace TormeRix.UI
{
	public class BattleHUD : BaseMenu
	{
        public GameObject[] TopAnchors;
        public GameObject[] BottomAnchors;
		List<Vector3> TopAnchorPos = new List<Vector3>();
		List<Vector3> BottomAnchorPos = new List<Vector3>();
        public Button HideButton;
        public Image HideButtonArrowImage;
        public Image HideButtonCrownImage;
        public GameObject HeroButtonGroup;
        private Vector3 HeroButtonGroupPos;
        bool mIsShowUpgradeButtons = true;
        private Vector3 BottomLeftPos;

        /// <summary>
        /// Shared by all instances, with one slot per HeroType. ShowHeroUpgradeButton calls every
        /// slot, so all of them must be filled before the toggle is used.
        /// </summary>
        public static BattleHUD_Hero[] HeroButtons = new BattleHUD_Hero[HeroType.MAX];

        void Start()
        {
			for (int i = 0; i < TopAnchors.Length; i++)
			{
				TopAnchorPos.Add(TopAnchors[i].transform.localPosition);
			}
			for (int i = 0; i < BottomAnchors.Length; i++)
			{
				BottomAnchorPos.Add(BottomAnchors[i].transform.localPosition);
			}
            // Needs at least two bottom anchors, because index 1 is stored as the bottom-left
            // position.
            BottomLeftPos = BottomAnchors[1].transform.localPosition;

            HeroButtonGroupPos = HeroButtonGroup.transform.localPosition;

            HideButtonArrowImage.gameObject.SetActive(false);
            HideButtonCrownImage.gameObject.SetActive(true);
            // The listener reads mIsShowUpgradeButtons at click time, so each click reverses the
            // current mode.
            HideButton.onClick.AddListener(()=> ShowHeroUpgradeButton(!mIsShowUpgradeButtons));

            HideButton.gameObject.SetActive(false);
        }

        void Update()
        {
            // Checked every frame. Once the button is shown, this code never hides it again.
            if (HideButton.gameObject.activeSelf == false
                && Singleton<HeroesManager>.instance.IsHeroUnlocked(1))
            {
                HideButton.gameObject.SetActive(true);
            }
        }

        public bool IsShowHeroUpgradeButton()
        {
            return mIsShowUpgradeButtons;
        }

        public void ShowHeroUpgradeButton(bool isShow)
        {
            mIsShowUpgradeButtons = isShow;

            // The crown icon marks upgrade mode and the arrow icon marks set-leader mode.
            if (mIsShowUpgradeButtons)
            {
                HideButtonArrowImage.gameObject.SetActive(false);
                HideButtonCrownImage.gameObject.SetActive(true);
                for (int i = 0; i < HeroButtons.Length; i++)
                {
                    HeroButtons[i].ShowUpgradeButton();
                }
            }
            else
            {
                HideButtonArrowImage.gameObject.SetActive(true);
                HideButtonCrownImage.gameObject.SetActive(false);
                for (int i = 0; i < HeroButtons.Length; i++)
                {
                    HeroButtons[i].ShowSetLeadereButton();
                }
            }
        }
    }
}
