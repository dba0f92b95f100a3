/*
 * Shows a notice banner with text and an optional icon. It slides in from the Pivot side, stays
 * for ShowTime seconds, slides back out and then destroys its own object. StartNotice begins a run
 * and cancels any run in progress, and IsFree returns false from StartNotice until the run ends.
 * Pivot's value, -1 or 1, is the sign of every horizontal offset, so Left parks the banner and
 * enters from negative x.
 */
using RalraLia;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

namespace TormeRix.UI
{
    public class ScrollLeftRightNotice : MonoBehaviour
    {
        public enum ePivot
        {
            Left = -1,
            Right = 1
        }

        #region Properties
        public GameObject ScrollGroup;
        public GameObject NoticeImageGroup;
        public Image NoticeImage;
        public Text NoticeText;

        public GameObject FairyIconArea;

        public ePivot Pivot = ePivot.Right;
        public float ScrollTime;
        public float ShowTime = 1.5f;

        bool mIsFree = true;

        private IEnumerator mThread;
        private Sequence mTween;
        #endregion

        #region Instance Function
        public bool IsFree()
        {
            return mIsFree;
        }

        private void Awake()
        {
            RectTransform rt = ScrollGroup.GetComponent<RectTransform>();
            Vector2 pos = rt.anchoredPosition;
            // Parking at 999999 times the pivot sign keeps the group far off screen until a run
            // places it.
            pos.x = 999999 * (int)Pivot;
            rt.anchoredPosition = pos;
        }

        public void StartNotice(Sprite sprite, string text)
        {
            mIsFree = false;
            if(sprite != null) {
                NoticeImageGroup.SetActive(true);
                NoticeImage.sprite = sprite;
                FairyIconArea.SetActive(true);

            } else {
                NoticeImageGroup.SetActive(false);
                FairyIconArea.SetActive(false);
            }

            NoticeText.text = text;
            // A run already in progress is stopped along with its tween before the position reset,
            // so only one run moves the group.
            if(mThread != null) {
                StopCoroutine(mThread);
                mTween.Kill();
            }
            
            RectTransform rt = ScrollGroup.GetComponent<RectTransform>();
            Vector2 pos = rt.anchoredPosition;
            pos.x = 999999 * (int)Pivot;
            rt.anchoredPosition = pos;

            mThread = ScrollThread();
            StartCoroutine(mThread);
        }

        IEnumerator ScrollThread()
        {
            // The group is toggled off and on across six end-of-frame waits, and the width below
            // is read only after them.
            ScrollGroup.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            ScrollGroup.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            ScrollGroup.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            ScrollGroup.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            ScrollGroup.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            ScrollGroup.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();

            RectTransform rt = ScrollGroup.GetComponent<RectTransform>();
            Vector2 pos = rt.anchoredPosition;
            // The slide starts just past the group's own width on the pivot side; for example, a
            // width of 300 with Right gives x = 301, and the first tween moves it to 0.
            pos.x = (rt.rect.width + 1) * (int)Pivot;
            rt.anchoredPosition = pos;
            pos.x = 0;

            mTween = DOTween.Sequence();

            mTween.Append(DOTween.To(
                () => {
                    return rt.anchoredPosition;
                },
                x => {
                    rt.anchoredPosition = x;
                },
                pos,
                ScrollTime
            ));

            // Vector2 is a struct, so the first tween has already taken target x = 0; changing pos
            // now sets the second tween's target back to the off-screen start.
            pos.x = (rt.rect.width + 1) * (int)Pivot;

            mTween.Append(DOTween.To(
                () => {
                    return rt.anchoredPosition;
                },
                x => {
                    rt.anchoredPosition = x;
                },
                pos,
                ScrollTime
            ).SetDelay(ShowTime));

            // Waits for both slides, the pause and 0.1 seconds more before freeing and destroying;
            // for example, ScrollTime 0.5 and ShowTime 1.5 give 2.6 seconds.
            yield return new WaitForSeconds(ScrollTime + ScrollTime + ShowTime + 0.1f);

            mIsFree = true;
            Destroy(gameObject);
        }
        #endregion
    }
}
