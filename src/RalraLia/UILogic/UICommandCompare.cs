/*
 * Compares a value from the target's data with a second data value or a literal, then runs the
 * UICommand on this command's child named "True" or "False". Both values are first parsed as
 * floats, scaled by RoundModifier and rounded to ints. If either parse fails, the object test
 * falls back to string equality and the value test fails. A missing value becomes the placeholder
 * string "Null null".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandCompare : UICommand
    {
		public enum eObjectCompare { ECO_NONE, ECO_EQUAL, ECO_NOT_EQUAL }
		public enum eValueCompare { ECO_NONE, ECO_LESS, ECO_GREATER }

		public eObjectCompare ObjectCompareType = eObjectCompare.ECO_NONE;
		public eValueCompare ValueCompareType = eValueCompare.ECO_NONE;
		public string Variable1Key;
		public string Variable2Value;
		public string Variable2Key;
		/// <summary>
		/// Sets the compare precision: with 1000, 1.2344 and 1.2341 both round to 1234 and compare
		/// equal.
		/// </summary>
		public float RoundModifier = 1000;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{	
			var data = target.GetData();

			var bCorrect = false;
			var bConvertToFloatSuccess = true;
			
			object var1 = null;
			if (Variable1Key.Length > 0)
			{
				var1 = UICommand.GetDataByKeys(data, Variable1Key.Split('.'));
				if (var1 == null)
				{
					var1 = "Null null";
				}
			}

			object var2 = null;
			// When both are set, Variable2Key takes precedence over Variable2Value.
			if (Variable2Key.Length > 0)
			{
				var2 = UICommand.GetDataByKeys(data, Variable2Key.Split('.'));
			}
			else if (Variable2Value.Length > 0)
			{
				var2 = Variable2Value;
			}

			if (var1 == null)
			{
				var1 = "Null null";
			}
			if (var2 == null)
			{
				var2 = "Null null";
			}

			int iVar1 = 0;
			int iVar2 = 0;

			try
			{
				iVar1 = Mathf.RoundToInt(float.Parse(var1.ToString()) * RoundModifier);
			}
			catch (Exception e)
			{
				bConvertToFloatSuccess = false;
			}

			try
			{
				iVar2 = Mathf.RoundToInt(float.Parse(var2.ToString()) * RoundModifier);
			}
			catch (Exception e)
			{
				bConvertToFloatSuccess = false;
			}

			//Object Compare
			if (ObjectCompareType != eObjectCompare.ECO_NONE)
			{
				// XOR with the equal flag: for ECO_EQUAL the result is the match itself, and for
				// ECO_NOT_EQUAL it is the negation.
				bCorrect = !((ObjectCompareType == eObjectCompare.ECO_EQUAL) ^ (bConvertToFloatSuccess ? iVar1 == iVar2 : var1.ToString() == var2.ToString()));
			}

			//Value Compare
			if (!bCorrect && ValueCompareType != eValueCompare.ECO_NONE)
			{
				// Runs only if the object test did not already pass, so with both compare types
				// set, passing either one selects True.
				bCorrect = bConvertToFloatSuccess && (((ValueCompareType == eValueCompare.ECO_GREATER) && (iVar1 > iVar2)) || ((ValueCompareType == eValueCompare.ECO_LESS) && (iVar1 < iVar2)));
			}

			// Looks under this command's own transform, not the target's.
			var optionTransform = transform.Find(bCorrect ? "True" : "False");
			if (optionTransform != null && optionTransform.GetComponent<UICommand>() != null)
			{
				optionTransform.GetComponent<UICommand>().Execute(target);
			}
		}
	}
}
