/*
 * Plays looping background music and one-shot sound effects through two audio sources that Awake
 * creates, one on this object for music and one on a child object for effects. Two enable flags
 * gate the play calls, and switching a channel off also stops whatever it is playing. Awake must
 * run before any other call, since every method works through the sources it creates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalraLia
{
    public class SoundManager : SingletonMono<SoundManager>
	{		
		public enum SOUND_MUSIC {
			NORMAL = 0,
			BOSS,
			NUM
		};

		public enum SOUND_SFX {
			ENEMY_HITTED = 0,
			NUM
		};

		public AudioClip[] Music;

		private AudioSource mMusicHandler;
		private AudioSource mSFXHandler;

		bool mSFXEnable = true;
		bool mMusicEnable = true;

        public int MaxSFX = 10;

		Dictionary<string, AudioClip> SFX = new Dictionary<string, AudioClip>();

		void Awake () 
		{
			mMusicHandler = gameObject.AddComponent<AudioSource>();
            mMusicHandler.playOnAwake = false;
            // Music must hold at least one clip here. The NORMAL track at index 0 is loaded in
            // advance so SetMusicState can resume music before PlayMusic has ever been called.
            mMusicHandler.clip = Music[0];
			mMusicHandler.loop = true;

			GameObject sfxHandler = new GameObject();
			sfxHandler.transform.parent = transform;
            
			mSFXHandler = sfxHandler.AddComponent<AudioSource>();
			mSFXHandler.loop = false;
			mSFXHandler.volume = .5f;
		}

		public void SetSFXState(bool enable)
		{
			mSFXEnable = enable;

			if (!enable)
			{
				StopSFX();
			}
		}

		/// <summary>
		/// With resume false, re-enabling only sets the flag and does not start playback.
		/// SettingManager passes false when it loads settings.
		/// </summary>
		public void SetMusicState(bool enable, bool resume = true)
		{
            
			mMusicEnable = enable;

			if (!enable)
			{
				StopMusic();
			}
			else
			{
				if (!mMusicHandler.isPlaying && resume)
				{
					mMusicHandler.Play(); 
				}
			}
		}

		public void PlayMusic(SOUND_MUSIC music = SOUND_MUSIC.NORMAL)
		{
            if (!mMusicEnable)
				return;

            // A different clip is stopped before the swap. Asking for the clip that is already
            // playing leaves it running from its current position.
            if(Music[(int)music] != mMusicHandler.clip)
            {
                mMusicHandler.Stop();
                mMusicHandler.clip = Music[(int)music];
            }

            if (!mMusicHandler.isPlaying)
                mMusicHandler.Play();
  		}

		public void StopMusic()
		{
			if (mMusicHandler.isPlaying)
				mMusicHandler.Stop();
		}

		public void PlaySFX(string sfx_path)
		{
			if (!mSFXEnable)
				return;

			// Each path is loaded once through ResourceManager and cached, so later calls with the
			// same path reuse the clip.
			if (!SFX.ContainsKey(sfx_path))
			{
				SFX[sfx_path] = ResourceManager.Load<AudioClip>(sfx_path);
			}

			mSFXHandler.PlayOneShot(SFX[sfx_path]);
		}

		public void StopSFX()
		{
			if (mSFXHandler.isPlaying)
				mSFXHandler.Stop();
		}
	}
}
