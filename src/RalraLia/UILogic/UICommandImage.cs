/*
 * Sets up to four properties of the target's Image from its data, each through its own dotted key
 * path. An empty key leaves that property alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandImage : UICommand
	{
		public string SpriteKey;
		public string ColorKey;
		public string FillAmountKey;
		public string MaterialKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();
			object value;
			if (SpriteKey.Length > 0)
			{
				value = UICommand.GetDataByKeys(data, SpriteKey.Split('.'));
				// A missing or non-Sprite value clears the sprite, whereas a missing color or fill
				// amount below keeps the old value.
				target.GetComponent<Image>().sprite = value == null ? null : value as Sprite;
			}
			if (ColorKey.Length > 0)
			{
				value = UICommand.GetDataByKeys(data, ColorKey.Split('.'));
				if (value != null)
				{
					target.GetComponent<Image>().color = (Color)value;
				}
			}
			if (FillAmountKey.Length > 0)
			{
				value = UICommand.GetDataByKeys(data, FillAmountKey.Split('.'));
				if (value != null)
				{
					// The data value must be a boxed float; a boxed int or double throws on this
					// unboxing cast.
					target.GetComponent<Image>().fillAmount = (float)value;
				}
			}
			if (MaterialKey.Length > 0)
			{
				value = UICommand.GetDataByKeys(data, MaterialKey.Split('.'));
				target.GetComponent<Image>().material = value == null ? null : value as Material;
			}            
		}
	}
}
