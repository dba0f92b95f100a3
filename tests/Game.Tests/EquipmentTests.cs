using System.Collections.Generic;
using System.Reflection;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.Manager;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Equipment through the hero info popup: an item opens PopupEquipItem, where it is equipped,
	/// taken off or sold.
	/// </summary>
	public class EquipmentTests
	{
		static HeroLogic Boot()
		{
			TestGame.Boot(3f);
			return HeroesManager.instance.GetHero(0);
		}

		/// <summary>A damage item for hero 0, added to the inventory as a drop is.</summary>
		static int AddDamageItem(int percent)
		{
			EquipmentData item = new EquipmentData();
			item.TemplateId = 1;
			item.CharacterRequirement = new int[] { 0 };
			item.Effects = new List<ItemEffectData> { new ItemEffectData { Name = "DamageBuff", Percentage = percent } };
			InventoryManager.instance.AddEquipment(item);
			foreach (var pair in InventoryManager.instance.GetHeroEquipments(0))
			{
				if (pair.Value == item)
					return pair.Key;
			}
			return 0;
		}

		/// <summary>Opens the item from the equipment tab, as a press on its cell does.</summary>
		static TormeRix.UI.PopupEquipItem Open(int key)
		{
			return (TormeRix.UI.PopupEquipItem)SingletonMono<PopUpManager>.instance.PushPopup("PopupEquipItem", key, InventoryManager.instance.GetHeroEquipments(0)[key]);
		}

		[Fact]
		public void EquippingFillsTheSlotsAndAddsTheItemEffects()
		{
			HeroLogic hero = Boot();
			BigInteger damage = hero.GetNormalDamage().GetValue();
			int[] keys = { AddDamageItem(10), AddDamageItem(10), AddDamageItem(10), AddDamageItem(10) };

			for (int i = 0; i < 3; i++)
			{
				Open(keys[i]);
				Assert.True(Play.Program.Click("EquipButton"));
			}

			Assert.Equal(3, hero.CharacterStat.EquipedItems.Count);
			// Buff percentages add up: three times +10% of the hero's damage.
			Assert.Equal(damage.ToFloat() + hero.CurrentDamage.ToFloat() * 0.3f, hero.GetNormalDamage().GetValue().ToFloat(), 3);
			// Three slots at evolution 0: the fourth item cannot go on.
			TormeRix.UI.PopupEquipItem popup = Open(keys[3]);
			Assert.Equal("NO SLOT", popup.EquipButtonText.text);
			Assert.False(popup.EquipButton.interactable);
		}

		[Fact]
		public void UnequippingTakesTheEffectOff()
		{
			HeroLogic hero = Boot();
			BigInteger damage = hero.GetNormalDamage().GetValue();
			int key = AddDamageItem(50);
			Open(key);
			Play.Program.Click("EquipButton");

			TormeRix.UI.PopupEquipItem popup = Open(key);
			Assert.Equal("UNEQUIP", popup.EquipButtonText.text);
			Assert.True(Play.Program.Click("EquipButton"));

			Assert.Empty(hero.CharacterStat.EquipedItems);
			Assert.Equal(damage.ToFloat(), hero.GetNormalDamage().GetValue().ToFloat(), 3);
		}

		[Fact]
		public void TheInventoryAndWhatIsEquippedComeBackAfterARestart()
		{
			Boot();
			int key = AddDamageItem(50);
			Open(key);
			Play.Program.Click("EquipButton");
			string save = Host.PersistentDataPath;
			Host.Quit();

			TestGame.Boot(3f, save);

			HeroLogic hero = HeroesManager.instance.GetHero(0);
			Assert.Equal(50, InventoryManager.instance.GetEquipmentList()[key].Effects[0].Percentage);
			Assert.Equal(new List<int> { key }, hero.CharacterStat.EquipedItems);
			// The +50% is on again, beside the +20% leader skill.
			Assert.Equal(1.7f, hero.GetNormalDamage().GetValue().ToFloat() / hero.CurrentDamage.ToFloat(), 3);
		}

		[Fact]
		public void SellingAsksThenAddsGoldAndRemovesTheItem()
		{
			HeroLogic hero = Boot();
			int key = AddDamageItem(50);
			Open(key);
			Play.Program.Click("EquipButton");
			BigInteger gold = GameDataManager.instance.GetCurrentGold();

			Open(key);
			Assert.True(Play.Program.Click("DiscardButton"));
			Assert.Equal(gold, GameDataManager.instance.GetCurrentGold());
			Assert.True(Play.Program.Click("mYesButton"));

			// One effect sells for three times the enemy gold.
			Assert.Equal((gold + StagesManager.instance.EnemyGold * 3).ToFloat(), GameDataManager.instance.GetCurrentGold().ToFloat(), 3);
			Assert.False(InventoryManager.instance.GetEquipmentList().ContainsKey(key));
			Assert.Empty(hero.CharacterStat.EquipedItems);
		}

		[Fact]
		public void AnItemWithoutAGivenRarityCanComeRare()
		{
			Boot();
			HashSet<int> rarities = new HashSet<int>();
			for (int i = 0; i < 1000; i++)
			{
				EquipmentData item = InventoryManager.instance.GenerateEquipment();
				rarities.Add(TormeRix.Config.ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(item.TemplateId).Type);
			}

			// Rarity 2 comes one time in ten.
			Assert.Contains(2, rarities);
		}
	}
}
