/*
 * Runs a six-sector prize wheel that can be spun for free, after a rewarded video, or for
 * diamonds. Each path leads to RequestSpin. It asks CasinoManager for a random reward, pays for
 * the spin and tweens SpinGroup's rotation to land in that reward's sector. When the tween
 * completes, it hands out the reward and re-enables paying. UpdateUI rebuilds button visibility
 * and the wheel's icons and amounts, rerunning when the free spin state or ad availability
 * changes, while diamond changes refresh only the pay button. Update polls the free spin countdown
 * and the internet state every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RalraLia;
using TormeRix.Ads;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupCasino : PopupBase
    {
        #region Variable
        public GameObject HasInternetObj;
        public GameObject NoInternetObj;

        public GameObject SpinGroup;

        public Button AdsButton;
        public Image AdsButtonImage;

        public Button FreeButton;

        public Button PayButton;
        public Image PayButtonImage;

        public Text NextFreeSpin;
        public Text SpinCostText;

        /// <summary>
        /// Bounds for the integer form of Random.Range, which excludes its upper bound, so a spin
        /// makes 11 to 15 full turns.
        /// </summary>
        private const int MIN_CIRCLE = 11;
        private const int MAX_CIRCLE = 16;


        private float mTargetAngle = 0;
        private float mSpinTime = 5.0f;

        /// <summary>
        /// False while the wheel is turning. It gates only the pay button, through
        /// OnCurrencyUpdated.
        /// </summary>
        private bool mCanSpin = true;

        /// <summary>
        /// Starts false, so the first frame that reports internet flips the has-internet and
        /// no-internet objects.
        /// </summary>
        private bool mInternetState = false;

        private bool mShowAds = false;

        private PopupCasinoRewardElement[] mRewardObjs;
        #endregion

        protected override void Awake()
        {
            base.Awake();
            mRewardObjs = this.GetComponentsInChildren<PopupCasinoRewardElement>();
            AdsButton.onClick.AddListener(() =>
            {
                // Set before the video starts so the ads button stays disabled until OnAdsVideoEnd
                // clears it.
                mShowAds = true;
                AdsButton.interactable = !mShowAds;
                SingletonMono<AdsManager>.instance.ShowVideo(OnAdsVideoEnd);
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CASINO_SPIN.ToString(), "Choose", "Video");
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", "Casino");
            });

            FreeButton.onClick.AddListener(() =>
            {
                RequestSpin(true);
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CASINO_SPIN.ToString(), "Choose", "Free");
            });

            PayButton.onClick.AddListener(() =>
            {
                RequestSpin(false);
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CASINO_SPIN.ToString(), "Choose", "Diamond");
            });

            // Read once, when the popup wakes.
            SpinCostText.text = SingletonMono<CasinoManager>.instance.SpinCost.ToDisplayString();
        }

        private void OnEnable()
        {
            SingletonMono<AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdAvailable);
            SingletonMono<CasinoManager>.instance.OnFreeSpinUpdated += UpdateUI;
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated += OnCurrencyUpdated;

            UpdateUI();
        }

        private void OnDisable()
        {
            SingletonMono<AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdAvailable);
            SingletonMono<CasinoManager>.instance.OnFreeSpinUpdated -= UpdateUI;
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated -= OnCurrencyUpdated;
        }

        private void Update()
        {
            if (!SingletonMono<CasinoManager>.instance.IsFreeSpinAvailable())
            {
                if (SingletonMono<TimeServer>.instance.IsServerTime)
                {
                    NextFreeSpin.gameObject.SetActive(true);
                    // Seconds until the next free spin, by server time. Example: 3725 seconds
                    // formats as 01:02:05.
                    double remainSeconds = (SingletonMono<CasinoManager>.instance.GetNextFreeTime() - SingletonMono<TimeServer>.instance.CurrentDateTime).TotalSeconds;
                    NextFreeSpin.text = string.Format("FREE SPIN {0:00}:{1:00}:{2:00}", Mathf.FloorToInt(((float)remainSeconds) / 3600), Mathf.FloorToInt(((float)remainSeconds % 3600) / 60), Mathf.FloorToInt((float)remainSeconds % 60));
                }
            }

            bool internetState = Utility.HasInternet();
            if (mInternetState != internetState)
            {
                mInternetState = internetState;
                HasInternetObj.SetActive(mInternetState);
                NoInternetObj.SetActive(!mInternetState);
            }
        }

        private void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
        {
            // A spin is granted only when the video ended without error. Passing fromAds skips
            // both the free spin and the diamond payment.
            if (error == AdsManager.AdsVideoEndError.None)
            {
                RequestSpin(false, true);
            }
            mShowAds = false;
            AdsButton.interactable = !mShowAds;
        }

        private void OnAdAvailable(bool avalable)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            HasInternetObj.SetActive(mInternetState);
            NoInternetObj.SetActive(!mInternetState);

            // Exactly one of the free and ads buttons is visible, depending on whether a free spin
            // is available.
            FreeButton.gameObject.SetActive(SingletonMono<CasinoManager>.instance.IsFreeSpinAvailable());
            AdsButton.gameObject.SetActive(!SingletonMono<CasinoManager>.instance.IsFreeSpinAvailable());
            AdsButton.interactable = !mShowAds;
            // The grey material marks the ads button when no video is ready. The button's
            // interactable state depends only on mShowAds.
            AdsButtonImage.material = SingletonMono<AdsManager>.instance.IsVideoAvaiable() ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;

            NextFreeSpin.gameObject.SetActive(!SingletonMono<CasinoManager>.instance.IsFreeSpinAvailable());

            // All icons in every slot are hidden first, and then one per RewardList entry is
            // shown, picked by the reward's enum value.
            for (int i = 0; i < mRewardObjs.Length; i++)
            {
                for (int j = 0; j < mRewardObjs[i].RewardObjs.Length; j++)
                {
                    mRewardObjs[i].RewardObjs[j].SetActive(false);
                }
            }

            for (int i = 0; i < SingletonMono<CasinoManager>.instance.RewardList.Length; i++)
            {
                int rewardIndex = (int)SingletonMono<CasinoManager>.instance.RewardList[i];
                // Santa pieces reuse the PIECE icon slot, with a white tint and Santa's piece
                // sprite swapped in.
                if (rewardIndex == (int)CasinoManager.eCasinoReward.SANTA_PIECE)
                {
                    rewardIndex = (int)CasinoManager.eCasinoReward.PIECE;
                    mRewardObjs[i].RewardObjs[rewardIndex].GetComponent<Image>().color = Color.white;
                    mRewardObjs[i].RewardObjs[rewardIndex].GetComponent<Image>().sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/HeroAvatar/Santa/1_Piece.png");
                }

                mRewardObjs[i].RewardObjs[rewardIndex].SetActive(true);
                mRewardObjs[i].Amount.text = SingletonMono<CasinoManager>.instance.GetReward(i).ToDisplayString();
            }

            OnCurrencyUpdated();
        }

        private void OnCurrencyUpdated()
        {
            // Paying needs both an idle wheel and enough gems. The grey material reflects only the
            // gem check.
            bool enoughDiamond = SingletonMono<GameDataManager>.instance.GetCurrentGem() >= SingletonMono<CasinoManager>.instance.SpinCost;
            PayButton.interactable = mCanSpin && enoughDiamond;
            PayButtonImage.material = enoughDiamond ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
        }

        private void RequestSpin(bool freeSpin, bool fromAds = false)
        {
            int rewardId = SingletonMono<CasinoManager>.instance.RandomRewward();

            // Each reward owns a 60 degree sector, and the offset stays within 29 degrees of its
            // centre. Example: reward 2, offset 10 and 12 turns give -(120 + 10 + 4320) = -4450
            // degrees.
            float targetRandomAngle = rewardId * 60;
            float randomOffset = Random.Range(-29f, 29f);
            int circleCount = Random.Range(MIN_CIRCLE, MAX_CIRCLE);
            mTargetAngle = -(targetRandomAngle + randomOffset + (360 * circleCount));
            mCanSpin = false;

            if (fromAds)
            {
                SingletonMono<TrackingManager>.instance.TrackEvent("Video_Spin");
            }
            else if (freeSpin && SingletonMono<CasinoManager>.instance.IsFreeSpinAvailable())
            {
                SingletonMono<CasinoManager>.instance.UseFreeSpin();
                SingletonMono<TrackingManager>.instance.TrackEvent("Free_Spin");
            }
            else
            {
                SingletonMono<GameDataManager>.instance.UseGem(SingletonMono<CasinoManager>.instance.SpinCost);
                SingletonMono<TrackingManager>.instance.TrackEvent("Diamond_Spin");
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Casino");
            }

            Quaternion startEulerAngles = SpinGroup.transform.rotation;
            // SetOptions(false) turns off shortest-route rotation, so the full turns in
            // mTargetAngle are actually travelled over mSpinTime seconds.
            DOTween.To(() => SpinGroup.transform.rotation, (x) => SpinGroup.transform.rotation = x, new Vector3(startEulerAngles.x, startEulerAngles.y, mTargetAngle), mSpinTime).SetOptions(false).
                    OnComplete(() =>
                    {
                        SingletonMono<CasinoManager>.instance.GiveRewward();

                        mCanSpin = true;
                        UpdateUI();

                        // Only rewards whose enum value is at or below DIAMOND trigger the collect
                        // effect, which starts from that slot's first icon.
                        if ((int)SingletonMono<CasinoManager>.instance.RewardList[rewardId] <= (int)CasinoManager.eCasinoReward.DIAMOND)
                        {
                            AddRewardEffect(SingletonMono<CasinoManager>.instance.RewardList[rewardId], mRewardObjs[rewardId].RewardObjs[0].transform.position);
                        }
                    });

            // Refreshes right away so the pay button is disabled while the wheel turns.
            UpdateUI();
        }

        public static void AddRewardEffect(CasinoManager.eCasinoReward type, Vector3 startPos)
        {
            // Skipped when no CurrencyHUD instance is set. Five effect items fly, shown as
            // diamonds only for DIAMOND.
            if (ManualSingletonMono<CurrencyHUD>.instance != null)
            {
                ManualSingletonMono<CurrencyHUD>.instance.AddDiamondGoldCollectEffect(5, startPos, 1f, type == CasinoManager.eCasinoReward.DIAMOND);
            }
        }
    }
}
