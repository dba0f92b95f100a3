/*
 * Builds small UILogic hierarchies from code on a reset Host and checks what their commands write
 * into a Text. A UINode carries a UIDataPrivate dictionary, and command components read values
 * from it by dotted keys such as "PrivateData.Hero.Name". Commands are picked by the name of the
 * child GameObject they sit on, such as OnUpdateData, True or False. A test triggers a command in
 * one of three ways: through SetData, through UIDataManager.OnUpdateRequest with an event name, or
 * by calling Execute with the node. Time-based commands are then advanced with Host.Run.
 */
using System;
using System.Collections.Generic;
using RalraLia;
using RalraLia.UILogic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>One UILogic chain: a UINode whose OnUpdateData command writes its data into its Text.</summary>
	public class UILogicTests
	{
		/// <summary>
		/// Returns a node that listens for eventName; the tests pass a different name to each call.
		/// </summary>
		static UINode MakeNode(string eventName)
		{
			// Built inactive so every component is in place before the Awakes run.
			GameObject go = new GameObject("HeroName");
			go.SetActive(false);
			go.AddComponent<Text>();
			go.AddComponent<UIDataPrivate>();
			GameObject onUpdate = new GameObject("OnUpdateData");
			onUpdate.transform.SetParent(go.transform, false);
			UICommandSetTextContent command = onUpdate.AddComponent<UICommandSetTextContent>();
			// The keys fill {0} and {1} in order, so Name "Aria" and Level 3 give "Aria Lv 3".
			command.ListDataKey = new List<string> { "PrivateData.Hero.Name", "PrivateData.Hero.Level" };
			command.FormatString = "{0} Lv {1}";
			UINode node = go.AddComponent<UINode>();
			node.UIDataEventNames = new[] { eventName };
			go.SetActive(true);
			return node;
		}

		[Fact]
		public void SettingTheDataRefreshesTheText()
		{
			Host.Reset();
			UINode node = MakeNode("HeroChanged1");
			Dictionary<string, object> hero = new Dictionary<string, object> { { "Name", "Aria" }, { "Level", 3 } };

			// SetData without the false flag refreshes the node at once.
			node.GetComponent<UIDataPrivate>().SetData(new Dictionary<string, object> { { "Hero", hero } });

			Assert.Equal("Aria Lv 3", node.GetComponent<Text>().text);
		}

		[Fact]
		public void ADataEventRefreshesItsReceivers()
		{
			Host.Reset();
			UINode node = MakeNode("HeroChanged2");
			Dictionary<string, object> hero = new Dictionary<string, object> { { "Name", "Aria" }, { "Level", 3 } };
			// The false flag stores the data without a refresh, so the text is still empty.
			node.GetComponent<UIDataPrivate>().SetData(new Dictionary<string, object> { { "Hero", hero } }, false);
			Assert.True(string.IsNullOrEmpty(node.GetComponent<Text>().text));

			// This changes the same dictionary the node holds, so the event refresh reads Level 4.
			hero["Level"] = 4;
			UIDataManager.instance.OnUpdateRequest("HeroChanged2", null);

			Assert.Equal("Aria Lv 4", node.GetComponent<Text>().text);
		}

		/// <summary>A node whose private data is the given dictionary, with a Text for commands to write.</summary>
		static UINode MakeDataNode(string name, Dictionary<string, object> data)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<Text>();
			// The data is stored with the refresh off before the UINode is added.
			go.AddComponent<UIDataPrivate>().SetData(data, false);
			UINode node = go.AddComponent<UINode>();
			go.SetActive(true);
			return node;
		}

		static void AddTextCommand(Transform parent, string name, string text)
		{
			// The child's name is what the parent command selects by, for example "True" or
			// "False".
			GameObject option = new GameObject(name);
			option.transform.SetParent(parent, false);
			UICommandSetTextContent command = option.AddComponent<UICommandSetTextContent>();
			command.FormatString = text;
		}

		[Fact]
		public void APlainEqualityCompareTakesTheFalseBranchForDifferentValues()
		{
			Host.Reset();
			UINode node = MakeDataNode("Compare", new Dictionary<string, object> { { "A", new BigInteger(5) }, { "B", new BigInteger(6) } });
			UICommandCompareBigInteger compare = new GameObject("Compare").AddComponent<UICommandCompareBigInteger>();
			// Comparing 5 with 6 runs the "False" child and writes "different". Once B is set to
			// 5, the "True" child runs and writes "same". The commands sit under a separate
			// GameObject but write to the Text of the node passed to Execute.
			compare.CompareType = UICommandCompareBigInteger.eBigIntegerCompare.ECO_EQUAL;
			compare.Variable1Key = "PrivateData.A";
			compare.Variable2Key = "PrivateData.B";
			AddTextCommand(compare.transform, "True", "same");
			AddTextCommand(compare.transform, "False", "different");

			compare.Execute(node);
			Assert.Equal("different", node.GetComponent<Text>().text);

			node.GetComponent<UIDataPrivate>().SetData("B", new BigInteger(5), false);
			compare.Execute(node);
			Assert.Equal("same", node.GetComponent<Text>().text);
		}

		[Fact]
		public void TheRotateTweenSnapsToTheStartAngleThenTurnsToTheTarget()
		{
			Host.Reset();
			UINode node = MakeDataNode("Wheel", new Dictionary<string, object> { { "From", 30f }, { "To", 90f }, { "Time", 1f } });
			UICommandTweenRotateZ tween = new GameObject("Tween").AddComponent<UICommandTweenRotateZ>();
			tween.LastAngleKey = "PrivateData.From";
			tween.ToAngleKey = "PrivateData.To";
			tween.TimeKey = "PrivateData.Time";
			tween.CallbackKey = "PrivateData.Done";

			// Execute snaps z to From = 30 at once; 1.2 s of frames is past Time = 1 s, so z ends
			// at To = 90, compared to one decimal place.
			tween.Execute(node);
			Assert.Equal(30f, node.transform.eulerAngles.z, 1);

			Host.Run(1.2f);
			Assert.Equal(90f, node.transform.eulerAngles.z, 1);
		}

		[Fact]
		public void AFullPageIsTheLastPageAndShowsEachOfItsItems()
		{
			Host.Reset();
			GameObject item = new GameObject("ItemPrefab");
			item.SetActive(false);
			item.AddComponent<Text>();
			item.AddComponent<UINode>().FilterDataFormula = string.Empty;
			GameObject go = new GameObject("Page");
			go.SetActive(false);
			go.AddComponent<Text>();
			go.AddComponent<UIDataPrivate>();
			UINodeItemPage page = go.AddComponent<UINodeItemPage>();
			page.ItemPrefab = item;
			// 3 × 2 = 6 items per page, so six entries fill exactly one page: the max page is 1,
			// and the last item is Item5 with the filter name FilterData.PageItem5.
			page.ItemXNum = 3;
			page.ItemYNum = 2;
			page.FilterDataFormula = "PrivateData.List";
			go.SetActive(true);
			Dictionary<string, object> list = new Dictionary<string, object>();
			for (int i = 0; i < 6; i++)
				list[i.ToString()] = "entry " + i;

			go.GetComponent<UIDataPrivate>().SetData("List", list);

			Assert.Equal(1, UICommand.GetDataByKeys(go.GetComponent<UIDataPrivate>().GetData(), new[] { "Page", UINodeItemPage.UINODE_ITEMPAGE_MAXPAGE_KEY }));
			Assert.Equal("FilterData.PageItem5", go.transform.Find("Item5").GetComponent<UINode>().FilterDataName);
		}

		[Fact]
		public void ARemainingTimeJustUnderAMinuteShowsItsSecondsRoundedDown()
		{
			Host.Reset();
			// The end time is 59.9 s ahead; after 0.05 s of frames about 59.85 s remain, and
			// rounding down gives "00:00:59".
			UINode node = MakeDataNode("Countdown", new Dictionary<string, object> { { "End", DateTime.Now.AddSeconds(59.9) } });
			UICommandSetTextRemainTime countdown = new GameObject("Countdown").AddComponent<UICommandSetTextRemainTime>();
			countdown.RemainTimeKey = "PrivateData.End";
			countdown.CallbackKey = "PrivateData.Done";
			countdown.FormatString = "{0}";

			countdown.Execute(node);
			Host.Run(0.05f);

			Assert.Equal("00:00:59", node.GetComponent<Text>().text);
		}
	}
}
