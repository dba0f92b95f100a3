using System.IO;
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
			Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
			Directory.CreateDirectory(Host.PersistentDataPath);
			Play.Scenes.Register();
			SceneManager.LoadScene(0);
			Host.Run(seconds);
		}
	}
}
