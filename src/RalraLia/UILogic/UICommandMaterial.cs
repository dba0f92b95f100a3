/*
 * Optionally replaces the target Image's material. It then sets one float property on whatever
 * material the Image now has, taken from data when PropertyValueKey is set or from PropertyValue
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandMaterial : UICommand
    {		
		public Material ForceMaterial = null;

		public string PropertyName = null;

		public string PropertyValueKey = string.Empty;

		public float PropertyValue;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();
			if (ForceMaterial != null)
			{
				target.GetComponent<Image>().material = ForceMaterial;
			}

			// The data value goes through ToString and float.Parse, so a string such as "0.5"
			// works as well as a float.
			var value = PropertyValueKey != string.Empty ?
				float.Parse(UICommand.GetDataByKeys(data, PropertyValueKey.Split('.')).ToString()) : PropertyValue;
			
			target.GetComponent<Image>().material.SetFloat(PropertyName, value);
		}
	}
}
