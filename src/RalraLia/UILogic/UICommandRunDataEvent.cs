/*
 * Sends an update request for EventName to UIDataManager, carrying the values of InputDataKeys
 * gathered from the target's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    public class UICommandRunDataEvent : UICommand
    {
		public string EventName;

		public string[] InputDataKeys;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			if (EventName != string.Empty)
			{
				object[] targetData = null;
				if (InputDataKeys != null && InputDataKeys.Length > 0)
				{
					// Slot 0 is left null and the key values start at slot 1; with no keys, the
					// payload is null rather than an empty array.
					targetData = new object[InputDataKeys.Length + 1];

					var data = target.GetData();
					for (int i = 0; i < InputDataKeys.Length; ++i)
					{
						targetData[i + 1] = UICommand.GetDataByKeys(data, InputDataKeys[i].Split('.'));
					}
				}
				Singleton<UIDataManager>.instance.OnUpdateRequest(EventName, targetData);
			}
		}
	}
}
