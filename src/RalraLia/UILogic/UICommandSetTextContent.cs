/*
 * Fills the target Text from data values through FormatString, or with FormatString alone when no
 * keys are set. A node with no data is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSetTextContent : UICommand
    {
        public List<string> ListDataKey;
        public string FormatString;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();

            if (data == null)
            {
                return;
            }

			if (ListDataKey != null && ListDataKey.Count > 0)
            {
				string[] dataString = new string[ListDataKey.Count];
				for (int i = 0; i < ListDataKey.Count; ++i)
				{	
					var value = UICommand.GetDataByKeys(data, ListDataKey[i].Split('.'));
					// Missing values become empty strings, so the format "{0}/{1}" with the values
					// 3 and null shows "3/".
					dataString[i] = value == null ? string.Empty : value.ToString();
				}
				target.GetComponent<Text>().text = string.Format(FormatString, dataString);
			}
            else if (FormatString.Length > 0)
            {
				// Shown as literal text: braces in FormatString appear exactly as typed.
				target.GetComponent<Text>().text = FormatString;
			}
			else
            {
				Debug.LogError("[ERROR] UICommandSetTextContent does not have data: " + gameObject.name);
            }
		}		
	}
}
