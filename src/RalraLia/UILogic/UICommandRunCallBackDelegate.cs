/*
 * Looks up a void_UICallbackDelegate in the target's data and calls it with one argument array
 * built from the target and the configured parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
	public class UICommandRunCallBackDelegate : UICommand
    {
		public string DelegateKey;
		public string[] ParametersString;
		public string[] ParamatersKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();

			var del = UICommand.GetDataByKeys(data, DelegateKey.Split('.'));
			if (del != null)
			{
				var func = del as void_UICallbackDelegate;

				// Slot 0 holds the target's GameObject, followed by the literal strings and then
				// the key values in order; for example, two strings and one key give a four-slot
				// array.
				var objects = new object[ParametersString.Length + ParamatersKey.Length + 1];
				objects[0] = target.gameObject;

				var iCurrentSlot = 1;
				for (int i = 0; i < ParametersString.Length; ++i)
				{
					objects[iCurrentSlot] = ParametersString[i];
					++iCurrentSlot;
				}
				for (int i = 0; i < ParamatersKey.Length; ++i)
				{
					// A key that resolves to null still takes its slot, so the positions stay
					// fixed.
					objects[iCurrentSlot] = UICommand.GetDataByKeys(data, ParamatersKey[i].Split('.'));
					++iCurrentSlot;
				}

				func(objects);
			}
		}
	}
}
