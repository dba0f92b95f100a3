using System;
using UnityEngine;
using Number = System.Numerics.BigInteger;

namespace RalraLia
{
	/// <summary>
	/// A big number for gold, gems, damage and HP. It keeps six decimal places, so ratios such as
	/// current HP over max HP, float multipliers such as 0.75 and divisions by intervals under one
	/// second keep their fraction; a cast from float rounds to the sixth decimal place.
	/// Its JSON form is { "value": "1500" } (decimal text; scientific text such as "2.5e30" reads too).
	/// </summary>
	[Serializable]
	public class BigInteger : ISerializationCallbackReceiver
	{
		private const int DECIMALS = 6;
		private static readonly Number SCALE = Number.Pow(10, DECIMALS);
		private static readonly string[] SUFFIXES = { "", "K", "M", "B", "T" };

		[SerializeField]
		private string value;

		// The number times 10^DECIMALS.
		private Number mValue;

		public BigInteger()
		{
			mValue = Number.Zero;
		}

		public BigInteger(int v)
		{
			mValue = v * SCALE;
		}

		public BigInteger(BigInteger other)
		{
			mValue = other.mValue;
		}

		private BigInteger(Number scaled, bool isScaled)
		{
			mValue = scaled;
		}

		public static implicit operator BigInteger(int v)
		{
			return new BigInteger(v);
		}

		public static implicit operator BigInteger(long v)
		{
			return new BigInteger(v * SCALE, true);
		}

		public static implicit operator BigInteger(string s)
		{
			return Parse(s);
		}

		public static implicit operator BigInteger(float v)
		{
			return FromDouble(v);
		}

		public static explicit operator BigInteger(double v)
		{
			return FromDouble(v);
		}

		private static BigInteger FromDouble(double v)
		{
			if (Math.Abs(v) < 1e15)
			{
				return new BigInteger(new Number(Math.Round(v * 1e6)), true);
			}
			return new BigInteger(new Number(v) * SCALE, true);
		}

		public static BigInteger Parse(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return new BigInteger();
			}
			s = s.Trim();
			int exponent = 0;
			int e = s.IndexOfAny(new char[] { 'e', 'E' });
			if (e >= 0)
			{
				exponent = int.Parse(s.Substring(e + 1));
				s = s.Substring(0, e);
			}
			bool negative = s.StartsWith("-");
			s = s.TrimStart('-', '+');
			int dot = s.IndexOf('.');
			if (dot >= 0)
			{
				exponent -= s.Length - dot - 1;
				s = s.Remove(dot, 1);
			}
			Number n = s.Length == 0 ? Number.Zero : Number.Parse(s);
			exponent += DECIMALS;
			if (exponent >= 0)
			{
				n *= Number.Pow(10, exponent);
			}
			else
			{
				n /= Number.Pow(10, -exponent);
			}
			return new BigInteger(negative ? -n : n, true);
		}

		public static BigInteger operator +(BigInteger a, BigInteger b)
		{
			return new BigInteger(a.mValue + b.mValue, true);
		}

		// Text joined with a number is text: without these, "text" + number would read the text as a
		// number through the conversion from string.
		public static string operator +(string a, BigInteger b)
		{
			return a + b.ToString();
		}

		public static string operator +(BigInteger a, string b)
		{
			return a.ToString() + b;
		}

		public static BigInteger operator -(BigInteger a, BigInteger b)
		{
			return new BigInteger(a.mValue - b.mValue, true);
		}

		public static BigInteger operator -(BigInteger a)
		{
			return new BigInteger(-a.mValue, true);
		}

		public static BigInteger operator *(BigInteger a, BigInteger b)
		{
			return new BigInteger(a.mValue * b.mValue / SCALE, true);
		}

		public static BigInteger operator /(BigInteger a, BigInteger b)
		{
			return new BigInteger(a.mValue * SCALE / b.mValue, true);
		}

		public static bool operator <(BigInteger a, BigInteger b)
		{
			return a.mValue < b.mValue;
		}

		public static bool operator >(BigInteger a, BigInteger b)
		{
			return a.mValue > b.mValue;
		}

		public static bool operator <=(BigInteger a, BigInteger b)
		{
			return a.mValue <= b.mValue;
		}

		public static bool operator >=(BigInteger a, BigInteger b)
		{
			return a.mValue >= b.mValue;
		}

		public static bool operator ==(BigInteger a, BigInteger b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			return a.mValue == b.mValue;
		}

		public static bool operator !=(BigInteger a, BigInteger b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			BigInteger other = obj as BigInteger;
			return !ReferenceEquals(other, null) && other.mValue == mValue;
		}

		public override int GetHashCode()
		{
			return mValue.GetHashCode();
		}

		public static BigInteger Abs(BigInteger v)
		{
			return new BigInteger(Number.Abs(v.mValue), true);
		}

		public float ToFloat()
		{
			return (float)((double)mValue / 1e6);
		}

		/// <summary>
		/// Decimal text with the fraction when there is one: "1500", "-2.5".
		/// </summary>
		public override string ToString()
		{
			Number whole = Number.DivRem(Number.Abs(mValue), SCALE, out Number fraction);
			string text = whole.ToString();
			if (!fraction.IsZero)
			{
				text += "." + fraction.ToString().PadLeft(DECIMALS, '0').TrimEnd('0');
			}
			return mValue.Sign < 0 ? "-" + text : text;
		}

		/// <summary>
		/// Short text of the whole part: 999, 1.5K, 2.3M, 4.1B, 7T, then aa, ab ... az, ba ... for each
		/// further thousand. One decimal, cut rather than rounded, and left out when it is 0.
		/// </summary>
		public string ToDisplayString()
		{
			string digits = Number.Abs(mValue / SCALE).ToString();
			string sign = mValue.Sign < 0 && digits != "0" ? "-" : "";
			if (digits.Length <= 3)
			{
				return sign + digits;
			}
			int group = (digits.Length - 1) / 3;
			int lead = digits.Length - group * 3;
			string text = digits.Substring(0, lead);
			if (digits[lead] != '0')
			{
				text += "." + digits[lead];
			}
			string suffix;
			if (group < SUFFIXES.Length)
			{
				suffix = SUFFIXES[group];
			}
			else
			{
				int index = group - SUFFIXES.Length;
				suffix = "" + (char)('a' + index / 26) + (char)('a' + index % 26);
			}
			return sign + text + suffix;
		}

		public void OnBeforeSerialize()
		{
			value = ToString();
		}

		public void OnAfterDeserialize()
		{
			mValue = Parse(value).mValue;
		}
	}
}
