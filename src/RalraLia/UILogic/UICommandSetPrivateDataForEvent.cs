/*
 * Copies one value from the target's data, under DataKey, into the UIDataPrivate of each receiver
 * registered for EventName.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
	public class UICommandSetPrivateDataForEvent : UICommand
	{
		public string EventName;
		public string DataKey;
		public string DataValueKey;
		public bool UpdateNode = true;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var receiverList = Singleton<UIDataManager>.instance.GetDataReceiver(EventName);
			if (receiverList == null || receiverList.Count == 0)
			{
				return;
			}

			var inputData = target.GetData();
			// One dictionary is built and handed to every receiver, so all of them get the same
			// key and value, even a null one.
			var sharedData = new Dictionary<string, object>();
			sharedData[DataKey] = UICommand.GetDataByKeys(inputData, DataValueKey.Split('.'));

			foreach (var item in receiverList)
			{
				var receiverObject = item.GetReceiverGameOject();
				// Skips receivers that have no GameObject or no UIDataPrivate component.
				if (receiverObject == null)
					continue;

				var dataPrivate = receiverObject.GetComponent<UIDataPrivate>();
				if (dataPrivate == null)
					continue;

				dataPrivate.SetData(sharedData, UpdateNode);
			}
		}
	}
}
