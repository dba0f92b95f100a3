/*
 * Shows a 30-slot daily login reward calendar with a normal claim button and a video-ad claim
 * button. Start clones 30 slot views from a template and then runs InitUI. InitUI fills each
 * slot's icon, amount and background colour, and wires both buttons once. UpdateUI recomputes
 * which slots are claimed, which slot is current and which buttons can be pressed; it runs after
 * every claim, after every video result and whenever ads availability changes. The slot under the
 * current day keeps a reference to its time text, which Update counts down every frame from the
 * remaining time reported by the reward manager.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Config;
using TormeRix.Manager;
using TormeRix.Ads;

namespace TormeRix.UI
{
    public class PopupDailyReward : PopupBase
    {
        public GameObject UIDailyRewardTemplate;
        public Transform ScrollContent;
        public Button ClaimButton;
        public Button VideoButton;
        
        /// <summary>
        /// Time text of the current day's slot while its reward is still waiting. It is null when
        /// no countdown should run, which stops Update from writing.
        /// </summary>
        private Text mRemainTimeText;
        /// <summary>
        /// Seconds left until the next reward, reloaded from the reward manager by UpdateUI and
        /// reduced by frame time in Update.
        /// </summary>
        private double mRemainTime;
		private List<DailyRewardItem> mItemsList = new List<DailyRewardItem>();

        void Start() {
			mItemsList.Clear();
			// Exactly 30 slot views, to match the modulo-30 day index used by InitUI and UpdateUI.
			for(int i = 0; i < 30; i++) {
				mItemsList.Add(Instantiate<GameObject>(UIDailyRewardTemplate, ScrollContent).GetComponent<DailyRewardItem>());
			}
            UIDailyRewardTemplate.SetActive(false);
			InitUI();
        }

        void OnEnable()
        {
            AdsManager.instance.RegisterAdsVideoAvaiable(OnAdsAvaiable);
        }

        void OnDisable()
        {
            AdsManager.instance.UnregisterAdsVideoAvaiable(OnAdsAvaiable);
        }

        void OnAdsAvaiable(bool result)
        {
            UpdateUI();
        }

		void InitUI() {
			var rewards = DailyRewardManager.instance.GetDailyRewardList();
            // The claimed-day count wraps every 30 days. For example, 32 claimed days gives 2, so
            // slots 0 and 1 show as claimed.
            var claimedDay = DailyRewardManager.instance.GetClaimedDay() % 30;

            // The loop runs over the reward list, not the slot pool, so slots beyond the list's
            // length keep the template's content.
            for (int i = 0; i < rewards.Count; i++)
            {
                var itemUI = mItemsList[i];
                var itemReward = rewards[i];
				Sprite icon = null;

                // A reward type with no case here leaves the icon null.
                switch (itemReward.Type)
				{
					case DailyRewardManager.eDailyRewardType.Diamond:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/diamon.png");
						break;
					case DailyRewardManager.eDailyRewardType.Gold:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/coin.png");
						break;
					case DailyRewardManager.eDailyRewardType.RareChest:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/2.png");
						break;
					case DailyRewardManager.eDailyRewardType.WoodenChest:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/1.png");
						break;
					case DailyRewardManager.eDailyRewardType.LegendChest:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/3.png");
						break;
					case DailyRewardManager.eDailyRewardType.RainGold:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Icon_Gold-Rain.png");
						break;
					case DailyRewardManager.eDailyRewardType.InstantKill:
						icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Icon_Kill-Boss.png");
						break;
				}

                itemUI.IconImage.sprite = icon;
                itemUI.NumText.text = "x" + itemReward.Num;

                if (i < claimedDay)
                {
                    itemUI.FadeObject.SetActive(true);
                    itemUI.ClaimedIcon.gameObject.SetActive(true);
                }
                else
                {
                    itemUI.FadeObject.SetActive(false);
                    itemUI.ClaimedIcon.gameObject.SetActive(false);
                }

                // Gold and diamond slots get a white background, legend chests get their own tint,
                // and every other type shares a third colour.
                if (itemReward.Type == DailyRewardManager.eDailyRewardType.Gold ||
                    itemReward.Type == DailyRewardManager.eDailyRewardType.Diamond)
                {
                    itemUI.Background.color = Color.white;
                }
				else if (itemReward.Type == DailyRewardManager.eDailyRewardType.LegendChest)
				{
					itemUI.Background.color = new Color(0.91764706f, 0.5529412f, 1f, 1f);
				}
                else
                {
                    itemUI.Background.color = new Color(0.8392157f, 0.70980394f, 0.36862746f, 1f);
                }
            }

			// These listeners are added only here, and InitUI runs once from Start, so each click
			// calls the manager exactly once.
			ClaimButton.onClick.AddListener(() => {
				DailyRewardManager.instance.ClaimReward(false);
                UpdateUI();
            });

			VideoButton.onClick.AddListener(() => {
				if(AdsManager.instance.IsVideoAvaiable()) {
					// The reward is granted when the video ends watched, not when it is requested.
					AdsManager.instance.ShowVideo((error) => {
						if(error == AdsManager.AdsVideoEndError.None) {
							DailyRewardManager.instance.ClaimReward(true);
						}
						// The view is refreshed whether or not the video finished, which also
						// turns the video button back on if a reward is still claimable.
						UpdateUI();
					});
					// The button is disabled as soon as the video is requested, so it cannot be
					// pressed again until the video callback runs UpdateUI.
					VideoButton.interactable = false;
				} else {
					// The "PopupOk" popup is handled through the PopupYesNo type, and its Init
					// call is given a null callback.
					PopupYesNo popup = (PopupYesNo)SingletonMono<PopUpManager>.instance.PushPopup("PopupOk");
					popup.Init("Dont have Video! Please check your internet connection.", null);
				}
            });

			UpdateUI();
		}

		void UpdateUI() {
            ClaimButton.interactable = DailyRewardManager.instance.HaveRewardToClaim();
            mRemainTime = DailyRewardManager.instance.GetRemainTime();

            // Each slot falls into one of three states: below claimedDay it is faded with a
            // claimed mark, equal to claimedDay it is the current slot with the time text and
            // effect shown, and above claimedDay it is plain.
            var claimedDay = DailyRewardManager.instance.GetClaimedDay() % 30;
            for (int i = 0; i < mItemsList.Count; i++)
            {
				var itemUI = mItemsList[i];

                if (i < claimedDay)
                {
                    itemUI.FadeObject.SetActive(true);
                    itemUI.ClaimedIcon.gameObject.SetActive(true);
                    itemUI.RemainTimeText.gameObject.SetActive(false);
                    itemUI.FX.gameObject.SetActive(false);
                }
                else if (claimedDay == i)
                {
                    mRemainTimeText = itemUI.RemainTimeText;
                    itemUI.FadeObject.SetActive(false);
                    itemUI.ClaimedIcon.gameObject.SetActive(false);
                    itemUI.RemainTimeText.gameObject.SetActive(true);
                    itemUI.FX.gameObject.SetActive(true);

                    // When the reward can already be claimed, the hint text replaces the timer and
                    // the reference is dropped, so Update stops counting.
                    if (DailyRewardManager.instance.HaveRewardToClaim())
                    {
                        mRemainTimeText.text = "Can claim!!";
                        mRemainTimeText = null;
                    }
                }
                else
                {
                    itemUI.FadeObject.SetActive(false);
                    itemUI.ClaimedIcon.gameObject.SetActive(false);
                    itemUI.RemainTimeText.gameObject.SetActive(false);
                    itemUI.FX.gameObject.SetActive(false);
                }
            }

            //Disable on button video if video not avaiable
            if (AdsManager.instance.IsVideoAvaiable())
            {
                // With a video available, the button is active only while a reward is waiting;
                // without one, it is also greyed out.
                VideoButton.interactable = DailyRewardManager.instance.HaveRewardToClaim();
                VideoButton.image.material = null;
            }
            else
            {
                VideoButton.interactable = false;
                VideoButton.image.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            }
		}

		void Update() {
			// No countdown runs when no slot holds a waiting timer, or when the time has already
			// run out.
			if(mRemainTimeText == null) {
				return;
			}

			if(mRemainTime < 0) {
				return;
			}

			mRemainTime -= Time.deltaTime;

			// When the timer runs out UpdateUI shows the claim hint and refreshes the buttons.
			if(mRemainTime < 0) {
				UpdateUI();
				return;
			}

			// Splits the seconds into h:m:s. For example, 3725.4 gives hour 1, minutes (int)62.09
			// % 60 = 2, and seconds (int)(3725.4 - 3600 - 120) = 5, shown as "01:02:05".
			int hour = (int)(mRemainTime / 3600);
			int minutes = (int)(mRemainTime / 60) % 60;
			int seconds = (int)(mRemainTime - hour * 3600 - minutes * 60);
			mRemainTimeText.text = string.Format("{0:00}:{1:00}:{2:00}", hour, minutes, seconds);
		}
    }
}
