/*
 * Writes one entry into the private data component found for the target. The value is the literal
 * DataValue or, when DataValueKey is set, the string form of a data value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSetPrivateData : UICommand
    {
		public string DataKey;
		public string DataValue;
		public string DataValueKey;
		public bool UpdateNode = true;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var privateComponent = UICommand.GetDataPrivateComponent(target);
			if (privateComponent != null)
			{
				object value = DataValue;
				var data = target.GetData();
				if (DataValueKey != string.Empty)
				{
					// The value is stored as a string even when the data holds a number or another
					// type.
					value = UICommand.GetDataByKeys(data, DataValueKey.Split('.')).ToString();
				}

				privateComponent.SetData(DataKey, value, UpdateNode);
			}
			else
			{
				Debug.LogError("[ERROR][UICommandSetCacheData] could not find cache data");
			}
		}
	}	
}
