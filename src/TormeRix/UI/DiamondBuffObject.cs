/*
 * Shows one diamond-bought buff slot chosen by BuffId: 0 is double gold and 1 is auto tap. Awake
 * binds the slot's texts, price, remaining-time getter and activation callback from
 * GameDataManager, and the button opens PopupTriggerBuff with them. Update then shows the
 * remaining time and the active or inactive color each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;

namespace TormeRix.UI
{
	public class DiamondBuffObject : MonoBehaviour 
	{
		public int BuffId;
		public Button BuffButton;
		public Text BuffRemainTime;
		public Image SkillBGColor;
		public Color ActiveColor;
		public Color DeActiveColor;

		private string mTitleText;
		private string mDescriptionText;
		private int mPrice;

		private CustomDelegate.float_None mSkillRemainTime;
		private CustomDelegate.void_Bool mBuffTrigger;

		private void Awake ()
		{
			switch (BuffId) {
			case 0:
				mTitleText = "Do you want to active Double Gold buff?";
				mDescriptionText = "Double all gold drop for " + 10 + " mins";
				mPrice = GameDataManager.DoubleGoldBuff_Price;
				mSkillRemainTime = SingletonMono<GameDataManager>.instance.GetDiamondBuff_DoubleGoldRemainTime;
				mBuffTrigger = SingletonMono<GameDataManager>.instance.DiamondBuff_DoubleGold;
				break;

			case 1:
				mTitleText = "Do you want to active Auto buff?";
				mDescriptionText = "The game will be auto tap for you in " + 3 + " mins";
				mPrice = GameDataManager.AutoBuff_Price;
				mSkillRemainTime = SingletonMono<GameDataManager>.instance.GetDiamondBuff_AutoRemainTime;
				mBuffTrigger = SingletonMono<GameDataManager>.instance.DiamondBuff_Auto;
				break;
			}

			BuffButton.onClick.AddListener (() => {
				var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupTriggerBuff", null) as PopupTriggerBuff;
				popup.Init(mTitleText, mDescriptionText, mPrice, mBuffTrigger);
			});
		}

		private void Update()
		{
			if (!SingletonMono<GameDataManager>.instance.IsReady ())
				return;
			
			float remainTime = mSkillRemainTime ();

			if (remainTime > 0) {

				// This exact value disables the button and shows ON instead of a countdown.
				if (remainTime == 8.888889e+07f) {
					BuffButton.interactable = false;
					BuffRemainTime.text = "ON";
				} else {
					// The time is rounded up to whole seconds, then built as ss, mm:ss or
					// hh:mm:ss. For example, 3725.3 becomes 3726, giving 06, then 02:06, then
					// 01:02:06.
					remainTime = (int)Mathf.Ceil (remainTime);
					string remainText = "";
					remainText += string.Format ("{0:00}", (remainTime % 60));
					if (remainTime >= 60) {
						remainText = string.Format ("{0:00}", (int)((remainTime % 3600) / 60)) + ":" + remainText;
					}
					if (remainTime >= 3600) {
						remainText = string.Format ("{0:00}", (int)(remainTime / 3600)) + ":" + remainText;
					}	
					BuffRemainTime.text = remainText;
				}
				SkillBGColor.color = ActiveColor;
			} else {
				// Zero or negative remaining time shows OFF in red with the inactive color; the
				// button's interactable state is left as it was.
				BuffRemainTime.text = "<color=#FF0000>OFF</color>";
				SkillBGColor.color = DeActiveColor;
			}
		}
	}
}
