/*
 * Does no refresh work; Execute only logs an error naming the target.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandRefreshNode : UICommand
    {
		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			Debug.LogError("UICommandRefreshNode should be delete for " + target.name);
		}
	}
}
