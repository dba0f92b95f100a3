using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandShowPopup : UICommand
    {
		public string PopupName;

		public string DataFilterForPopup;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
        {
			// Without a filter, the popup receives null data.
			object[] tempData = null;
			if (DataFilterForPopup.Length > 0)
			{
				var data = target.GetData();
				tempData = new object[2];
				var tempString = string.Empty;

				// Each {key} becomes its data value, with missing values as empty text. "Lv
				// {hero.level}" with level 5 gives "Lv 5". Every '{' needs a closing '}'.
				var str = DataFilterForPopup;
				var startIndex = str.IndexOf('{');
				while (startIndex >= 0)
				{
					tempString += str.Substring(0, startIndex);
					str = str.Substring(startIndex + 1);
					startIndex = str.IndexOf('}');
					var key = str.Substring(0, startIndex);
					str = str.Substring(startIndex + 1);

					var obj = UICommand.GetDataByKeys(data, key.Split('.'));
					tempString += (obj == null) ? string.Empty : obj.ToString();
					startIndex = str.IndexOf('{');
				}
				tempString += str;

				tempData[0] = target.gameObject;
				tempData[1] = tempString;
			}

			SingletonMono<PopUpManager>.instance.PushPopup(PopupName, tempData);
		}
	}
}
