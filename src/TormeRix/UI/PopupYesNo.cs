/*
 * Confirmation popup with text and an optional callback: yes reports true, the back key reports
 * false, and both close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia.CustomWidget;
using RalraLia;

namespace TormeRix.UI
{
    public class PopupYesNo : PopupBase
    {
        public Button mYesButton;
        public Button mNoButton;
        public Text mText;

        public delegate void voidBoolFunction(bool result);

        voidBoolFunction mCallback;
        /// <summary>
        /// The callback defaults to null; with none set, both paths just close.
        /// </summary>
        public void Init(string text, voidBoolFunction callback = null)
        {
            mText.text = text;
            mCallback = callback;
        }

        public void OnYesButton()
        {
            if(mCallback!=null)
            mCallback(true);
            OnButtonClose();
        }

        public override void OnBackKey()
        {
            if(mCallback != null)
                mCallback(false);

            OnButtonClose();
        }
    }
}
