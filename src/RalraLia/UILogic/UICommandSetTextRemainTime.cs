/*
 * Shows a live countdown to a DateTime from the target's data, refreshed on every
 * UIManager.OnUIUpdate tick against TimeServer's current time. When the time is up, it clears the
 * text, stops listening, and calls an optional callback from the data with the target's
 * GameObject.
 */
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSetTextRemainTime : UICommand
    {
		public string RemainTimeKey;

		public string CallbackKey;

		public string FormatString;

		/// <summary>
		/// Set on the first Execute only, so later calls keep counting down for the first target.
		/// </summary>
		private UINode mTarget = null;

		private UnityEngine.UI.Text mText = null;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
        {
			if (mTarget == null)
			{
				mTarget = target;
				mText = target.GetComponent<UnityEngine.UI.Text>();
			}

			// Removing before adding keeps at most one subscription of this handler, however often
			// Execute runs.
			if (SingletonMono<UIManager>.instance.OnUIUpdate != null)
            {
				SingletonMono<UIManager>.instance.OnUIUpdate -= OnUpdate;
			}
			SingletonMono<UIManager>.instance.OnUIUpdate += OnUpdate;
		}

		void OnUpdate()
        {		
			var data = mTarget.GetData();			
			// The value must be a boxed DateTime; null throws on this cast.
			var endTime = (System.DateTime)UICommand.GetDataByKeys(data, RemainTimeKey.Split('.'));
			var timeDifference = endTime - SingletonMono<TimeServer>.instance.CurrentDateTime;

			if (timeDifference.TotalMilliseconds <= 0)
            {
				mText.text = string.Empty;
				SingletonMono<UIManager>.instance.OnUIUpdate -= OnUpdate;

				var func = UICommand.GetDataByKeys(data, CallbackKey.Split('.'));
				if (func != null)
				{
					var callback = func as void_UICallbackDelegate;
					callback(mTarget.gameObject);
				}
			}
			else
            {
				// 3725.8 seconds shows 01:02:05: hours, minutes and seconds all round down.
				// FormatString then wraps it as {0}.
				var totalSeconds = timeDifference.TotalSeconds;				
				mText.text = string.Format("{0:00}:{1:00}:{2:00}", UnityEngine.Mathf.FloorToInt((float)(totalSeconds / 3600)),
					UnityEngine.Mathf.FloorToInt((float)(totalSeconds % 3600) / 60), UnityEngine.Mathf.FloorToInt((float)(totalSeconds % 60)));
				mText.text = string.Format(FormatString, mText.text);
			}
		}
	}
}
