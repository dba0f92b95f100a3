/*
 * Reads a cooldown length and a remaining time from the target's data by dotted key paths, then
 * starts the cooldown on the target, which must be a UINodeCooldownButton.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    public class UICommandActiveCooldownButton : UICommand
	{
		public string CooldownTimeKey;
		public string RemainCooldownTimeKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var cooldownTime = UICommand.GetDataByKeys(target.GetData(), CooldownTimeKey.Split('.'));
			// If this key resolves to null, the full cooldown length is used as the remaining
			// time.
			var remainTime = UICommand.GetDataByKeys(target.GetData(), RemainCooldownTimeKey.Split('.'));

			(target as UINodeCooldownButton).OnActiveCooldown(float.Parse(cooldownTime.ToString()), float.Parse((remainTime == null ? cooldownTime : remainTime).ToString()));
		}
	}
}
