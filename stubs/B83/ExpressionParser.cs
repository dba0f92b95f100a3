// Plain stand-in for the B83 expression parser (B83.ExpressionParserBigInteger), computing on the game's own
// RalraLia.BigInteger. It reads + - * / ^ (power, right to left), unary minus, parentheses, numbers and named
// constants; AddConst with a name already added replaces it. Compiled with the game (src/Game.csproj), as it
// needs RalraLia.BigInteger.
using System;
using System.Collections.Generic;
using System.Globalization;
using RalraLia;

namespace B83.ExpressionParserBigInteger
{
	public class Expression
	{
		readonly Func<BigInteger> mEvaluate;

		internal Expression(Func<BigInteger> evaluate)
		{
			mEvaluate = evaluate;
		}

		public BigInteger Value
		{
			get { return mEvaluate(); }
		}
	}

	public class ExpressionParser
	{
		readonly Dictionary<string, Func<BigInteger>> mConsts = new Dictionary<string, Func<BigInteger>>();
		string mText;
		int mPos;

		public void AddConst(string name, Func<BigInteger> value)
		{
			mConsts[name] = value;
		}

		public Expression EvaluateExpression(string expression)
		{
			mText = expression ?? "";
			mPos = 0;
			Func<BigInteger> e = ParseSum();
			SkipSpaces();
			if (mPos < mText.Length)
				throw new FormatException("Unexpected '" + mText[mPos] + "' in expression: " + mText);
			return new Expression(e);
		}

		void SkipSpaces()
		{
			while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos])) mPos++;
		}

		bool Take(char c)
		{
			SkipSpaces();
			if (mPos < mText.Length && mText[mPos] == c)
			{
				mPos++;
				return true;
			}
			return false;
		}

		Func<BigInteger> ParseSum()
		{
			Func<BigInteger> left = ParseProduct();
			while (true)
			{
				Func<BigInteger> a = left;
				if (Take('+'))
				{
					Func<BigInteger> b = ParseProduct();
					left = () => a() + b();
				}
				else if (Take('-'))
				{
					Func<BigInteger> b = ParseProduct();
					left = () => a() - b();
				}
				else
				{
					return left;
				}
			}
		}

		Func<BigInteger> ParseProduct()
		{
			Func<BigInteger> left = ParseUnary();
			while (true)
			{
				Func<BigInteger> a = left;
				if (Take('*'))
				{
					Func<BigInteger> b = ParseUnary();
					left = () => a() * b();
				}
				else if (Take('/'))
				{
					Func<BigInteger> b = ParseUnary();
					left = () => a() / b();
				}
				else
				{
					return left;
				}
			}
		}

		Func<BigInteger> ParseUnary()
		{
			if (Take('-'))
			{
				Func<BigInteger> a = ParseUnary();
				return () => -a();
			}
			if (Take('+')) return ParseUnary();
			return ParsePower();
		}

		Func<BigInteger> ParsePower()
		{
			Func<BigInteger> a = ParseAtom();
			if (Take('^'))
			{
				Func<BigInteger> b = ParseUnary();
				return () => Pow(a(), b());
			}
			return a;
		}

		Func<BigInteger> ParseAtom()
		{
			SkipSpaces();
			if (Take('('))
			{
				Func<BigInteger> inner = ParseSum();
				if (!Take(')')) throw new FormatException("Missing ')' in expression: " + mText);
				return inner;
			}
			int start = mPos;
			if (mPos < mText.Length && (char.IsDigit(mText[mPos]) || mText[mPos] == '.'))
			{
				while (mPos < mText.Length && (char.IsDigit(mText[mPos]) || mText[mPos] == '.')) mPos++;
				if (mPos < mText.Length && (mText[mPos] == 'e' || mText[mPos] == 'E'))
				{
					int save = mPos++;
					if (mPos < mText.Length && (mText[mPos] == '+' || mText[mPos] == '-')) mPos++;
					if (mPos < mText.Length && char.IsDigit(mText[mPos]))
						while (mPos < mText.Length && char.IsDigit(mText[mPos])) mPos++;
					else
						mPos = save;
				}
				BigInteger number = BigInteger.Parse(mText.Substring(start, mPos - start));
				return () => number;
			}
			if (mPos < mText.Length && (char.IsLetter(mText[mPos]) || mText[mPos] == '_'))
			{
				while (mPos < mText.Length && (char.IsLetterOrDigit(mText[mPos]) || mText[mPos] == '_')) mPos++;
				string name = mText.Substring(start, mPos - start);
				Func<BigInteger> value;
				if (!mConsts.TryGetValue(name, out value))
					throw new FormatException("Unknown name '" + name + "' in expression: " + mText);
				return value;
			}
			throw new FormatException("Unexpected end or character at " + mPos + " in expression: " + mText);
		}

		// a whole exponent is done by repeated squaring on BigInteger (any size); another goes through double
		static BigInteger Pow(BigInteger a, BigInteger b)
		{
			string text = b.ToString();
			long whole;
			if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
			{
				bool negative = whole < 0;
				BigInteger result = 1;
				BigInteger factor = a;
				for (long n = Math.Abs(whole); n > 0; n >>= 1)
				{
					if ((n & 1) != 0) result = result * factor;
					if (n > 1) factor = factor * factor;
				}
				return negative ? (BigInteger)1 / result : result;
			}
			double x = double.Parse(a.ToString(), CultureInfo.InvariantCulture);
			double y = double.Parse(text, CultureInfo.InvariantCulture);
			return (BigInteger)Math.Pow(x, y);
		}
	}
}
