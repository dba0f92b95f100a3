/*
 * Saves and loads through SaveGameManager with in-memory holders in place of the game's managers.
 * Each test points Host.PersistentDataPath at a new folder and registers one holder under the
 * mandatory key and one under the optional key. It then saves, builds a new manager with new
 * holders, and loads to see what came back. Save's two flags pick which file is written. Load
 * gives each holder the stored JSON, or an empty string when nothing is stored. The mandatory file
 * can also be read and written as raw bytes.
 */
using System;
using RalraLia;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>SaveGameManager's two files: the mandatory one (game progress) and the optional one (settings).</summary>
	public class SaveGameManagerTests
	{
		[Serializable]
		public class Progress
		{
			public int Stage;
			/// <summary>
			/// The 3.5e20 round trip checks that this field keeps its value through JsonUtility.
			/// </summary>
			public BigInteger Gold = 0;
		}

		/// <summary>A save holder as the managers are: GetData gives its state, SetData takes the JSON back.</summary>
		class Holder : ISaveData
		{
			public Progress Data = new Progress();
			/// <summary>
			/// Differs from the empty string Load passes, so asserts on Received show that SetData
			/// was really called.
			/// </summary>
			public string Received = "not set";

			public object GetData()
			{
				return Data;
			}

			public void SetData(string json)
			{
				Received = json;
				// An empty string gives a new Progress with Stage 0 and Gold 0.
				Data = string.IsNullOrEmpty(json) ? new Progress() : JsonUtility.FromJson<Progress>(json);
			}
		}

		static SaveGameManager NewManager(out Holder game, out Holder settings)
		{
			SaveGameManager manager = new SaveGameManager();
			game = new Holder();
			settings = new Holder();
			manager.RegisterMandatoryData("gamedata", game);
			manager.RegisterOptionalData("gamesetting", settings);
			return manager;
		}

		static void FreshSaveFolder()
		{
			// A folder of its own for each test, so no test loads another test's files.
			Host.PersistentDataPath = TestGame.NewSaveFolder();
		}

		[Fact]
		public void ASaveReadAgainGivesTheSameState()
		{
			FreshSaveFolder();
			Holder game, settings;
			SaveGameManager manager = NewManager(out game, out settings);
			game.Data.Stage = 12;
			game.Data.Gold = (BigInteger)"3.5e20";
			settings.Data.Stage = 1;
			manager.Save();

			SaveGameManager next = NewManager(out game, out settings);
			next.Load();
			Assert.Equal(12, game.Data.Stage);
			Assert.True(game.Data.Gold == (BigInteger)"3.5e20");
			Assert.Equal(1, settings.Data.Stage);
		}

		[Fact]
		public void EachFileIsWrittenOnlyWhenAsked()
		{
			FreshSaveFolder();
			Holder game, settings;
			SaveGameManager manager = NewManager(out game, out settings);
			manager.Load();
			// Nothing saved yet: every holder is handed an empty string.
			Assert.Equal("", game.Received);
			Assert.Equal("", settings.Received);

			game.Data.Stage = 5;
			settings.Data.Stage = 2;
			// Writes only the settings file, so the game holder loads empty while the settings
			// holder gets Stage 2.
			manager.Save(false, true);
			manager = NewManager(out game, out settings);
			manager.Load();
			Assert.Equal("", game.Received);
			Assert.Equal(2, settings.Data.Stage);

			game.Data.Stage = 5;
			manager.Save(true, false);
			manager = NewManager(out game, out settings);
			manager.Load();
			Assert.Equal(5, game.Data.Stage);
			Assert.Equal(2, settings.Data.Stage);

			// Removes both files; the next Load gives both holders an empty string.
			manager.DeleteAll();
			manager.Load();
			Assert.Equal("", game.Received);
			Assert.Equal("", settings.Received);
		}

		[Fact]
		public void TheMandatoryFileMovesAsBytes()
		{
			FreshSaveFolder();
			Holder game, settings;
			SaveGameManager manager = NewManager(out game, out settings);
			game.Data.Stage = 30;
			manager.Save(true, true);

			// The cloud copy: the file's bytes, read as a dictionary of key -> JSON.
			byte[] data = null;
			// Fills data, passed by ref, with the bytes of the mandatory file.
			manager.LoadMandatoryFile(ref data);
			SaveGameManager.LoadGameDictionary loaded = manager.ParseData(data);
			Assert.True(loaded.ContainsKey("gamedata"));
			Assert.False(loaded.ContainsKey("gamesetting"));
			Assert.Equal(30, JsonUtility.FromJson<Progress>(loaded["gamedata"]).Stage);
			// Null bytes parse to null.
			Assert.Null(manager.ParseData(null));

			game.Data.Stage = 31;
			manager.Save();
			// Writing the earlier bytes back replaces the Stage 31 save, so Load gives Stage 30
			// again.
			manager.SaveToMandatoryFile(data);
			manager.Load();
			Assert.Equal(30, game.Data.Stage);
		}
	}
}
