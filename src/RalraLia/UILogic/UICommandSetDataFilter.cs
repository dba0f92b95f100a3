/*
 * Builds a filter name from data values and a format string and stores it in the target's
 * FilterDataName. When the target has no data, it returns without logging.
 */
using UnityEngine;
using System.Collections.Generic;


namespace RalraLia.UILogic
{
	public class UICommandSetDataFilter : UICommand
	{
		public List<string> ListDataKey;
		public string FormatString;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();

			if (data == null)
			{
				return;
			}

			if (ListDataKey != null && ListDataKey.Count > 0)
			{
				string[] dataString = new string[ListDataKey.Count];
				for (int i = 0; i < ListDataKey.Count; ++i)
				{
					var value = UICommand.GetDataByKeys(data, ListDataKey[i].Split('.'));
					// Each key fills the placeholder of its index, so the format "{0}_{1}" with
					// values 3 and 7 gives "3_7"; a missing value becomes an empty string.
					dataString[i] = value == null ? string.Empty : value.ToString();
				}
				target.FilterDataName = string.Format(FormatString, dataString);
			}
			else
			{
				Debug.LogError(string.Format("[ERROR] UICommandSetDataFilter does not have data: {0}", gameObject.name));
			}
		}
	}
}
