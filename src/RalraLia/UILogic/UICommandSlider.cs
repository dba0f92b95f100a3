/*
 * Sets the first Slider found on the target or its parents to SliderTargetValue, and logs an error
 * when none exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSlider : UICommand
    {
        public float SliderTargetValue = 0;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var slider = target.GetComponent<Slider>();
			if(slider == null)
            {
				slider = target.GetComponentInParent<Slider>();
			}

			if(slider != null)
            {
				slider.value = SliderTargetValue;
			}
			else
            {
				Debug.LogError("[ERROR]UICommandSlider could not find slider component");
			}
		}
	}
}
