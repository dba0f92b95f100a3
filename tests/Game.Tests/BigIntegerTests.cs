/*
 * Drives the RalraLia BigInteger through its implicit conversions from int, long, float and
 * string, checking that division and float factors keep fractions, that comparison, subtraction
 * below zero and null checks behave as numbers do, that ToDisplayString shortens values with
 * suffixes, and that JsonUtility writes it as an object holding a string "value" and reads it
 * back.
 */
using System;
using RalraLia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's big number: fractions in arithmetic, the short display text, and its JSON form.</summary>
	public class BigIntegerTests
	{
		/// <summary>
		/// Each field serializes as a nested {"value": "..."} object, which is the shape the
		/// scientific-form JSON further down feeds in.
		/// </summary>
		[Serializable]
		public class Wallet
		{
			public BigInteger Gold;
			public BigInteger Gem;
		}

		[Fact]
		public void ArithmeticKeepsFractions()
		{
			BigInteger maxHp = 1000;
			BigInteger currentHp = 250;
			// 250 / 1000 gives 0.25 here, where whole-number division would give 0.
			Assert.Equal(0.25f, (currentHp / maxHp).ToFloat());

			// A weak element scales damage by 0.75; an attack every 0.4 s gives 2.5 hits a second.
			Assert.True((BigInteger)100 * (BigInteger)0.75f == 75);
			// The cast keeps 0.4 as a fraction, so 100 / 0.4 is 250 and not a division by zero.
			Assert.True((BigInteger)100 / (BigInteger)0.4f == 250);
			Assert.Equal("12.5", ((BigInteger)5 * 2.5f).ToString());
			// A repeating quotient prints with six decimals.
			Assert.Equal("3.333333", ((BigInteger)10 / 3).ToString());

			BigInteger gold = "2.5e30";
			// Large results print every digit, not scientific form.
			Assert.Equal("5000000000000000000000000000000", (gold * 2).ToString());
			Assert.True(gold > 1000000L && gold - gold == 0 && 1 < gold);
			BigInteger damage = (BigInteger)40 - 100;
			Assert.True(damage < 0);
			Assert.Equal("60", BigInteger.Abs(damage).ToString());

			// BigInteger is a reference type, so it can be null and == must handle a null side.
			BigInteger none = null;
			Assert.True(none == null);
			Assert.False(gold == null);
			Assert.Equal("Gold: 1500", "Gold: " + (BigInteger)1500);
		}

		[Theory]
		[InlineData("0", "0")]
		[InlineData("999", "999")]
		[InlineData("12.9", "12")]
		[InlineData("1000", "1K")]
		[InlineData("1500", "1.5K")]
		[InlineData("999999", "999.9K")]
		[InlineData("2300000", "2.3M")]
		[InlineData("4100000000", "4.1B")]
		[InlineData("7000000000000", "7T")]
		[InlineData("1e15", "1aa")]
		[InlineData("2.5e30", "2.5af")]
		[InlineData("-1500", "-1.5K")]
		public void DisplayTextIsShort(string value, string text)
		{
			// Below 1000 the fraction is cut (12.9 shows 12); above, one decimal is cut, not
			// rounded (999999 shows 999.9K); past T the suffixes go aa at 1e15 up to af at 1e30.
			Assert.Equal(text, ((BigInteger)value).ToDisplayString());
		}

		[Fact]
		public void JsonKeepsTheValue()
		{
			Assert.Equal("{\"value\":\"1500\"}", JsonUtility.ToJson((BigInteger)1500));

			Wallet wallet = new Wallet();
			// The added 0.5 checks that the fraction survives the JSON round trip.
			wallet.Gold = (BigInteger)"2.5e30" + (BigInteger)0.5f;
			wallet.Gem = 20;
			Wallet loaded = JsonUtility.FromJson<Wallet>(JsonUtility.ToJson(wallet));
			Assert.True(loaded.Gold == wallet.Gold);
			Assert.Equal("2500000000000000000000000000000.5", loaded.Gold.ToString());
			Assert.True(loaded.Gem == 20);

			// Config files may write the number in scientific form.
			loaded = JsonUtility.FromJson<Wallet>("{ \"Gold\": { \"value\": \"1.5e3\" }, \"Gem\": { \"value\": \"7\" } }");
			Assert.Equal("1.5K", loaded.Gold.ToDisplayString());
			Assert.True(loaded.Gem == 7);
		}
	}
}
