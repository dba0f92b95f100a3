/*
 * Pushes a named popup through PopUpManager, optionally passing the target's GameObject and a
 * filter string built from a template.
 */
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandShowPopup : UICommand
    {
		public string PopupName;

		public string DataFilterForPopup;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
        {
			// Without a template, the popup gets null data.
			object[] popupData = null;
			if (DataFilterForPopup.Length > 0)
			{
				var data = target.GetData();
				popupData = new object[2];
				var filterText = string.Empty;

				var format = DataFilterForPopup;
				// Each {key} in the template is replaced by the value at that data path, so
				// "shop_{item.id}" with 12 gives "shop_12"; a missing value adds nothing.
				var startIndex = format.IndexOf('{');
				while (startIndex >= 0)
				{
					filterText += format.Substring(0, startIndex);
					format = format.Substring(startIndex + 1);
					// Every { needs a matching }, because Substring with a length of -1 throws.
					startIndex = format.IndexOf('}');
					var key = format.Substring(0, startIndex);
					format = format.Substring(startIndex + 1);

					var value = UICommand.GetDataByKeys(data, key.Split('.'));
					filterText += (value == null) ? string.Empty : value.ToString();
					startIndex = format.IndexOf('{');
				}
				filterText += format;

				popupData[0] = target.gameObject;
				popupData[1] = filterText;
			}

			SingletonMono<PopUpManager>.instance.PushPopup(PopupName, popupData);
		}
	}
}
