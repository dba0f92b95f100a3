/*
 * Each test starts a fresh save with the tutorials done, presses HUD and shop buttons by name,
 * then checks GameDataManager's gems, gold, free chests and timers. Billing does not pay on its
 * own: only OpenIAB.TestCompletePurchase grants a pack, so the tests can check both the unpaid and
 * the paid state. Most presses go through Click, which waits a short time after each press so
 * handlers and UI updates run before the asserts.
 */
using System;
using System.Linq;
using OnePF;
using RalraLia;
using TormeRix.Manager;
using TormeRix.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shop through the HUD's buttons: chests, the daily items, billing (unpaid unless the test
	/// completes the purchase), the diamond skills and the buffs.
	/// </summary>
	public class ShopTests
	{
		/// <summary>Starts the game on a fresh save with the tutorials done.</summary>
		static void StartGame()
		{
			// The reward cards of an earlier game are kept in the popup's static list.
			PopupOpenChest.rewardItemList.Clear();
			TestGame.StartPastTutorials();
		}

		/// <summary>Presses the active button whose name or path end is given, as play's click does.</summary>
		static void Click(string name)
		{
			// A press that matches no active button fails the test here instead of at a later
			// assert.
			Assert.True(Play.Program.Click(name));
			// One tenth of a second of play lets the press's handlers and the following UI refresh
			// run.
			Host.Run(0.1f);
		}

		static Button Find(string name)
		{
			// When several buttons share the name, the last one returned is used.
			return UnityEngine.Object.FindObjectsOfType<Button>().Last(b => b.name == name);
		}

		static GameDataManager Data { get { return GameDataManager.instance; } }

		[Fact]
		public void AChestBoughtWithGemsGrantsWhatItShows()
		{
			StartGame();
			// 300 gems in and 0 left at the end means the first chest costs exactly 300.
			Data.AddGem(300);
			int equipments = InventoryManager.instance.GetEquipmentList().Count;
			int instantKills = Data.GetDiamondSkill_InstantKillFreeTime();
			BigInteger gold = Data.GetCurrentGold();

			Click("GachaBtn");
			Click("BuyChest1");
			Host.Run(0.5f);

			Assert.Equal(0, Data.GetCurrentGem().ToFloat());
			Assert.True(PopUpManager.instance.GetCurrentPopup() is PopupOpenChest);
			var cards = PopupOpenChest.rewardItemList;
			Assert.NotEmpty(cards);
			// Each equipment card adds one inventory entry and each instant-kill card adds one
			// free charge.
			Assert.Equal(equipments + cards.Count(c => c.Type == PopupAllShop_GachaTab.GachaType.Equipment), InventoryManager.instance.GetEquipmentList().Count);
			Assert.Equal(instantKills + cards.Count(c => c.Type == PopupAllShop_GachaTab.GachaType.IntanstKill), Data.GetDiamondSkill_InstantKillFreeTime());
			// Gold must rise exactly when a gold card was drawn: two booleans are compared.
			Assert.Equal(cards.Any(c => c.Type == PopupAllShop_GachaTab.GachaType.Gold), Data.GetCurrentGold() > gold);
		}

		[Fact]
		public void GemChargesRefuseWhenGemsAreShort()
		{
			StartGame();
			// The first gold rain shows its help, and confirming it uses the free charge.
			Click("Skill0/SkillButton");
			Click("mYesButton");
			Assert.Equal(0, Data.GetDiamondSkill_GoldRainFreeTime());
			// 19 gems are one short of the 20 the gold rain costs, now that its free charge is
			// spent.
			Data.AddGem(19);

			// Gold rain costs 20: the shop opens at its diamond tab instead.
			Click("Skill0/SkillButton");
			Assert.Equal(19, Data.GetCurrentGem().ToFloat());
			PopupAllShop shop = (PopupAllShop)PopUpManager.instance.GetCurrentPopup();
			Assert.True(shop.TabObjectHolders[(int)PopupAllShop.eShopType.Diamond].gameObject.activeSelf);
			Click("GachaTab");
			Assert.False(Find("BuyChest1").interactable);
			Click("PopupAllShop(Clone)/CloseButton");

			// The double gold buff costs 50: its buy button is off, and the buff itself refuses.
			Click("Buff0/BuffButton");
			Assert.False(Find("BuyButton").interactable);
			// Called directly, the buff still refuses: no remaining time, and all 19 gems are
			// kept.
			Data.DiamondBuff_DoubleGold(false);
			Assert.Equal(0f, Data.GetDiamondBuff_DoubleGoldRemainTime());
			Assert.Equal(19, Data.GetCurrentGem().ToFloat());
		}

		[Fact]
		public void TheFreeChestComesBackWhenItsTimerRunsOut()
		{
			StartGame();
			Assert.Equal(1, Data.GetFreeChest(0));

			Click("GachaBtn");
			Button free = Find("FreeChest0");
			Click("FreeChest0");
			Assert.Equal(0, Data.GetFreeChest(0));
			// The next free chest is set four hours ahead; the lower bound of 239 allows for the
			// play time since the press.
			Assert.InRange((DateTime.Parse(Data.NextFreeGacha) - TimeServer.instance.CurrentDateTime).TotalMinutes, 239, 240);
			Assert.False(free.gameObject.activeSelf);

			// Moving the time a second into the past lets the next update give the chest back and
			// show its button again.
			Data.NextFreeGacha = TimeServer.instance.CurrentDateTime.AddSeconds(-1).ToString();
			Host.Run(0.1f);
			Assert.Equal(1, Data.GetFreeChest(0));
			Assert.True(free.gameObject.activeSelf);
		}

		[Fact]
		public void ADailyItemIsBoughtWithGold()
		{
			StartGame();
			PopupAllShop_DailyItemTab.DailyItem item = Data.GetDailyItems()[0];
			// The listed gold price is scaled by the stage's enemy gold; adding exactly that much
			// leaves 0 gold after the purchase.
			BigInteger price = item.GoldPrice * StagesManager.instance.EnemyGold;
			Data.AddGold(price);
			int equipments = InventoryManager.instance.GetEquipmentList().Count;

			Click("ShopBtn");
			Click("DailyTab");
			Click("Item0/BuyObject/BuyButton");

			Assert.Equal(0, Data.GetCurrentGold().ToFloat());
			// After one purchase the item's MaxBuy is 0 and its buy object is hidden.
			Assert.Equal(0, item.MaxBuy);
			Assert.Equal(equipments + (item.Type == PopupAllShop_DailyItemTab.eDailyType.Equipment ? 1 : 0), InventoryManager.instance.GetEquipmentList().Count);
			Assert.False(UnityEngine.Object.FindObjectOfType<PopupAllShop_DailyItemTab>().ItemList[0].BuyObject.activeSelf);

			// The reroll costs 20 gems and puts five new items up.
			Data.AddGem(20);
			Host.Run(0.1f);
			Click("ResetButton");
			Assert.Equal(0, Data.GetCurrentGem().ToFloat());
			Assert.NotSame(item, Data.GetDailyItems()[0]);
			// Every rerolled item can be bought once.
			Assert.All(Data.GetDailyItems(), i => Assert.Equal(1, i.MaxBuy));
		}

		[Fact]
		public void ABundleIsGrantedOnlyOnceTheTestPaysForIt()
		{
			StartGame();
			Click("BundlePacksBtn");
			BundleItemTemplate tile = UnityEngine.Object.FindObjectsOfType<BundleItemTemplate>().First(t => t.gameObject.activeInHierarchy);
			string pack = tile.BundleName;
			// The expected gems are the sum of the pack's diamond entries.
			int diamonds = PopupAllShop_PackageTab.GetBundlePack(pack).Data.Where(d => d.eType == PopupBundleInfo.eItemType.Diamond).Sum(d => d.iValue);
			// The tile's button is invoked directly, since several tiles may share its name.
			tile.BuyButton.onClick.Invoke();
			Host.Run(0.1f);
			Click("PopupBundleInfo(Clone)/BuyButton");
			Host.Run(0.5f);

			// Billing answers unpaid: nothing is granted and the offer stays.
			Assert.Equal(0, Data.GetCurrentGem().ToFloat());
			Assert.Equal(BundleItemData.eBundleState.ACTIVATED, Data.BundleGetData(pack).State);
			Assert.True(PopUpManager.instance.GetCurrentPopup() is PopupBundleInfo);

			// Completing the purchase by its product id grants the diamonds and marks the bundle
			// BOUGHT.
			OpenIAB.TestCompletePurchase(pack);
			Host.Run(0.5f);
			Assert.Equal(diamonds, Data.GetCurrentGem().ToFloat());
			Assert.Equal(BundleItemData.eBundleState.BOUGHT, Data.BundleGetData(pack).State);
		}

		[Fact]
		public void AGemPackIsUnpaidUntilTheTestPaysAndTheFirstOneGivesHalfMore()
		{
			StartGame();
			Click("ShopBtn");
			Click("DiamondPack0");
			Host.Run(0.5f);
			Assert.Equal(0, Data.GetCurrentGem().ToFloat());

			OpenIAB.TestCompletePurchase("legacygrimm.grimm.diamonds_1");
			// The first pack gives 150 and the second 100 (250 − 150), so the first one gives half
			// more.
			Assert.Equal(150, Data.GetCurrentGem().ToFloat());
			OpenIAB.TestCompletePurchase("legacygrimm.grimm.diamonds_1");
			Assert.Equal(250, Data.GetCurrentGem().ToFloat());
		}

		[Fact]
		public void ADiamondSkillShowsItsHelpThenUsesTheFreeChargeThenGems()
		{
			StartGame();
			Data.AddGem(20);

			Click("Skill0/SkillButton");
			Assert.True(PopUpManager.instance.GetCurrentPopup() is PopupDiamondSkill);
			// Only the help popup is up here; the free charge is still 1 until Yes is pressed.
			Assert.Equal(1, Data.GetDiamondSkill_GoldRainFreeTime());

			Click("mYesButton");
			Assert.Equal(0, Data.GetDiamondSkill_GoldRainFreeTime());
			Assert.Equal(20, Data.GetCurrentGem().ToFloat());

			BigInteger gold = Data.GetCurrentGold();
			// With no free charge left, the press takes all 20 gems; the 3 s of play let the
			// rained coins turn into gold.
			Click("Skill0/SkillButton");
			Assert.Equal(0, Data.GetCurrentGem().ToFloat());
			Host.Run(3f);
			Assert.True(Data.GetCurrentGold() > gold);
		}

		[Fact]
		public void ABuffIsGrantedByAVideoWithoutGems()
		{
			StartGame();
			Click("Buff0/BuffButton");
			Assert.True(PopUpManager.instance.GetCurrentPopup() is PopupTriggerBuff);

			// The video grants the buff, spends no gems and closes the popup.
			Click("AdsButton");
			Host.Run(0.2f);
			Assert.True(Data.GetDiamondBuff_DoubleGoldRemainTime() > 0);
			Assert.True(Data.IsDoubleGoldBuff());
			Assert.Equal(0, Data.GetCurrentGem().ToFloat());
			Assert.Null(PopUpManager.instance.GetCurrentPopup());
		}

		[Fact]
		public void AFreeGoldenChestLeavesTheWoodenChestCountdownAlone()
		{
			StartGame();
			Click("GachaBtn");
			Click("FreeChest0");
			// Ten minutes are left of the wooden chest's countdown.
			Data.NextFreeGacha = TimeServer.instance.CurrentDateTime.AddMinutes(10).ToString();
			string next = Data.NextFreeGacha;

			// One golden chest (index 1) is added, so its free press can be checked against the
			// wooden chest's timer.
			Data.AddFreeChest(1, 1);
			Click("FreeChest1");
			Assert.Equal(0, Data.GetFreeChest(1));
			Assert.Equal(0, Data.GetFreeChest(0));
			// The golden chest press leaves the wooden chest's next time as it was.
			Assert.Equal(next, Data.NextFreeGacha);
		}

		[Fact]
		public void TheFreeChestCountdownGoesOnAfterTheLanguageChanges()
		{
			TestGame.PlayThenRestartInAnotherLanguage(() =>
			{
				// The reward cards of an earlier game are kept in the popup's static list.
				PopupOpenChest.rewardItemList.Clear();
				Click("GachaBtn");
				Click("FreeChest0");
			}, () =>
			{
				Assert.Equal(0, Data.GetFreeChest(0));
				// The window is wider here because the restart in another language takes play time
				// of its own.
				Assert.InRange((DateTime.Parse(Data.NextFreeGacha) - TimeServer.instance.CurrentDateTime).TotalMinutes, 238, 240);
			});
		}
	}
}
