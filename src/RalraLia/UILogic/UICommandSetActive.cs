/*
 * Shows or hides the target's GameObject according to Active, which defaults to true.
 */
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSetActive : UICommand
    {
        public bool Active = true;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
        {
            target.gameObject.SetActive(Active);
        }
	}
}
