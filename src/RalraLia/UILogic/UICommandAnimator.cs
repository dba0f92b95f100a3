/*
 * Fires the named Animator trigger on the target; an empty TriggerName does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandAnimator : UICommand
	{
		public string TriggerName;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			if (TriggerName.Length > 0)
			{
				target.GetComponent<Animator>().SetTrigger(TriggerName);
			}
		}
	}
}
