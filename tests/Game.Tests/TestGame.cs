using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using RalraLia;
using TormeRix;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Boots the game as play does: a fresh host, a save folder, play's scenes.</summary>
	public static class TestGame
	{
		/// <summary>Loads scene 0 on the save folder (a new one when none is given) and runs frames for the given game time.</summary>
		public static void Boot(float seconds, string saveFolder = null)
		{
			Host.Reset();
			ForgetStatics();
			Host.PersistentDataPath = saveFolder ?? NewSaveFolder();
			Directory.CreateDirectory(Host.PersistentDataPath);
			Play.Scenes.Register();
			SceneManager.LoadScene(0);
			Host.Run(seconds);
		}

		/// <summary>Boots and runs until the stage runs, past the map's 1 s entrance.</summary>
		public static void Start(string saveFolder = null)
		{
			Boot(0, saveFolder);
			RunUntil(() => !LoadingState.IsInLoadingState() && StagesManager.instance.IsGameStarted(), 20);
			Host.Run(1.1f);
		}

		/// <summary>Starts the game with every tutorial done, so the battle runs on.</summary>
		public static void StartPastTutorials(string saveFolder = null)
		{
			Start(saveFolder);
			for (int id = 0; id < 20; id++)
			{
				TutorialManager.instance.ForceDoneTutorial(id);
			}
			Host.Run(0.5f);
		}

		public static string NewSaveFolder()
		{
			return Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		}

		/// <summary>
		/// Plays a new save past the tutorials in Thai, quits, and starts it again in English, as after a
		/// change of the phone's language; the culture is put back afterwards.
		/// </summary>
		public static void PlayThenRestartInAnotherLanguage(Action play, Action afterRestart)
		{
			string save = NewSaveFolder();
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("th-TH");
				StartPastTutorials(save);
				play();
				Host.Quit();

				CultureInfo.CurrentCulture = new CultureInfo("en-US");
				StartPastTutorials(save);
				afterRestart();
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>Runs frames until the condition holds; false when the time ran out first.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0; t < seconds; t += 0.1f)
			{
				if (condition())
					return true;
				Host.Run(0.1f);
			}
			return condition();
		}

		/// <summary>
		/// The plain singletons and the static buff hooks outlive the host's objects: a fresh game
		/// starts without an earlier game's.
		/// </summary>
		static void ForgetStatics()
		{
			foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
			{
				Type singleton = type.BaseType;
				if (singleton != null && singleton.IsGenericType && singleton.GetGenericTypeDefinition() == typeof(Singleton<>))
					singleton.GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
			foreach (PropertyInfo hook in typeof(CharacterLogic).GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				hook.SetValue(null, null);
			}
		}
	}
}
