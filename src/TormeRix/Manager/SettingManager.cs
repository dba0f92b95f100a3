/*
 * Keeps player settings in a GameSetting record, which is registered as optional save data. On
 * load it applies the sound flags to SoundManager. Once Init has been called, it runs a cloud-save
 * countdown every frame. Menu callbacks toggle sound, open a page, send feedback and confirm a
 * save wipe. Getters hand out hero notice tables and boss-intro flags kept in the same record.
 */
using System;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.UI;
using UnityEngine;
using com.spacepuppy.Collections;

namespace TormeRix.Manager
{
	[Serializable]
	public class GameSetting
	{
		public int SAVE_VERSION = 1;

		[Serializable]
		public class HeroNoticesDictionary: SerializableDictionaryBase<string, HeroLogic.NoticeInfo>{}

		[Serializable]
		public class BossIntroDictionary: SerializableDictionaryBase<int, bool>{}

		/// <summary>
		/// JsonUtility writes and reads these public fields, so the save holds exactly these
		/// values.
		/// </summary>
		public bool SFX = true;
		public bool Music = true;
		/// <summary>
		/// Seconds left before the next cloud save. It is saved with the rest of the record, so the
		/// countdown continues across sessions.
		/// </summary>
		public float CloudSaveTime = 0;
		public string OfflineGoldDate = string.Empty;
		public bool SkipSkillEffect = false;
		public long PlayedTime = 0;
		public HeroNoticesDictionary[] HeroNotices;
		public BossIntroDictionary BossIntro;
		public bool RateGame = false;
	}

	public class SettingManager : SingletonMono<SettingManager>, ISaveData
	{
		/// <summary>
		/// Seconds between cloud saves, matching the Time.deltaTime that Update subtracts.
		/// </summary>
		private const float CLOUD_SAVE_TIME = 600;

		GameSetting mData;

		private bool mInited = false;

		public bool IsInit()
		{
			return mInited;
		}

		public void Init()
		{
			mInited = true;
		}

		void Update()
		{
			if (!mInited)
				return;

			mData.CloudSaveTime -= Time.deltaTime;
			// When the device is offline or the cloud manager refuses, TriggerSaveToCloud leaves
			// the timer below zero. The attempt then repeats every frame until one goes through.
			if (mData.CloudSaveTime < 0)
			{
				TriggerSaveToCloud();
			}
		}

		public void TriggerSaveToCloud()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable || !SingletonMono<CloudSaveManager>.instance.CanSaveToCloud())
				return;
			
			mData.CloudSaveTime = CLOUD_SAVE_TIME;
			CloudSaveManager.instance.SaveToCloud();
		}


		public bool RateGame
		{
			get { return mData.RateGame; }
			set { mData.RateGame = true; }
		}

		public void ChangeSFXStatus(params object[] args)
		{
			// Flips the stored flag and passes it to SoundManager, which also stops effects when
			// they are switched off.
			mData.SFX = !mData.SFX;
			SingletonMono<SoundManager>.instance.SetSFXState(mData.SFX);
		}

		public void ChangeMusicStatus(params object[] args)
		{
			mData.Music = !mData.Music;
			SoundManager.instance.SetMusicState(mData.Music);
		}

		public void GoToFacebookPage(params object[] args)
		{
            Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
		}

		public void SendFeedbackMail(params object[] args)
		{
			PopupRating.OpenMailToFeedback();
		}

		public void ClearData(params object[] args)
		{
			PopupBase popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupYesNo", null);
			((PopupYesNo)popup).Init("Are you sure you want to reset save game?\nGame will exist after confirm.", ClearDataConfirm);
		}

		void ClearDataConfirm(bool result)
		{
			// Only a yes answer clears the save and quits the application.
			if (result)
			{
                GameDataManager.instance.ClearSave();
				Application.Quit();
			}
		}

		//GET///////////////////////////////////////////////////////

		public bool IsMusicEnabled()
		{
			return mData.Music;
		}

		public bool IsSFXEnabled()
		{
			return mData.SFX;
		}

		///// SET ///////////////////////////////////////////////////

        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            // An empty string means no save exists. Defaults apply, with a full countdown before
            // the first cloud save.
            if (data == string.Empty)
            {
                mData = new GameSetting();
                mData.CloudSaveTime = CLOUD_SAVE_TIME;
            }
            else
            {
                mData = JsonUtility.FromJson<GameSetting>(data);
            }

            // Makes sure BossIntro is not null before IsBossIntroPlayed or ViewBossIntro read or
            // write it.
            if (mData.BossIntro == null)
                mData.BossIntro = new GameSetting.BossIntroDictionary();
            SingletonMono<SoundManager>.instance.SetSFXState(mData.SFX);
            // Passing false keeps music silent on load, even when it is enabled, until PlayMusic
            // starts it.
            SingletonMono<SoundManager>.instance.SetMusicState(mData.Music, false);
        }

        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterOptionalData("gamesetting", this);
        }

		public void TriggerSave()
		{
			SaveGameManager.instance.Save(false, true);
		}

		public GameSetting.HeroNoticesDictionary GetHeroNoticeInfo(int heroId)
		{
			// Grows the array when it is shorter than the hero count, keeping the notices already
			// stored.
			if (mData.HeroNotices == null || mData.HeroNotices.Length == 0 || mData.HeroNotices.Length < HeroType.MAX)
				Array.Resize(ref mData.HeroNotices, HeroType.MAX);
			
			// heroId must be below HeroType.MAX. Each hero's table is created on first request and
			// kept in the saved array.
			if (mData.HeroNotices[heroId] == null)
				mData.HeroNotices[heroId] = new GameSetting.HeroNoticesDictionary();

			return mData.HeroNotices[heroId];
		}

		public bool IsBossIntroPlayed(int id)
		{
			if (mData.BossIntro.ContainsKey(id))
				return mData.BossIntro[id];

			return false;
		}

		public void ViewBossIntro(int id)
		{
			mData.BossIntro[id] = true;
		}

		public string OfflineGoldDate {
			get{
				return mData.OfflineGoldDate;
			}

			set{
				mData.OfflineGoldDate = value;
			}
		}

		public long PlayedTime {
			get{
				return mData.PlayedTime;
			}
			set{
				mData.PlayedTime = value;
			}
		}
	}
}
