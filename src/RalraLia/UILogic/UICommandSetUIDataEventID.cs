/*
 * Builds an event name from data values and a format string and stores it in the target's
 * UIDataEventNames at EventSlot. It then re-registers the target with UIDataManager under that
 * name. An unchanged name returns before any registration work. Optionally, it requests fresh data
 * for the new name.
 */
using UnityEngine;
using System.Collections.Generic;


namespace RalraLia.UILogic
{
	public class UICommandSetUIDataEventID : UICommand
	{
		public List<string> ListDataKey;
		public string FormatString;
		public int EventSlot = 0;
		public bool RequestDataAfterDone = false;
		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			// With no data, the name stays empty, and the slot is switched to the empty name
			// unless it already holds it.
			var filterString = string.Empty;
 			var data = target.GetData();
			if (data != null)
			{
				if (ListDataKey != null && ListDataKey.Count > 0)
				{
					string[] dataString = new string[ListDataKey.Count];
					for (int i = 0; i < ListDataKey.Count; ++i)
					{
						var value = UICommand.GetDataByKeys(data, ListDataKey[i].Split('.'));
						dataString[i] = value == null ? string.Empty : value.ToString();
					}
					filterString = string.Format(FormatString, dataString);
				}
				else
				{
					Debug.LogError(string.Format("[ERROR] UICommandSetDataFilter does not have data: {0}", gameObject.name));
				}
			}

			if (filterString == target.UIDataEventNames[EventSlot])
			{
				return;
			}

			// Unregistering needs the old name, so it must run before the slot is overwritten.
			Singleton<UIDataManager>.instance.UnRegisterReceiver(target, target.UIDataEventNames[EventSlot]);
			target.UIDataEventNames[EventSlot] = filterString;
			Singleton<UIDataManager>.instance.RegisterAsReceiver(target);

			if(RequestDataAfterDone)
            {
				Singleton<UIDataManager>.instance.OnUpdateRequest(target.UIDataEventNames[EventSlot], null);
			}			
		}
	}
}
