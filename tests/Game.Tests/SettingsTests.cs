/*
 * Drives the game through boots, clicks, frames and quits, then checks what the settings popup,
 * the local save mandatory.json and the CloudSave folder hold afterwards. Each test boots a new
 * save folder, and Restart boots again on that same folder, so a second start only sees what the
 * first left on disk. Host.Quit, Host.Run and the "pause" command are the moments at which a save
 * may be written. The gift code test starts a Play.GameServer and waits in real time for its HTTP
 * answer.
 */
using System.IO;
using RalraLia;
using TormeRix.Manager;
using TormeRix.UI;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The settings popup, the save, the cloud save and gift codes, driven as play drives them.</summary>
	public class SettingsTests
	{
		/// <summary>
		/// Recomputed on each read, so it follows Host.PersistentDataPath after a boot changes it.
		/// </summary>
		static string SaveFile { get { return Path.Combine(Host.PersistentDataPath, "mandatory.json"); } }

		/// <summary>A second start of the game in the same save folder.</summary>
		static void Restart(float seconds)
		{
			// Boot resets the host and the statics, so reusing the folder leaves the save file as
			// the only thing carried over.
			TestGame.Boot(seconds, Host.PersistentDataPath);
		}

		[Fact]
		public void TheMusicToggleIsKeptAcrossAStart()
		{
			TestGame.Boot(5);
			Assert.True(Play.Program.Click("SettingBtn"));
			Assert.True(Play.Program.Click("MusicSliderButton"));
			Assert.False(SettingManager.instance.IsMusicEnabled());
			Host.Quit();

			Restart(5);
			Assert.True(Play.Program.Click("SettingBtn"));
			PopupSetting popup = (PopupSetting)PopUpManager.instance.GetCurrentPopup();
			// Slider value 0 after a restart shows the music-off state was read back from the
			// save; SFX still on shows only music was toggled.
			Assert.Equal(0, popup.MusicSlider.value);
			Assert.True(SettingManager.instance.IsSFXEnabled());
		}

		[Fact]
		public void ClearDataAfterYesDeletesTheSave()
		{
			TestGame.Boot(5);
			Host.Quit();
			// Five seconds of play and a quit are enough to write the save.
			Assert.True(File.Exists(SaveFile));

			Assert.True(Play.Program.Click("SettingBtn"));
			Assert.True(Play.Program.Click("ClearDataButton"));
			Assert.True(Play.Program.Click("mYesButton"));
			Assert.False(File.Exists(SaveFile));
			// The quit that follows writes nothing back.
			Host.Quit();
			Assert.False(File.Exists(SaveFile));
		}

		[Fact]
		public void TheGameSavesItselfEvery300Seconds()
		{
			TestGame.Boot(5);
			// The save written during boot is removed so only the timer can recreate it: 5 + 290 =
			// 295 s of game time is still short of 300, and 295 + 15 = 310 s is past it.
			File.Delete(SaveFile);
			Host.Run(290);
			Assert.False(File.Exists(SaveFile));
			Host.Run(15);
			Assert.True(File.Exists(SaveFile));
		}

		[Fact]
		public void APauseSavesTheGame()
		{
			TestGame.Boot(5);
			GameDataManager.instance.AddGold(500);
			Assert.True(Play.Program.Run("pause"));
			// The phone kills the paused app: no quit before the next start.
			Restart(5);
			// At least 500 rather than exactly, since play before the pause may add gold of its
			// own.
			Assert.True(GameDataManager.instance.GetCurrentGold() >= 500);
		}

		[Fact]
		public void ACloudConflictAsksAndTheCloudGameIsLoaded()
		{
			TestGame.Boot(5);
			GameDataManager.instance.AddGold(500);
			Host.Quit();
			// Another phone's game in the cloud, and a fresh game here.
			File.Copy(SaveFile, Path.Combine(Host.PersistentDataPath, "CloudSave", GameDataManager.GG_SaveGame_FileName), true);
			File.Delete(SaveFile);

			Restart(5);
			Assert.True(UIManager.instance.ConfictDataDialog.activeSelf);
			Assert.Equal("Gold: 500", UIManager.instance.ConfictDataDialog.GetComponent<PopupLoadCloudSave>().CloudGoldText.text);
			Assert.True(Play.Program.Click("CloudButton"));

			// The second start shows the cloud choice was written locally: gold is 500 and no
			// conflict is asked again.
			Restart(5);
			Assert.True(GameDataManager.instance.GetCurrentGold() == 500);
			Assert.False(UIManager.instance.ConfictDataDialog.activeSelf);
		}

		[Fact]
		public void AnUnreadableCloudFileIsReplacedByTheLocalGame()
		{
			TestGame.Boot(5);
			Host.Quit();
			string cloudFile = Path.Combine(Host.PersistentDataPath, "CloudSave", GameDataManager.GG_SaveGame_FileName);
			File.WriteAllText(cloudFile, "not a save");

			Restart(5);
			// A cloud file that cannot be parsed raises no conflict dialog.
			Assert.False(UIManager.instance.ConfictDataDialog.activeSelf);
			// The upload that falls due.
			SettingManager.instance.TriggerSaveToCloud();
			Host.Run(1);
			// A non-null parse shows the cloud file now holds a real save.
			Assert.NotNull(SaveGameManager.instance.ParseData(File.ReadAllBytes(cloudFile)));
		}

		[Fact]
		public void AGiftCodeIsGrantedOnce()
		{
			// The server is disposed when the using block ends.
			using (Play.GameServer server = Play.GameServer.Start())
			{
				TestGame.Boot(5);
				Assert.True(Play.Program.Click("SettingBtn"));
				Assert.True(Play.Program.Click("ClaimGiftButton"));
				PopupGiftCode popup = (PopupGiftCode)PopUpManager.instance.GetCurrentPopup();
				BigInteger gems = GameDataManager.instance.GetCurrentGem();

				// One letter: no request.
				popup.InputText.text = "w";
				Assert.True(Play.Program.Click("ClaimButton"));
				// A still-interactable button means no request went out for a one-letter code.
				Assert.True(popup.ClaimButton.interactable);

				// Surrounding spaces are expected to be accepted.
				popup.InputText.text = " welcome ";
				Assert.True(Play.Program.Click("ClaimButton"));
				// The answer comes over HTTP, on real time.
				for (int i = 0; i < 500 && !popup.ClaimButton.interactable; i++)
				{
					System.Threading.Thread.Sleep(10);
					Host.Frame();
				}
				// The loop gives the answer up to 500 × 10 ms = 5 s; the code grants 50 gems.
				Assert.True(GameDataManager.instance.GetCurrentGem() == gems + 50);

				Assert.True(Play.Program.Click("ClaimButton"));
				PopupYesNo refused = (PopupYesNo)PopUpManager.instance.GetCurrentPopup();
				// A second claim of the same code opens the OK popup and grants nothing more.
				Assert.Equal("PopupOk(Clone)", refused.name);
				Assert.True(GameDataManager.instance.GetCurrentGem() == gems + 50);
			}
		}
	}
}
