// Plain stand-in for the game's Google Play Games service (GooglePlayServiceManager); no Google service is called.
// Sign-in signs in a local player; saved games are files in a "CloudSave" folder under persistentDataPath;
// achievements and leaderboard scores are kept here and printed (standard output) when shown. Answers come on a later frame.
// Compiled with the game (src/Game.csproj), as it derives from RalraLia.Singleton.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GooglePlayGames.BasicApi.SavedGame;

namespace RalraLia
{
	public class GooglePlayServiceManager : Singleton<GooglePlayServiceManager>
	{
		public bool OnSaveToCloud;
		public bool OnLoadFromCloud;

		private bool mAuthenticated;
		private Dictionary<string, int> mAchievements = new Dictionary<string, int>();
		private Dictionary<string, long> mScores = new Dictionary<string, long>();

		public void Init()
		{
			// Nothing to set up for the local player.
		}

		public void SignIn(Action<bool> onDone)
		{
			UnityStandIn.Host.Later(() =>
			{
				mAuthenticated = true;
				Debug.Log("Play Games stand-in: signed in as the local player");
				if (onDone != null)
				{
					onDone(true);
				}
			});
		}

		public bool IsAuthenticated()
		{
			return mAuthenticated;
		}

		public void LoadFromCloud(string fileName, Action<SavedGameRequestStatus, byte[]> onDone)
		{
			UnityStandIn.Host.Later(() =>
			{
				if (!mAuthenticated)
				{
					onDone(SavedGameRequestStatus.AuthenticationError, null);
					return;
				}
				string path = Path.Combine(GetFolder(), fileName);
				onDone(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
			});
		}

		public void SaveToCloud(string fileName, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> onDone)
		{
			OnSaveToCloud = true;
			UnityStandIn.Host.Later(() =>
			{
				if (!mAuthenticated)
				{
					onDone(SavedGameRequestStatus.AuthenticationError, null);
					return;
				}
				Directory.CreateDirectory(GetFolder());
				File.WriteAllBytes(Path.Combine(GetFolder(), fileName), data ?? new byte[0]);
				onDone(SavedGameRequestStatus.Success, null);
			});
		}

		public void IncrAchievement(string achievementId, int steps)
		{
			int current;
			mAchievements.TryGetValue(achievementId, out current);
			mAchievements[achievementId] = current + steps;
		}

		// As the service's "steps at least": progress is only ever raised.
		public void SetAchievement(string achievementId, int steps)
		{
			int current;
			mAchievements.TryGetValue(achievementId, out current);
			mAchievements[achievementId] = Math.Max(current, steps);
		}

		// The leaderboard keeps the best score.
		public void ReportScore(string leaderboardId, long score)
		{
			long current;
			if (!mScores.TryGetValue(leaderboardId, out current) || score > current)
			{
				mScores[leaderboardId] = score;
			}
		}

		public void ShowAchievements()
		{
			Console.WriteLine("Play Games stand-in: achievements");
			foreach (KeyValuePair<string, int> pair in mAchievements)
			{
				Console.WriteLine("  " + pair.Key + ": " + pair.Value + " steps");
			}
		}

		public void ShowLeaderboard()
		{
			Console.WriteLine("Play Games stand-in: leaderboards");
			foreach (KeyValuePair<string, long> pair in mScores)
			{
				Console.WriteLine("  " + pair.Key + ": " + pair.Value);
			}
		}

		private static string GetFolder()
		{
			return Path.Combine(Application.persistentDataPath, "CloudSave");
		}
	}
}
