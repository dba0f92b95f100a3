/*
 * Confirmation popup showing a title, body text and a price on its yes button; confirming runs the
 * stored callback, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

using RalraLia;

namespace TormeRix.UI
{
    public class PopupDiamondSkill : PopupBase
    {
        public Button mYesButton;
        public Text mTitle;
        public Text mText;

        private CustomDelegate.void_Void mCallback;
        private CustomDelegate.void_None mParram;

        public void Init(string title, string text, string price, CustomDelegate.void_Void callback, CustomDelegate.void_None param)
        {
            mTitle.text = title;
            mText.text = text;
            mYesButton.gameObject.GetComponentInChildren<Text>().text = price;

            mCallback = callback;
            mParram = param;
        }

        public void OnYesButton()
        {
            // The stored second delegate is passed as the argument to the callback, and the popup
            // closes after the callback returns.
            mCallback(mParram);
            OnButtonClose();
        }
    }
}
