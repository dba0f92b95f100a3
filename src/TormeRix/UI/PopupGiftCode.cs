/*
 * Lets the player redeem a typed gift code with the game server; the FacebookButton only opens a
 * page through SettingManager. A claim first checks connectivity, normalizes the code and rejects
 * codes already recorded as claimed. It then disables the claim button and starts a WebRequest
 * coroutine. OnClaimResult parses the JSON reply into GiftRequest, grants any positive gold and
 * diamond amounts, records the code, and re-enables the button. mGiftId carries the code from the
 * click to that callback.
 */
using System;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
	public class PopupGiftCode : PopupBase
	{
		public Text InputText;
		public Button ClaimButton;
		public Button FacebookButton;

		[Serializable]
		public class GiftData
		{
			public int GoldBoss;
			public int Diamond;

			private GiftData()
			{
				GoldBoss = 0;
				Diamond = 0;
			}
		}

		[Serializable]
		public class GiftRequest
		{
			public int error;
			public GiftData data;
		}

		protected override void Awake()
		{
			base.Awake();

			FacebookButton.onClick.AddListener(() =>
			{
				SingletonMono<SettingManager>.instance.GoToFacebookPage();
			});

			ClaimButton.onClick.AddListener(() =>
			{
				if (!UIGlobalInfo.HasInternetOrShowPopup())
					return;

				// Example: " ab12 " becomes "AB12", and that form is checked, sent and stored, so
				// case and surrounding spaces never make a different code; results shorter than
				// two characters are ignored without a message.
				var code = InputText.text.Trim().ToUpper();
				if (code.Length < 2)
					return;

				if (SingletonMono<GameDataManager>.instance.IsGiftClaimed(code))
				{
					var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk") as PopupYesNo;
					popup.Init("You have already claimed this gift");
				}
				else
				{
					// Re-enabled only in OnClaimResult, so a second tap cannot start a parallel
					// request for the same code.
					ClaimButton.interactable = false;
					
					// Kept in a field because the callback receives only the response text but
					// must mark this code as claimed.
					mGiftId = code;
					WebRequest www = new WebRequest();
					www.SetUrl(OnlineManager.GetHost () + "gift/?GiftId=" + code);
					www.SetCallback (OnClaimResult);

					StartCoroutine(www.StartRequest ());
				}
			});
		}

		private void OnClaimResult(string result)
		{
			// error 0 means success; any other value shows its number in a popup. Each reward is
			// granted only when positive, so a reply with both amounts at zero still records the
			// code as claimed.
			var json = JsonUtility.FromJson<GiftRequest>(result);
			switch (json.error)
			{
				case 0:
					if (json.data.GoldBoss > 0)
					{
						SingletonMono<GameDataManager>.instance.EarnReward("gold_multiplier", json.data.GoldBoss);
                        PopupCasino.AddRewardEffect(CasinoManager.eCasinoReward.GOLD, ClaimButton.transform.position);
                    }
					if (json.data.Diamond > 0)
					{
                        SingletonMono<GameDataManager>.instance.EarnReward("gem", json.data.Diamond);
						PopupCasino.AddRewardEffect(CasinoManager.eCasinoReward.DIAMOND, ClaimButton.transform.position);
					}
					SingletonMono<GameDataManager>.instance.ClaimGift(mGiftId);
					mGiftId = string.Empty;
					break;
				default:
					var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk") as PopupYesNo;
					popup.Init("Could not claim gift. Error " + json.error);
					break;
			}
			ClaimButton.interactable = true;
		}

		private string mGiftId;
	}
}
