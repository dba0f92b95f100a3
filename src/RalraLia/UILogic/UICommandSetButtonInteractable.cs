/*
 * Sets the target Button's interactable flag: to ForceValue when no key is given, otherwise to a
 * bool from data, which can optionally be inverted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandSetButtonInteractable : UICommand
	{
		public string ParamaterKey;
		
		public bool ReverseParamaterValue = false;

		public bool ForceValue = false;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			if (string.IsNullOrEmpty(ParamaterKey))
			{
				target.GetComponent<Button>().interactable = ForceValue;
			}
			else
			{
				// The value must be a boxed bool; null or any other type throws on this cast.
				var haveCondition = (bool)UICommand.GetDataByKeys(target.GetData(), ParamaterKey.Split('.'));
				if (ReverseParamaterValue)
				{
					haveCondition = !haveCondition;
				}
				target.GetComponent<Button>().interactable = haveCondition;
			}
		}
	}
}
