/*
 * Colors the target Image from a data key when ColorKey is set, otherwise from ColorValue. A key
 * that resolves to null leaves the color unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandSetImageColor : UICommand
	{
		public Color ColorValue;
		public string ColorKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();

			if (ColorKey.Length > 0)
			{
				var value = UICommand.GetDataByKeys(data, ColorKey.Split('.'));
				if (value != null)
				{
					target.GetComponent<Image>().color = (Color)value;
				}
			}
			else
			{
				target.GetComponent<Image>().color = ColorValue;
			}
		}
	}
}
