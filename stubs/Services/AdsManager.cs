// Plain stand-in for the game's rewarded-video ads service (TormeRix.Ads.AdsManager); no ad network is called.
// A video is always available, and a shown video ends as watched on a later frame.
// Compiled with the game (src/Game.csproj), as it derives from RalraLia.SingletonMono.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalraLia;

namespace TormeRix.Ads
{
	public class AdsManager : SingletonMono<AdsManager>
	{
		public enum AdsVideoEndError
		{
			None
		}

		// Told when availability changes; it never does here.
		private List<Action<bool>> mAvailableListeners = new List<Action<bool>>();

		public void RegisterAdsVideoAvaiable(Action<bool> listener)
		{
			mAvailableListeners.Add(listener);
		}

		public void UnregisterAdsVideoAvaiable(Action<bool> listener)
		{
			mAvailableListeners.Remove(listener);
		}

		public bool IsVideoAvaiable()
		{
			return true;
		}

		public void ShowVideo(Action<AdsVideoEndError> onVideoEnd)
		{
			Debug.Log("Ads stand-in: rewarded video shown");
			StartCoroutine(CRVideoEnd(onVideoEnd));
		}

		IEnumerator CRVideoEnd(Action<AdsVideoEndError> onVideoEnd)
		{
			yield return null;
			if (onVideoEnd != null)
			{
				onVideoEnd(AdsVideoEndError.None);
			}
		}
	}
}
