using System;
using System.IO;
using System.Reflection;
using RalraLia;
using TormeRix;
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
		/// <summary>Starts the game on the given save folder and runs until the stage runs.</summary>
		internal static void Start(string saveFolder)
		{
			Host.Reset();
			TestGame.ForgetSingletons();
			Host.PersistentDataPath = saveFolder;
			Directory.CreateDirectory(saveFolder);
			Play.Scenes.Register();
			SceneManager.LoadScene(0);
			RunUntil(() => !LoadingState.IsInLoadingState() && StagesManager.instance.IsGameStarted(), 20);
			// The map's 1 s entrance, after which the stage runs (and its first checks are done).
			Host.Run(1.1f);
		}

		internal static string NewSaveFolder()
		{
			return Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		}

		/// <summary>Runs frames until the condition holds; false when the time ran out first.</summary>
		internal static bool RunUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0; t < seconds; t += 0.1f)
			{
				if (condition())
					return true;
				Host.Run(0.1f);
			}
			return condition();
		}

		/// <summary>The first tutorial waits for three taps.</summary>
		internal static void TapThroughFirstTutorial()
		{
			Assert.True(RunUntil(() => TutorialManager.instance.IsOnTutorial(0), 10));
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
			Assert.True(RunUntil(() =>
			{
				if (StagesManager.instance.IsBossWave() && WavesManager.instance.GetRemainEnemy() > 0)
					return true;
				WavesManager.instance.InstantKill();
				return false;
			}, 120));
		}

		[Fact]
		public void ClearedWavesAdvanceTheStage()
		{
			Start(NewSaveFolder());
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());
			Assert.Equal(0, StagesManager.instance.GetCurrentWave());

			Assert.True(RunUntil(() =>
			{
				WavesManager.instance.InstantKill();
				return StagesManager.instance.GetCurrentWave() >= 1;
			}, 20));
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());

			ClearWavesToBoss();
			Assert.Equal(9, StagesManager.instance.GetCurrentWave());
			Assert.True(RunUntil(() =>
			{
				WavesManager.instance.InstantKill();
				return StagesManager.instance.GetCurrentLevel() == 2;
			}, 30));
			Assert.Equal(0, StagesManager.instance.GetCurrentWave());
		}

		[Fact]
		public void BossTimeoutOffersTheReviveThenLeavesTheBoss()
		{
			Start(NewSaveFolder());
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			ClearWavesToBoss();

			// Once it is set up, the boss gets more health than the heroes can take away in its 30 s.
			Host.Run(0.5f);
			EnemyLogic boss = WavesManager.instance.mEnemies[0];
			boss.CharacterStat.Hp = (BigInteger)"1e30";
			typeof(CharacterLogic).GetField("mCurrentHP", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(boss, (BigInteger)"1e30");

			Assert.True(RunUntil(() => StagesManager.instance.BossAttackStage, 35));
			Assert.True(RunUntil(() => PopUpManager.instance.OnStackPopup("PopupRevive"), 5));
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());

			// Leaving goes back to plain waves of the same stage.
			StagesManager.instance.OnLeaveBossButton();
			Host.Run(1);
			Assert.True(StagesManager.instance.IsRandomWave());
			Assert.False(StagesManager.instance.IsBossWave());
			Assert.Equal(1, StagesManager.instance.GetCurrentLevel());
		}

		[Fact]
		public void ProgressSurvivesQuitAndRestart()
		{
			string save = NewSaveFolder();
			Start(save);
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			ClearWavesToBoss();
			Assert.True(RunUntil(() =>
			{
				WavesManager.instance.InstantKill();
				return StagesManager.instance.GetCurrentLevel() == 2;
			}, 30));
			BigInteger gold = GameDataManager.instance.GetCurrentGold();
			Assert.True(gold > 0);

			Host.Quit();
			Start(save);

			Assert.Equal(2, StagesManager.instance.GetCurrentLevel());
			Assert.True(GameDataManager.instance.GetCurrentGold() >= gold);
		}

		[Fact]
		public void TheAutosaveKeepsProgressWithoutQuit()
		{
			string save = NewSaveFolder();
			Start(save);
			TapThroughFirstTutorial();
			TutorialManager.instance.ForceDoneTutorial(1);
			ClearWavesToBoss();
			Assert.True(RunUntil(() =>
			{
				WavesManager.instance.InstantKill();
				return StagesManager.instance.GetCurrentLevel() == 2;
			}, 30));

			// The autosave runs every 5 minutes of play.
			Host.Run(301);

			Start(save);
			Assert.True(StagesManager.instance.GetCurrentLevel() >= 2);
		}
	}
}
