using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RalraLia;
using TormeRix;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	public class ProgressTests
	{
		/// <summary>The first tutorial waits for three taps.</summary>
		internal static void TapThroughFirstTutorial()
		{
			Assert.True(TestGame.RunUntil(() => TutorialManager.instance.IsOnTutorial(0), 10));
			for (int i = 0; i < 3; i++)
			{
				Host.QueueTouch(new Vector2(360, 640));
				Host.Run(0.2f);
			}
			Assert.True(TutorialManager.instance.IsCompleteTutorial(0));
		}

		/// <summary>Kills the enemies of each wave (the instant-kill skill) until the boss wave.</summary>
		internal static void ClearWavesToBoss()
		{
			Assert.True(TestGame.RunUntil(() =>
			{
				if (StagesManager.instance.IsBossWave() && WavesManager.instance.GetRemainEnemy() > 0)
					return true;
				WavesManager.instance.InstantKill();
				return false;
			}, 120));
		}

		/// <summary>Kills what stands (the boss too) until the given stage is reached.</summary>
		static void KillBossesUntilStage(int level)
		{
			Assert.True(TestGame.RunUntil(() =>
			{
				WavesManager.instance.InstantKill();
				return StagesManager.instance.GetCurrentLevel() == level;
			}, 30));
		}

		/// <summary>Starts on the save, past the first tutorials, and kills the boss of stage 1.</summary>
		static void PlayToStage2(string save)
		{
			TestGame.Start(save);
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			ClearWavesToBoss();
			KillBossesUntilStage(2);
		}

		[Fact]
		public void ClearedWavesAdvanceTheStage()
		{
			TestGame.Start();
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());
			Assert.Equal(0, StagesManager.instance.GetCurrentWave());

			Assert.True(TestGame.RunUntil(() =>
			{
				WavesManager.instance.InstantKill();
				return StagesManager.instance.GetCurrentWave() >= 1;
			}, 20));
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());

			ClearWavesToBoss();
			Assert.Equal(9, StagesManager.instance.GetCurrentWave());
			KillBossesUntilStage(2);
			Assert.Equal(0, StagesManager.instance.GetCurrentWave());
		}

		/// <summary>Plays to the stage-1 boss and gives it more health than the heroes can take away in its 30 s.</summary>
		static void StartBossThatOutlivesItsTimer()
		{
			TestGame.Start();
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			ClearWavesToBoss();
			Host.Run(0.5f);
			EnemyLogic boss = WavesManager.instance.mEnemies[0];
			boss.CharacterStat.Hp = (BigInteger)"1e30";
			typeof(CharacterLogic).GetField("mCurrentHP", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(boss, (BigInteger)"1e30");
		}

		[Fact]
		public void BossTimeoutOffersTheReviveThenLeavesTheBoss()
		{
			StartBossThatOutlivesItsTimer();

			Assert.True(TestGame.RunUntil(() => StagesManager.instance.BossAttackStage, 35));
			Assert.True(TestGame.RunUntil(() => PopUpManager.instance.OnStackPopup("PopupRevive"), 5));
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());

			// Leaving goes back to plain waves of the same stage.
			StagesManager.instance.OnLeaveBossButton();
			Host.Run(1);
			Assert.True(StagesManager.instance.IsRandomWave());
			Assert.False(StagesManager.instance.IsBossWave());
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());
		}

		[Fact]
		public void ASecondTimeoutAfterTheReviveLeavesTheBossAndTheFightGoesOn()
		{
			StartBossThatOutlivesItsTimer();
			Assert.True(TestGame.RunUntil(() => PopUpManager.instance.OnStackPopup("PopupRevive"), 40));
			UnityEngine.Object.FindObjectOfType<TormeRix.UI.PopupRevive>().AdsButton.onClick.Invoke();

			// The video revive restarts the 30 s; the second timeout leaves the boss 3 s later.
			Assert.True(TestGame.RunUntil(() => StagesManager.instance.IsRandomWave(), 40));
			Host.Run(1);
			Assert.False(StagesManager.instance.BossAttackStage);
			Assert.False(TormeRix.UI.UIBossWarning.instance.WarningObject.activeSelf);
		}

		[Fact]
		public void TheThirdChapterBossIsAMirrorHeroThatFightsAndClearsTheStage()
		{
			TestGame.Start();
			TapThroughFirstTutorial();
			// The tutorials of the later stages would pause the fights.
			for (int id = 1; id <= 20; id++)
				TutorialManager.instance.ForceDoneTutorial(id);
			// Stage 29: its boss's death leads into the third chapter, whose stage 30 boss is a mirror hero.
			var mode = (StagesManager.GameModeInfo)typeof(StagesManager)
				.GetField("mCurrentMode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StagesManager.instance);
			mode.Data.Level = 29;
			StagesManager.instance.mDifficultLevel = 29;
			ClearWavesToBoss();
			KillBossesUntilStage(30);

			ClearWavesToBoss();
			EnemyLogic mirror = Assert.IsType<MirrorHeroLogic>(WavesManager.instance.mEnemies[0]);
			// The heroes fight it.
			FieldInfo hp = typeof(CharacterLogic).GetField("mCurrentHP", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(TestGame.RunUntil(() => (BigInteger)hp.GetValue(mirror) < mirror.GetMaxHP(), 10));

			KillBossesUntilStage(31);
		}

		[Fact]
		public void WithEveryHeroUnlockedTheMirrorBossIsTheHeroItsLevelPicks()
		{
			TestGame.StartPastTutorials();
			HeroesManager.instance.BuyNextHero(new object[] { int.MaxValue }, true);
			StagesManager.instance.ChangeStage(30);
			Assert.True(TestGame.RunUntil(() => !LoadingState.IsInLoadingState(), 20));
			Host.Run(1.1f);

			// 30 modulo the hero count picks hero 0, whose evolution 0 gives the mirror's form 2.
			int boss = StagesManager.instance.GetCurrentLevelBossList()[0];
			Assert.Equal("EVIL BEAST 2", ConfigManager.instance.mConfigEnemies.GetConfig(boss).Name);
		}

		[Fact]
		public void TheGoldEnemyDropsCoinsWhenHit()
		{
			TestGame.Start();
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			// About one spawn in ten of a plain wave is the gold enemy.
			EnemyLogic gold = null;
			Assert.True(TestGame.RunUntil(() =>
			{
				gold = WavesManager.instance.mEnemies.Find(e => e is GoldEnemyLogic && e.CanBeAttacked());
				if (gold == null)
					WavesManager.instance.InstantKill();
				return gold != null;
			}, 300));

			int coins = UnityEngine.Object.FindObjectsOfType<CoinLogic>().Length;
			gold.ApplyDamage(new Damage((BigInteger)1, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE));
			Assert.Equal(coins + 1, UnityEngine.Object.FindObjectsOfType<CoinLogic>().Length);
		}

		[Fact]
		public void ProgressSurvivesQuitAndRestart()
		{
			string save = TestGame.NewSaveFolder();
			PlayToStage2(save);
			BigInteger gold = GameDataManager.instance.GetCurrentGold();
			Assert.True(gold > 0);

			Host.Quit();
			TestGame.Start(save);

			Assert.Equal(2, StagesManager.instance.GetCurrentLevel());
			Assert.True(GameDataManager.instance.GetCurrentGold() >= gold);
		}

		[Fact]
		public void AStageChangeTo20PreloadsItsOwnBoss()
		{
			TestGame.StartPastTutorials();
			// Stage 20 ends the second chapter; the stage change loads the enemies before it runs.
			StagesManager.instance.ChangeStage(20);
			Assert.True(TestGame.RunUntil(() => !LoadingState.IsInLoadingState(), 20));
			Host.Run(1.1f);
			Assert.Equal(20, StagesManager.instance.GetCurrentLevel());
			var preload = (List<string>)typeof(StagesManager)
				.GetField("mCurrentPrefabList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StagesManager.instance);
			int boss = StagesManager.instance.GetCurrentLevelBossList()[0];
			Assert.Contains(ConfigManager.instance.mConfigEnemies.GetConfig(boss).PrefabPath, preload);
		}
	}
}
