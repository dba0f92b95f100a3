using System.Collections.Generic;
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

			node.GetComponent<UIDataPrivate>().SetData(new Dictionary<string, object> { { "Hero", hero } });

			Assert.Equal("Aria Lv 3", node.GetComponent<Text>().text);
		}

		[Fact]
		public void ADataEventRefreshesItsReceivers()
		{
			Host.Reset();
			UINode node = MakeNode("HeroChanged2");
			Dictionary<string, object> hero = new Dictionary<string, object> { { "Name", "Aria" }, { "Level", 3 } };
			node.GetComponent<UIDataPrivate>().SetData(new Dictionary<string, object> { { "Hero", hero } }, false);
			Assert.True(string.IsNullOrEmpty(node.GetComponent<Text>().text));

			hero["Level"] = 4;
			UIDataManager.instance.OnUpdateRequest("HeroChanged2", null);

			Assert.Equal("Aria Lv 4", node.GetComponent<Text>().text);
		}
	}
}
