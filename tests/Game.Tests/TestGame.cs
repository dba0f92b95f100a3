using System;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Boots the game as play does: a fresh host, a fresh save folder, play's scenes.</summary>
	public static class TestGame
	{
		/// <summary>Loads scene 0 and runs frames for the given game time.</summary>
		public static void Boot(float seconds)
		{
			Host.Reset();
			ForgetSingletons();
			Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
			Directory.CreateDirectory(Host.PersistentDataPath);
			Play.Scenes.Register();
			SceneManager.LoadScene(0);
			Host.Run(seconds);
		}

		/// <summary>The plain singletons outlive the host's objects: a fresh game makes them anew.</summary>
		public static void ForgetSingletons()
		{
			foreach (Type type in typeof(RalraLia.Singleton<>).Assembly.GetTypes())
			{
				Type singleton = type.BaseType;
				if (singleton != null && singleton.IsGenericType && singleton.GetGenericTypeDefinition() == typeof(RalraLia.Singleton<>))
					singleton.GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
		}
	}
}
