/*
 * Plays the ParticleSystem on the target object itself, not one on its children.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandRunParticle : UICommand
	{
		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			target.GetComponent<ParticleSystem>().Play();
		}
	}
}
