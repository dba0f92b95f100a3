/*
 * Compares two BigInteger values read from the target's data and runs the UICommand on this
 * command's child named "True" or "False". A missing value counts as zero. CompareType is a set of
 * flags: greater or less is tested first, and the equal flag can then turn a failed ordering test
 * into a pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
	public class UICommandCompareBigInteger : UICommand
	{
		public enum eBigIntegerCompare
		{
			ECO_NONE = 0,
			ECO_EQUAL = 1,
			ECO_GREATER = 2,
			/// <summary>
			/// Has the value 3, so greater-or-equal sets both the greater bit and the equal bit.
			/// </summary>
			ECO_GREATER_OR_EQUAL = ECO_GREATER | ECO_EQUAL,
			ECO_LESS = 4,
			ECO_LESS_OR_EQUAL = ECO_LESS | ECO_EQUAL,
		}

		public eBigIntegerCompare CompareType = eBigIntegerCompare.ECO_NONE;

		public string Variable1Key;
		public string Variable2Key;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();

			object value = UICommand.GetDataByKeys(data, Variable1Key.Split('.'));
			// A non-null value must already be a BigInteger; a cast from object applies no
			// user-defined conversion.
			BigInteger var1 = value == null ? new BigInteger(0) : (BigInteger)value;

			value = UICommand.GetDataByKeys(data, Variable2Key.Split('.'));
			BigInteger var2 = value == null ? new BigInteger(0) : (BigInteger)value;

			// ECO_NONE leaves this true, so the True branch runs. With the equal flag it starts false,
			// so plain ECO_EQUAL is decided by the equality test below.
			bool bCorrect = (CompareType & eBigIntegerCompare.ECO_EQUAL) != eBigIntegerCompare.ECO_EQUAL;
			// Example with ECO_LESS_OR_EQUAL and 5 against 5: the less test gives false, then the
			// equality test below gives true.
			if ((CompareType & eBigIntegerCompare.ECO_GREATER) == eBigIntegerCompare.ECO_GREATER)
			{
				bCorrect = var1 > var2;
			}
			else if ((CompareType & eBigIntegerCompare.ECO_LESS) == eBigIntegerCompare.ECO_LESS)
			{
				bCorrect = var1 < var2;
			}

			if (!bCorrect && (CompareType & eBigIntegerCompare.ECO_EQUAL) == eBigIntegerCompare.ECO_EQUAL)
			{
				bCorrect = var1 == var2;
			}

			var optionTransform = transform.Find(bCorrect ? "True" : "False");
			if (optionTransform != null && optionTransform.GetComponent<UICommand>() != null)
			{
				optionTransform.GetComponent<UICommand>().Execute(target);
			}
		}
	}
}
