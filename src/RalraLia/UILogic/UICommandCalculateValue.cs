/*
 * Execute has an empty body, so running this command changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    public class UICommandCalculateValue : UICommand
    {
		public override void Execute(UINode target, List<UICommand> debugStack = null)
        {
		}
	}
}
