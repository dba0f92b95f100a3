/*
 * Execute does no comparison; it only logs an error that names the target and points to
 * CommandCompare.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandIfElse : UICommand
    {
		public enum eCompareOperator
		{
			ECO_EQUAL,
			ECO_NOT_EQUAL,
			ECO_LESS,
			ECO_LESS_OR_EQUAL
		}

		public string CompareKey;

		public eCompareOperator CompareOperator = eCompareOperator.ECO_EQUAL;

		public string CompareValue;

		public string CompareValueKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			Debug.LogError("Use CommandCompare for " + target.name);
		}
	}
}
