/*
 * Moves a named popup from PopUpManager to Offset in world space. When UseParentPosition is set,
 * it uses the target's world position plus Offset instead.
 */
using UnityEngine;

namespace RalraLia.UILogic
{
	public class UICommandSetPopupTransform : UICommand
	{
		public string PopupName = string.Empty;

		public Vector3 Offset;

		public bool UseParentPosition;

		public override void Execute(UINode target, System.Collections.Generic.List<UICommand> debugStack = null)
		{
			var popup = SingletonMono<PopUpManager>.instance.GetPopup(PopupName);
			if (popup == null)
			{
				Debug.LogError("[ERROR]UICommandSetPopupTransform could not find popup name: " + PopupName);
				return;
			}

			var position = Vector3.zero;
			if(UseParentPosition)
			{
				// RectTransform.position is in world space, so the result does not depend on which
				// parent either object has.
				position = target.GetComponent<RectTransform>().position;
			}
			position += Offset;
			popup.GetComponent<RectTransform>().position = position;
		}
	}
}
