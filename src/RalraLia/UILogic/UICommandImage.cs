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
			object obj;
			if (SpriteKey.Length > 0)
			{
				obj = UICommand.GetDataByKeys(data, SpriteKey.Split('.'));
				// A missing value, or one that is not a Sprite, clears the sprite.
				target.GetComponent<Image>().sprite = obj == null ? null : obj as Sprite;
			}
			if (ColorKey.Length > 0)
			{
				obj = UICommand.GetDataByKeys(data, ColorKey.Split('.'));
				// Null keeps the current colour or fill. A non-null value must unbox exactly as
				// Color or float.
				if (obj != null)
				{
					target.GetComponent<Image>().color = (Color)obj;
				}
			}
			if (FillAmountKey.Length > 0)
			{
				obj = UICommand.GetDataByKeys(data, FillAmountKey.Split('.'));
				if (obj != null)
				{
					target.GetComponent<Image>().fillAmount = (float)obj;
				}
			}
			if (MaterialKey.Length > 0)
			{
				obj = UICommand.GetDataByKeys(data, MaterialKey.Split('.'));
				target.GetComponent<Image>().material = obj == null ? null : obj as Material;
			}            
		}
	}
}
