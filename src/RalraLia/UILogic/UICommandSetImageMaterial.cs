/*
 * Sets the target Image's material from a data key when MaterialKey is set, otherwise from
 * MaterialValue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandSetImageMaterial : UICommand
	{
		public Material MaterialValue;
		public string MaterialKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();

			if (MaterialKey.Length > 0)
			{
				var value = UICommand.GetDataByKeys(data, MaterialKey.Split('.'));
				if (value != null)
				{
					// A null data value keeps the current material; a non-Material value throws on
					// this cast.
					target.GetComponent<Image>().material = (Material)value;
				}
			}
			else
			{
				target.GetComponent<Image>().material = MaterialValue;
			}
		}
	}
}
