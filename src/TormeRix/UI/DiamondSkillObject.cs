/*
 * Drives one diamond skill button whose price, timers, free-use count and trigger Init takes from
 * GameDataManager as delegates, chosen by SkillId from 0 to 3. Init must run first: it also
 * subscribes to unlock and free-use events and sets mInit, and until then Update does nothing.
 * Update shows the active time left and locks the button while the skill runs.
 * UpdateDiamondSkillUI switches between the price, free-use and hidden states, and an unlock
 * animation reveals the icon once the classic-mode level reaches the skill's unlock level.
 */
using RalraLia;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Spine.Unity;

using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.Common;
using DG.Tweening;

namespace TormeRix.UI
{
    public class DiamondSkillObject : MonoBehaviour
    {
        #region Properties
        public int SkillId = 0;
        /// <summary>
        /// Seconds the button stays non-interactable after each click; a value of 0 or less leaves
        /// it clickable.
        /// </summary>
        public float DisableTime = 0;

        public Button SkillButton;
        public Text FreeCount;
        public GameObject SkillIcon;

        public SkeletonGraphic UnlockAnimation;
        public GameObject SkillInfoObject;

        public GameObject PriceObject;
        public GameObject FreeObject;
        public Text SkillRemainTime;

        private int mPrice = 0;

        private int ClickCount = 1;
        #endregion

        #region Variables
        /// <summary>
        /// Init fills these delegates for the chosen SkillId, and Update and UpdateDiamondSkillUI
        /// call them each time instead of caching values.
        /// </summary>
        private CustomDelegate.float_None mSkillRemainTime;
        private CustomDelegate.float_None mSkillFullTime;
        private CustomDelegate.int_None mSkillFreeTime;
        private CustomDelegate.void_Void mSkillTrigger;
        /// <summary>
        /// Only Auto and God Speed set this. The other skills keep 0, so they count as unlocked at
        /// any classic level of 0 or more.
        /// </summary>
        private int mUnlockLevel = 0;
        private bool mInit = false;
        #endregion

        #region Init
        public void Init()
        {
            switch (SkillId)
            {
                case 0: // Gold Rain
                    mPrice = GameDataManager.GoldRain_Price;
                    mSkillRemainTime = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GoldRainRemainTime;
                    mSkillFullTime   = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GoldRainFullTime;
                    mSkillFreeTime   = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GoldRainFreeTime;
                    mSkillTrigger    = SingletonMono<GameDataManager>.instance.DiamondSkill_GoldRain;
                    break;
                case 1: // Auto
                    mPrice = GameDataManager.Auto_Price;
                    mUnlockLevel = GameDataManager.Auto_UnlockLevel;
                    mSkillRemainTime = SingletonMono<GameDataManager>.instance.GetDiamondSkill_AutoRemainTime;
                    mSkillFullTime   = SingletonMono<GameDataManager>.instance.GetDiamondSkill_AutoFullTime;
                    mSkillFreeTime   = SingletonMono<GameDataManager>.instance.GetDiamondSkill_AutoFreeTime;
                    mSkillTrigger    = SingletonMono<GameDataManager>.instance.DiamondSkill_Auto;
                    break;
                case 2: // Instant Kill
                    mPrice = GameDataManager.InstantKill_Price;
                    mSkillRemainTime  = SingletonMono<GameDataManager>.instance.GetDiamondSkill_InstantKillRemainTime;
                    mSkillFullTime    = SingletonMono<GameDataManager>.instance.GetDiamondSkill_InstantKillFullTime;
                    mSkillFreeTime    = SingletonMono<GameDataManager>.instance.GetDiamondSkill_InstantKillFreeTime;
                    mSkillTrigger     = SingletonMono<GameDataManager>.instance.DiamondSkill_InstantKill;
                    break;
                case 3: // God Speed
                    mPrice = GameDataManager.GodSpeed_Price;
                    mUnlockLevel = GameDataManager.GodSpeed_UnlockLevel;
                    mSkillRemainTime   = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GodSpeedRemainTime;
                    mSkillFullTime     = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GodSpeedFullTime;
                    mSkillFreeTime     = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GodSpeedFreeTime;
                    mSkillTrigger      = SingletonMono<GameDataManager>.instance.DiamondSkill_GodSpeed;
                    break;
            }

            // register
            Singleton<StagesManager>.instance.OnUnlockDiamondSkill += OnUnlockDiamondSkill;
            SingletonMono<GameDataManager>.instance.OnDiamondSkillFreeAdded += UpdateDiamondSkillUI;

            // Add event
            SkillButton.onClick.AddListener(delegate {
                // The trigger is handed UpdateDiamondSkillUI as its argument, and the click count
                // is bumped afterwards.
                mSkillTrigger(UpdateDiamondSkillUI);
                ClickCount++;

                // While DisableTime runs, the Delay coroutine is what makes the button
                // interactable again.
                if(DisableTime > 0) {
                    SkillButton.interactable = false;
                    StartCoroutine(Delay());
                }
            });

            // Update UI
            PriceObject.GetComponentInChildren<Text>().text = "" + mPrice;
            // A skill that is already unlocked at Init skips its animation. Calling the completion
            // handler directly fades the icon in and hides the animation object.
            if(IsSkillUnlocked() && UnlockAnimation != null) {
                AnimationState_Complete(null);
            }
            UpdateDiamondSkillUI();

            mInit = true;
        }
        #endregion

        #region MonoBehavior
        void Update()
        {
            if(!mInit) {
                return;
            }

            float remainTime = 0;
            // This assigns and tests in one step: any positive remaining time means the skill is
            // active.
            if((remainTime = mSkillRemainTime()) > 0) {
                // Remaining time
                remainTime = (int)Mathf.Ceil(remainTime);
                string remainTimeStr = string.Empty;
                remainTimeStr += string.Format("{0:0}", (remainTime % 60));

                if(remainTime >= 60) {
                    remainTimeStr = string.Format("{0:0}", ((int)(remainTime % 3600) / 60)) + ":" + remainTimeStr;
                }

                if(remainTime >= 3600) {
                    remainTimeStr = string.Format("{0:0}", ((int)(remainTime / 3600))) + ":" + remainTimeStr;
                }
                SkillRemainTime.text = remainTimeStr;
                SkillButton.interactable = false;

            }else {
                SkillRemainTime.text = string.Empty;

                // PriceObject is hidden both while the skill runs and while free uses remain.
                // After a run ends, this refreshes once into the price state; with free uses left,
                // it repeats every frame.
                if(!PriceObject.activeSelf) {
                    UpdateDiamondSkillUI();

                    SkillButton.interactable = true;
                }
            }
        }
        #endregion

        #region Local Instance Function
        private bool IsSkillUnlocked()
        {
            // The unlock test compares the Level of the classic mode's main entry with
            // mUnlockLevel.
            return SingletonMono<GameDataManager>.instance.GetModeData(GameMode.CLASSIC)[HeroType.Main].Level >= mUnlockLevel;
        }

        private void UpdateDiamondSkillUI()
        {
            bool isUnlocked = IsSkillUnlocked();
            SkillInfoObject.SetActive(isUnlocked);

            int freeUses = mSkillFreeTime();
            float remainTime = mSkillRemainTime();

            // Price / Free Object
            if(freeUses > 0) {
                FreeObject.SetActive(true);
                PriceObject.SetActive(false);
                FreeCount.text = isUnlocked ? "x" + freeUses : string.Empty;

            }else {
                FreeObject.SetActive(false);
                PriceObject.SetActive(true);
                FreeCount.text = string.Empty;

            }

            // While the skill is active, both objects are hidden regardless of free uses, and
            // Update relies on this hidden PriceObject to know when to refresh.
            if(remainTime > 0) {
                FreeObject.SetActive(false);
                PriceObject.SetActive(false);

            }
        }

        private void OnUnlockDiamondSkill(object[] args)
        {
            // args[0] carries the level that was reached, so unlock events for other levels are
            // ignored.
            if((int)args[0] != mUnlockLevel) {
                return;
            }
            
            // play animation
            UnlockAnimation.timeScale = 1;
            UnlockAnimation.AnimationState.Complete += AnimationState_Complete;
        }
        #endregion

        #region Event Handling
        void AnimationState_Complete(Spine.TrackEntry trackEntry)
        {
            // The icon may be an Image or a Text. Whichever exists fades its alpha to 1 over 0.5
            // seconds and keeps its RGB.
            Image icon = SkillIcon.GetComponent<Image>();
            Text text = SkillIcon.GetComponent<Text>();
            if(icon != null) {
                Color color = icon.color;
                color.a = 1;
                icon.DOColor(color, 0.5f);
            }
            if(text != null) {
                Color color = text.color;
                color.a = 1;
                text.DOColor(color, 0.5f);
            }

            UnlockAnimation.gameObject.SetActive(false);
        }

        /// <summary>
        /// Restores interactivity DisableTime seconds after a click.
        /// </summary>
        private IEnumerator Delay()
        {
            yield return new WaitForSeconds(DisableTime);

            SkillButton.interactable = true;
        }
        #endregion
    }
}
