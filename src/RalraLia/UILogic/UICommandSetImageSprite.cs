/*
 * Logs an error pointing to CommandImage on every run, then still sets the target Image's sprite
 * from a top-level data entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSetImageSprite : UICommand
    {
		public string DataKey;
		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			Debug.LogError("UICommandSetImageSprite should be change to CommandImage for " + target.name);

			if (target.GetData() != null && target.GetData().ContainsKey(DataKey))
			{
				// DataKey is used as one dictionary key, not split into a path; a non-Sprite value
				// sets the sprite to null.
				target.GetComponent<Image>().sprite = target.GetData()[DataKey] as Sprite;
			}
		}
	}
}
