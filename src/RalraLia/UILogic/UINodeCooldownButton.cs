/*
 * A button node that shows a cooldown through two float delegates taken from its FilterData, one
 * returning the full cooldown length and one the time left. UpdateFilterDataName picks the
 * delegates up on each data update. Update polls the time left every frame, drives the fill image
 * and countdown text, and refreshes the node when a cooldown starts or reaches zero. Clicks pass
 * only when the time left is zero or less.
 */
using System.Collections.Generic;
using static RalraLia.CustomDelegate;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RalraLia.UILogic
{
    public class UINodeCooldownButton : UINode
    {
        public Image CooldownImage;
        public Text CooldownText;
        public bool TimePrefix; // 是否需要加s或min
        public bool SecondOnly = true; // 是否只显示秒

        private float mOriginCooldownTime;
        private float mCurrentCooldownTime;
        private float_None mCurrentCooldownDelegate;
        private float_None mOriginCooldownDelegate;

        public void OnActiveCooldown(float cooldownTime, float remainTime)
        {
        }

        protected override void _onAwake()
        {
            base._onAwake();
            if (CooldownText != null)
            {
                CooldownText.text = string.Empty;
            }
        }

        public override void OnClick()
        {
            // Clicks are ignored when there is no time-left delegate or while time remains.
            if (mCurrentCooldownDelegate == null || mCurrentCooldownDelegate() > 0)
            {
                return;
            }
            base.OnClick();
            mOriginCooldownTime = mOriginCooldownDelegate();
            mCurrentCooldownTime = mCurrentCooldownDelegate();
            // Refreshing here is needed because mCurrentCooldownTime already holds the new time,
            // so Update's start check, which looks for a rise from zero, will not fire.
            OnUpdateData();
        }

        private void Update()
        {
            if (mCurrentCooldownDelegate == null)
            {
                return;
            }

            float remainTime = mCurrentCooldownDelegate();
            // An idle button whose stored and polled times are both zero does no work this frame.
            if (mCurrentCooldownTime > 0 || mCurrentCooldownTime != remainTime)
            {
                bool needUpdate = false;
                if (mCurrentCooldownTime <= 0 && remainTime > 0)
                {
                    needUpdate = true;
                }
                mCurrentCooldownTime = remainTime;
                if (mCurrentCooldownTime < 0)
                {
                    mCurrentCooldownTime = 0;
                }

                if (CooldownImage != null)
                {
                    // The image shows the fraction left, e.g. 3 of 10 seconds gives fillAmount
                    // 0.3.
                    CooldownImage.fillAmount = mCurrentCooldownTime / mOriginCooldownTime;
                    CooldownImage.gameObject.SetActive(mCurrentCooldownTime > 0);
                }
                if (CooldownText != null)
                {
                    string text = string.Empty;
                    if (SecondOnly) // 只有秒
                    {
                        text = string.Format("{0:0}", Mathf.Ceil(mCurrentCooldownTime)) + (TimePrefix ? "s" : string.Empty);
                    }
                    else
                    {
                        // Seconds are rounded up, then split: 3725 gives "1:2:5", or "1h:2m:5s"
                        // with TimePrefix, with no zero padding.
                        int seconds = (int) Mathf.Ceil(mCurrentCooldownTime);
                        text += string.Format("{0:0}", seconds % 60) + (TimePrefix ? "s" : string.Empty);
                        if (seconds >= 60)
                        {
                            text = string.Format("{0:0}", (seconds % 3600) / 60) + (TimePrefix ? "m:" : ":") + text;
                        }
                        if (seconds >= 3600)
                        {
                            text = string.Format("{0:0}", seconds / 3600) + (TimePrefix ? "h:" : ":") + text;
                        }
                    }
                    CooldownText.text = text;
                    CooldownText.gameObject.SetActive(mCurrentCooldownTime > 0);
                }

                // A refresh also happens whenever the clamped time is zero.
                needUpdate |= mCurrentCooldownTime <= 0;
                if (needUpdate)
                {
                    OnUpdateData();
                }
            }
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> data = base.GetData();
            Dictionary<string, object> filterData = data.ContainsKey(FilterDataKey) ? data[FilterDataKey] as Dictionary<string, object> : new Dictionary<string, object>();
            // Commands read this value as FilterData.UINodeCooldownButtonRemainTime.
            filterData["UINodeCooldownButtonRemainTime"] = mCurrentCooldownTime;
            data[FilterDataKey] = filterData;
            return data;
        }

        public override void UpdateFilterDataName()
        {
            base.UpdateFilterDataName();

            // base.GetData is read so the time added by this class's GetData is left out; only the
            // time-left key is checked, so the full-time key must be stored beside it.
            Dictionary<string, object> data = base.GetData();
            data = data.ContainsKey(FilterDataKey) ? data[FilterDataKey] as Dictionary<string, object> : null;
            if (data != null && data.ContainsKey("UINodeCooldownButtonRemainTimeDelegate"))
            {
                mOriginCooldownDelegate = data["UINodeCooldownButtonFullTimeDelegate"] as float_None;
                mCurrentCooldownDelegate = data["UINodeCooldownButtonRemainTimeDelegate"] as float_None;
                mOriginCooldownTime = mOriginCooldownDelegate();
            }
            else
            {
                mOriginCooldownDelegate = null;
                mCurrentCooldownDelegate = null;
            }
        }
    }
}
