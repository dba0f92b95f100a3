/*
 * Follows each reward through the game's own code and compares gold, gems, hero pieces and timers
 * before and after. Tests open popups with Program.Click or fire a button's onClick with Press.
 * Press runs no frame after it, so rewards that come later (the video, the wheel, the fairy's
 * treasure) are reached with Host.Frame, Host.Run or TestGame.RunUntil. Private or static game
 * state (the chosen sector, the daily data, the static events) is read or reset through
 * reflection. BigInteger values are compared with == inside Assert.True.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Play;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rewards through the game's own code: daily reward, daily quests, achievements, casino,
	/// chapter rewards, the fairy and offline gold.
	/// </summary>
	public class RewardTests
	{
		/// <summary>Presses an active button as play's click does, without running a frame after it.</summary>
		static void Press(string name)
		{
			// Last takes the final match in the order FindObjectsOfType returns. It throws if no
			// active button has that name.
			Button button = UnityEngine.Object.FindObjectsOfType<Button>().Last(b => b.gameObject.activeInHierarchy && b.name == name);
			// Invoking onClick directly skips the interactable check, so a disabled button must
			// fail the test here.
			Assert.True(button.interactable);
			button.onClick.Invoke();
		}

		static BigInteger Gold()
		{
			return GameDataManager.instance.GetCurrentGold();
		}

		static BigInteger Gem()
		{
			return GameDataManager.instance.GetCurrentGem();
		}

		/// <summary>The stage of the normal mode, which StagesManager plays.</summary>
		static void SetStage(int level)
		{
			// Only the stored level changes; the tests that use it then wait for, or call, the
			// code that reads it.
			GameDataManager.instance.GetModeData((int)StagesManager.GameModeType.NORMAL)[-1].Level = level;
		}

		[Fact]
		public void TheDailyRewardIsClaimedOnceADay()
		{
			TestGame.StartPastTutorials();
			BigInteger gold = Gold();
			Assert.True(Program.Click("DailyRewardBtn"));
			Press("ClaimButton");

			// Day 1 is 200 gold; the next claim opens at the next UTC midnight.
			Assert.True(Gold() == gold + 200);
			// After the claim, the claim button can no longer be clicked.
			Assert.False(Program.Click("ClaimButton"));
			DailyRewardManager.instance.ClaimReward(true);
			// Calling the manager directly a second time on the same day pays nothing more.
			Assert.True(Gold() == gold + 200);
			// The lower bound leaves 5 s for the time spent since the claim, and the upper bound
			// is one day.
			Assert.InRange(DailyRewardManager.instance.GetRemainTime(), (DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds - 5, 86400);
		}

		[Fact]
		public void TheVideoDoublesTheDailyReward()
		{
			TestGame.StartPastTutorials();
			BigInteger gold = Gold();
			Assert.True(Program.Click("DailyRewardBtn"));
			Press("VideoButton");
			// The reward comes when the video ends, on a later frame.
			Host.Frame();
			// 400 is the day-1 reward of 200 gold, doubled.
			Assert.True(Gold() == gold + 400);
		}

		[Fact]
		public void AKillQuestCountsKillsAndIsClaimedOnce()
		{
			TestGame.StartPastTutorials();
			// Takes the first daily quest with a kill objective; that value counts the kills still
			// needed.
			Quest quest = QuestManager.instance.GetDailyQuests().Values.First(q => q.mObjectives.ContainsKey(Quest.KillQuest));
			long left = quest.mObjectives[Quest.KillQuest];
			// At least one real kill must lower the count before the test shortens it.
			Assert.True(TestGame.RunUntil(() => { WavesManager.instance.InstantKill(); return quest.mObjectives[Quest.KillQuest] < left; }, 10));

			// The last kill left.
			quest.mObjectives[Quest.KillQuest] = 1;
			// With one kill left, the next InstantKill makes the quest claimable.
			Assert.True(TestGame.RunUntil(() => { WavesManager.instance.InstantKill(); return quest.CanClaim(); }, 10));

			Assert.True(Program.Click("DailyQuestBtn"));
			string text = ConfigManager.instance.mConfigQuests.GetConfig(quest.mId).text;
			// The popup row is matched by its description to the quest's config text.
			UIDailyQuestElement row = PopUpManager.instance.GetCurrentPopup().GetComponentsInChildren<UIDailyQuestElement>().First(r => r.DescriptionTxt.text == text);
			Assert.True(row.BtnClaim.interactable);
			BigInteger gold = Gold();
			BigInteger gem = Gem();
			row.BtnClaim.onClick.Invoke();
			Assert.True(quest.mIsClaimed);
			// The reward may be in either currency, so it is enough that one of them grows.
			Assert.True(Gold() > gold || Gem() > gem);
			// The claim button is hidden once the quest is claimed.
			Assert.False(row.BtnClaim.gameObject.activeSelf);

			gold = Gold();
			gem = Gem();
			// A second claim through the manager must change neither currency.
			QuestManager.instance.ClaimQuest(quest.mId);
			Assert.True(Gold() == gold && Gem() == gem);
		}

		[Fact]
		public void AnAchievementLevelIsClaimedForItsRewardAndMirroredToPlayGames()
		{
			TestGame.StartPastTutorials();
			// Monster Hunter (3): 50 kills give 5 gems; the kills come from the enemies.
			AchievementManager.instance.AchievementAdd(3, 49);
			// The kills from the enemies raise the count from 49 to at least 50.
			Assert.True(TestGame.RunUntil(() => { WavesManager.instance.InstantKill(); return AchievementManager.instance.GetAchievementData(3).CurrentPoint >= 50; }, 10));
			// Explorer (2): reaching stage 5 gives a 5 % damage buff.
			AchievementManager.instance.AchievementSet(2, 5);

			Assert.True(Program.Click("AchievementBtn"));
			UIAchievementElement[] rows = PopUpManager.instance.GetCurrentPopup().GetComponentsInChildren<UIAchievementElement>();
			BigInteger gem = Gem();
			// The test relies on the rows being indexed by achievement id, so row 3 is Monster
			// Hunter.
			rows[3].BtnClaim.onClick.Invoke();
			Assert.True(Gem() == gem + 5);
			Assert.Equal(1, AchievementManager.instance.GetAchievementData(3).ClaimedLevel);
			// After level 1 is claimed, the progress text shows the next target, 200.
			Assert.EndsWith("/200", rows[3].ProgressTxt.text);
			Assert.False(rows[3].BtnClaim.interactable);

			// The claimed buff adds to every hero's damage.
			CharacterLogic.OnBuffAllAttackEvent = null;
			rows[2].BtnClaim.onClick.Invoke();
			Damage damage = new Damage(100, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE);
			// The handler gets the damage by ref and raises its DamagePercent to 1.05 for the 5 %
			// buff.
			CharacterLogic.OnBuffAllAttackEvent(ref damage);
			CharacterLogic.OnBuffAllAttackEvent = null;
			Assert.Equal(1.05f, damage.DamagePercent, 3);

			StringWriter shown = new StringWriter();
			TextWriter console = Console.Out;
			// The Play Games call is checked through console output. The finally block restores
			// Console.Out even if the click fails.
			Console.SetOut(shown);
			try
			{
				Assert.True(Program.Click("GPSAchievementButton"));
			}
			finally
			{
				Console.SetOut(console);
			}
			// The step count sent must equal the local kill count.
			Assert.Contains("ACHIEVEMENT_KILL_ENEMIES_ID: " + AchievementManager.instance.GetAchievementData(3).CurrentPoint + " steps", shown.ToString());
		}

		[Fact]
		public void AFreeSpinWaitsFiveMinutesAndAPaidSpinCostsTenGems()
		{
			TestGame.StartPastTutorials();
			Assert.True(Program.Click("CasinoBtn"));
			Assert.True(TestGame.RunUntil(() => CasinoManager.instance.IsFreeSpinAvailable(), 2));
			BigInteger gold = Gold();
			BigInteger gem = Gem();
			int pieces = SantaPieces();
			int princePieces = (HeroesManager.instance.GetHero(0).CharacterStat as HeroStat).EvolutionPieceCollected;
			Press("FreeButton");
			// The sector is read from the private mRewardId right after the press, before the
			// wheel stops, so the expected reward is known in advance.
			int rewardId = (int)typeof(CasinoManager).GetField("mRewardId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CasinoManager.instance);
			CasinoManager.eCasinoReward reward = CasinoManager.instance.RewardList[rewardId];
			BigInteger amount = CasinoManager.instance.GetReward(rewardId);
			Host.Frame();

			Assert.False(CasinoManager.instance.IsFreeSpinAvailable());
			// The next free spin comes five minutes after this spin; 4.9 allows for the time that
			// has passed since.
			Assert.InRange((CasinoManager.instance.GetNextFreeTime() - TimeServer.instance.CurrentDateTime).TotalMinutes, 4.9, 5);
			// The countdown reads as hours:minutes:seconds, so just after the spin it shows
			// 00:04:5x.
			Assert.Matches(@"^FREE SPIN 00:04:5\d$", PopUpManager.instance.GetCurrentPopup().GetComponent<PopupCasino>().NextFreeSpin.text);
			// The wheel turns for 5 s, then pays the sector it stops on.
			Host.Run(5.5f);
			// Gold is checked with >= because other gold can arrive during the 5.5 s; gems and
			// pieces must match exactly.
			if (reward == CasinoManager.eCasinoReward.GOLD)
				Assert.True(Gold() >= gold + amount);
			else if (reward == CasinoManager.eCasinoReward.DIAMOND)
				Assert.True(Gem() == gem + amount);
			else if (reward == CasinoManager.eCasinoReward.SANTA_PIECE)
				Assert.Equal(pieces + 1, SantaPieces());
			else
				Assert.Equal(princePieces + 1, (HeroesManager.instance.GetHero(0).CharacterStat as HeroStat).EvolutionPieceCollected);

			// Once the time has passed the free spin is back.
			GameDataManager.instance.NextFreeCasino = TimeServer.instance.CurrentDateTime.AddSeconds(-1).ToString();
			Host.Run(0.1f);
			Assert.True(CasinoManager.instance.IsFreeSpinAvailable());

			GameDataManager.instance.AddGem(10);
			gem = Gem();
			Press("PayButton");
			// A paid spin takes 10 gems and leaves the free spin untouched.
			Assert.True(Gem() == gem - 10);
			Assert.True(CasinoManager.instance.IsFreeSpinAvailable());
		}

		static int SantaPieces()
		{
			// Pieces of the CHRISTMAS hero, the ones a SANTA_PIECE sector pays.
			return (HeroesManager.instance.GetCreatedHero(eHeroId.CHRISTMAS).CharacterStat as HeroStat).EvolutionPieceCollected;
		}

		[Fact]
		public void AChapterRewardIsGrantedOnce()
		{
			TestGame.StartPastTutorials();
			// The static index lives on across games in the same process, so it is set to 0 to let
			// chapter 1's reward be granted here.
			typeof(PopupMapProgress).GetField("s_lastRewardIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			// The chapter popup waits while a daily reward is left to claim.
			DailyRewardManager.instance.ClaimReward();

			Assert.True(Program.Click("MapProgressButton"));
			Assert.Equal(new[] { "Chapter 1", "Chapter 2", "Chapter 3" }, PopUpManager.instance.GetCurrentPopup().GetComponentsInChildren<UIMapProgressElement>().Select(r => r.MapNameText.text));
			Assert.True(Program.Click("CloseButton"));

			// Chapter 1 is stages 1-10; the check runs when the map changes.
			SetStage(11);
			// Called directly, because SetStage does not change the map.
			PopupMapProgress.TryEarnReward();
			Assert.True(TestGame.RunUntil(() => PopUpManager.instance.OnStackPopup("PopupChapterReward"), 5));
			PopupChapterReward popup = PopUpManager.instance.GetCurrentPopup().GetComponent<PopupChapterReward>();
			Assert.Equal("Your reward after finish chapter 1", popup.CurrentChapterText.text);
			Assert.Equal("Unlocked new powerful hero: Mermaid", popup.RewardText.text);

			// False for a chapter already earned: chapter 1 cannot be granted twice.
			Assert.False(GameDataManager.instance.EarnMapProgresss(1));
		}

		[Fact]
		public void AFairyFromStage12DropsATreasureThatPaysOut()
		{
			// The static event outlives Host.Reset: earlier games' HUDs are dropped from it.
			typeof(FairyController).GetField("OnFairyEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			TestGame.StartPastTutorials();
			// From stage 12 on, a fairy appears during play.
			SetStage(12);
			Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<FairyController>() != null, 4));
			FairyController fairy = UnityEngine.Object.FindObjectOfType<FairyController>();
			// On screen after a few seconds of its path.
			Host.Run(4);

			bool paid = false;
			// Any raise of OnFairyEvent counts as a payout. The handler is removed in finally,
			// even if an assert fails.
			CustomDelegate.void_ObjectArray onFairy = args => paid = true;
			FairyController.OnFairyEvent += onFairy;
			try
			{
				// The touch lands on the fairy's screen position, projected through the main
				// camera.
				Host.QueueTouch(Camera.main.WorldToScreenPoint(fairy.transform.position));
				Host.Frame();
				// Achievement 6 counts fairy taps, so one tap makes it 1.
				Assert.Equal(1, AchievementManager.instance.GetAchievementData(6).CurrentPoint);
				// The treasure falls below y = -1.5, then pays: gold, gems, a speed buff, or the x3 video offer.
				Assert.True(TestGame.RunUntil(() => fairy == null, 3));
				// The x3 video offer opens a popup instead of raising the event, so either outcome
				// passes.
				Assert.True(paid || PopUpManager.instance.OnStackPopup("PopupEnhanceRewardAds"));
			}
			finally
			{
				FairyController.OnFairyEvent -= onFairy;
			}
		}

		[Fact]
		public void OfflineGoldPaysTheTimeAwayFromTheHud()
		{
			string save = TestGame.NewSaveFolder();
			TestGame.StartPastTutorials(save);
			// Two hours away.
			SettingManager.instance.OfflineGoldDate = DateTime.UtcNow.AddHours(-2).ToString("o", System.Globalization.CultureInfo.InvariantCulture);
			Host.Quit();

			TestGame.StartPastTutorials(save);
			BigInteger gold = Gold();
			Press("OfflineGoldObj");
			// GetOfflineGoldNumber takes minutes, here 120.
			Assert.True(Gold() == gold + OfflineGold.GetOfflineGoldNumber(120));
			Assert.True(OfflineGold.GetOfflineGoldNumber(120) > 0);
			// After collecting, the offline gold button can no longer be clicked.
			Assert.False(Program.Click("OfflineGoldObj"));
		}

		[Fact]
		public void OutsideTheChristmasEventTheSecondSectorPaysAHeroPiece()
		{
			TestGame.StartPastTutorials();
			// Without the server's date the event is off, as on any day outside it.
			typeof(TimeServer).GetProperty("IsServerTime").SetValue(TimeServer.instance, false);
			HeroStat prince = HeroesManager.instance.GetHero(0).CharacterStat as HeroStat;
			int pieces = prince.EvolutionPieceCollected;
			int santa = SantaPieces();

			// Index 1 is the second sector; outside the event its piece goes to hero 0 and Santa's
			// count stays the same.
			CasinoManager.instance.GetReward(1, true);

			Assert.Equal(pieces + 1, prince.EvolutionPieceCollected);
			Assert.Equal(santa, SantaPieces());
		}

		[Fact]
		public void TheDailyRewardAndTheFreeSpinWaitAfterTheLanguageChanges()
		{
			// The first delegate runs before the restart and the second after it, in another
			// language; both timers must keep their values.
			TestGame.PlayThenRestartInAnotherLanguage(() =>
			{
				Assert.True(Program.Click("DailyRewardBtn"));
				Press("ClaimButton");
				CasinoManager.instance.UseFreeSpin();
			}, () =>
			{
				Assert.False(DailyRewardManager.instance.HaveRewardToClaim());
				Assert.InRange(DailyRewardManager.instance.GetRemainTime(), 0, 86400);
				Assert.InRange((CasinoManager.instance.GetNextFreeTime() - TimeServer.instance.CurrentDateTime).TotalMinutes, 4, 5);
			});
		}

		[Fact]
		public void TheWheelTurnsItsFullCirclesBeforeStopping()
		{
			TestGame.StartPastTutorials();
			Assert.True(Program.Click("CasinoBtn"));
			Assert.True(TestGame.RunUntil(() => CasinoManager.instance.IsFreeSpinAvailable(), 2));
			Transform wheel = PopUpManager.instance.GetCurrentPopup().GetComponent<PopupCasino>().SpinGroup.transform;
			Press("FreeButton");

			// The 5 s spin, summed frame by frame; a frame turns less than half a circle.
			float turned = 0f;
			float last = wheel.eulerAngles.z;
			// 5.5 s at 30 frames a second is 165 frames, enough for the 5 s spin.
			for (int i = 0; i < 5.5f * 30; i++)
			{
				Host.Frame();
				// The step is wrapped into -180..180, so crossing 0/360 counts as a small move.
				// For example, going from 350 to 10 gives a step of -340, and (-340+540)%360-180 =
				// 20.
				float step = (wheel.eulerAngles.z - last) % 360f;
				turned += Mathf.Abs((step + 540f) % 360f - 180f);
				last = wheel.eulerAngles.z;
			}
			// At least 11 full circles, less the sector's offset of up to 29 degrees.
			Assert.True(turned > 11 * 360f - 30f, "turned " + turned);
		}

		[Fact]
		public void TheClaimButtonOpensWhenTheCountdownEndsWithThePopupOpen()
		{
			TestGame.StartPastTutorials();
			DailyRewardManager.instance.ClaimReward();
			// The next reward a few seconds away, not at midnight.
			object data = typeof(DailyRewardManager).GetField("mData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DailyRewardManager.instance);
			data.GetType().GetField("NextTime").SetValue(data, DateTime.UtcNow.AddSeconds(4).ToString("s"));
			Assert.True(Program.Click("DailyRewardBtn"));
			PopupDailyReward popup = PopUpManager.instance.GetCurrentPopup().GetComponent<PopupDailyReward>();
			Assert.False(popup.ClaimButton.interactable);

			// The remaining time follows the real UTC clock, not game time, so the test sleeps on
			// the wall clock.
			while (DailyRewardManager.instance.GetRemainTime() > 0)
			{
				System.Threading.Thread.Sleep(50);
			}
			// Game frames then run so that the open popup notices the end of the countdown.
			Host.Run(4.5f);

			Assert.True(popup.ClaimButton.interactable);
			Assert.True(Program.Click("ClaimButton"));
			// This is the second claim, so the claimed day is 2.
			Assert.Equal(2, DailyRewardManager.instance.GetClaimedDay());
		}
	}
}
