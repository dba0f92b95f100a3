/*
 * Persistent loading screen that unloads and loads asset bundles, caches their assets, loads build
 * scene 1 additively and animates a progress text meanwhile. StartLoadingState stores the unload,
 * full-load and custom lists in static fields and starts LoadResource. Update raises the shown
 * percent by one per frame up to mMaxPercent, which LoadResource raises in steps of 30, 70, 99 and
 * 100. Other code calls IsInLoadingState to pause while loading.
 */
using AssetBundles;  
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic; 
using UnityEngine.UI;
using System;
using System.Collections;
 
using RalraLia;
using TormeRix.Config;
using TormeRix.Manager;

namespace TormeRix 
{ 

	public class LoadingState : SingletonMono<LoadingState>
	{
		string LoadingTextTemplate = "Loading data";

		public GameObject Canvas;
		public Text LoadingText;
		public GameObject LoadingCamera;
		private int mDotCount;

		private bool mInit;

		private static string[] mLoadFull;
		private static string[] mUnloadFull;
		private static Dictionary<string, string[]> mLoadCustom;
		/// <summary>
		/// Maps a bundle key to its loaded assets: the bundle's allAssets, or for custom entries an
		/// array in the same order as the requested names.
		/// </summary>
		private static Dictionary<string, object> mCache = new Dictionary<string, object>();
		private Dictionary<string, object> mCacheData = new Dictionary<string, object>();
        private static bool mIsInLoading = false;


		// for test waitting by time
		private static float mLoadingTime;
		/// <summary>
		/// The displayed percent creeps toward mMaxPercent, so it reflects the current loading
		/// stage, not measured progress.
		/// </summary>
		private static int mCurrentPercent = 0, mMaxPercent = 100;

        public static bool UseSDVersion = false; 
 

        public static bool IsInLoadingState()
        {
            return mIsInLoading; 
        }

		void Awake()
		{
			// Keeps the loading screen alive across scene loads.
			DontDestroyOnLoad(this);
			LoadingText.text = string.Empty;
			mLoadingTime = 0;

			if (!SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8))
			{

			}

		}

		WaitForEndOfFrame waitTime = new WaitForEndOfFrame();

		// Use this for initialization
		void Start()
		{
            // Turns off Unity logging from here on, including the duplicate-load errors in
            // LoadResource.
            Debug.logger.logEnabled = false;

            // The first load takes all six hero bundles and the common bundle, choosing SD names
            // by the flag at this moment.
            StartLoadingState(null,
				new string[] {
					TapGlobalConfig.AssetBundles_Heroes(0),
					TapGlobalConfig.AssetBundles_Heroes(1),
					TapGlobalConfig.AssetBundles_Heroes(2),
					TapGlobalConfig.AssetBundles_Heroes(3),
					TapGlobalConfig.AssetBundles_Heroes(4),
                    TapGlobalConfig.AssetBundles_Heroes(5), 
                    TapGlobalConfig.AssetBundles_Common,
				}, null);

			mLoadingTime = Time.realtimeSinceStartup;

            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FIRST_PLAY.ToString(), "StepID", "Start");
            Singleton<GooglePlayServiceManager>.instance.Init();
            Singleton<GooglePlayServiceManager>.instance.SignIn((bool success) =>
                {
                    
                });
 
        }

        /// <summary>
        /// Override default unload/load for load data faster
        /// </summary>
        /// <param name="loadCustom"></param>
        public static void ForceUpdateCustomList(Dictionary<string, string[]> loadCustom)
        {
            if (loadCustom == null)
                return;

            if (mLoadCustom == null)
                mLoadCustom = new Dictionary<string, string[]>();

            foreach (string key in loadCustom.Keys)
            {
                mLoadCustom[key] = loadCustom[key]; 
            }
        }

        /// <summary>
        /// A second call while LoadResource is still running starts another coroutine over the same
        /// static lists.
        /// </summary>
        public static void StartLoadingState(string[] unloadFull, string[] loadFull, Dictionary<string, string[]> loadCustom)
		{
			mUnloadFull = unloadFull;
			mLoadFull = loadFull;
			mLoadCustom = loadCustom;
			SingletonMono<LoadingState>.instance.StartCoroutine(SingletonMono<LoadingState>.instance.LoadResource());
		}


		/// <summary>
		/// Static, so the popup warm-up runs only on the first LoadResource.
		/// </summary>
		static bool sHardCodeLoad = true;

		// Update is called once per frame
		void Update()
		{
            if (mIsInLoading == false)
                return;
			// The label depends only on time since loading started: under 1.5 s character, under 3
			// s menu, otherwise effect.
			float diff = Time.realtimeSinceStartup - mLoadingTime;

			if (diff < 1.5f)
			{
				LoadingTextTemplate = "Loading Character Data";
			}
			else if (diff < 3.0f)
			{
				LoadingTextTemplate = "Loading Menu Data";
			}
			else
			{
				LoadingTextTemplate = "Loading Effect Data";
			}

			// At one step per frame, going from 0 to 100 takes at least 100 frames, about 1.7
			// seconds at 60 fps.
			if (mCurrentPercent < mMaxPercent)
				mCurrentPercent++;

			// Dots cycle one, two, three each frame, padded with spaces so the text keeps its
			// width, for example "Loading Menu Data.. 45%".
			switch (mDotCount)
			{
				case 0:
				default:
					LoadingText.text = LoadingTextTemplate + ".  " + mCurrentPercent.ToString() + "%";
					mDotCount = 1;
					break;

				case 1:
					LoadingText.text = LoadingTextTemplate + ".. " + mCurrentPercent.ToString() + "%";
					mDotCount = 2;
					break;

				case 2:
					LoadingText.text = LoadingTextTemplate + "..." + mCurrentPercent.ToString() + "%";
					mDotCount = 0;
					break;
			}
		}

		private IEnumerator LoadResource()
		{
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FIRST_PLAY.ToString(), "StepID", "Loading");
			LoadingCamera.SetActive(true);

            mIsInLoading = true; 
            Canvas.SetActive(true);

            mCurrentPercent = 0;
			mMaxPercent = 30;
			mLoadingTime = Time.realtimeSinceStartup;

			// Nothing is loaded until the asset bundle manifest is available.
			yield return new WaitUntil(() => AssetBundleManager.AssetBundleManifestObject != null);
			{
				// Unloaded bundles are also dropped from the cache so stale assets are not
				// returned.
				if (mUnloadFull != null) {
					for (int i = 0; i < mUnloadFull.Length; i++) {
						mCache.Remove (mUnloadFull [i]);
						AssetBundleManager.UnloadAssetBundle (mUnloadFull [i]);
					}
				}
				System.GC.Collect ();
				yield return waitTime;

				// Load 
					if (mLoadFull != null) {
						for (int i = 0; i < mLoadFull.Length; i++) {
						// Already downloaded bundles are skipped; the wait after this loop covers
						// the rest.
						if (AssetBundleManager.IsAssetBundleDownloaded (mLoadFull [i]))
							continue;
							AssetBundleManager.LoadAssetBundle (mLoadFull [i]);
						}
					}

				yield return new WaitUntil (() => !AssetBundleManager.IsDownloading ());

				if (mLoadFull != null) {
						for (int i = 0; i < mLoadFull.Length; i++) {
						// A duplicate key is only logged; the assignment below overwrites the
						// earlier entry.
						if (mCache.ContainsKey (mLoadFull [i]))
							Debug.LogError ("Loading data is duplicate for " + mLoadFull [i] + " package");

						AssetBundleRequest request = AssetBundleManager.LoadFullAssetAync (mLoadFull [i]);

						// A null request leaves that bundle out of the cache.
						if (request == null)
							continue;

						yield return new WaitUntil (() => request.isDone);

						mCache [mLoadFull [i]] = request.allAssets;
						mMaxPercent = 70;
					}
				}
					

				mMaxPercent = 99;

				// The gameplay scene is loaded additively only once; later loads leave it as it
				// is.
				if (!SceneManager.GetSceneByBuildIndex(1).isLoaded)
				{
					AsyncOperation asyn = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
					asyn.allowSceneActivation = true;
					while (!asyn.isDone)
					{
						yield return waitTime;
					}
				}
			}


			yield return waitTime;
			yield return waitTime;

			// Custom bundles are downloaded even when their name list is empty; only the caching
			// step below skips those keys.
			if (mLoadCustom != null) {
				foreach (string packageKey in mLoadCustom.Keys) {
					if (AssetBundleManager.IsAssetBundleDownloaded (packageKey))
						continue; 
					AssetBundleManager.LoadAssetBundle (packageKey);
				}
			}

			yield return new WaitUntil(() => !AssetBundleManager.IsDownloading()); 

			if (mLoadCustom != null) {
				foreach (string packageKey in mLoadCustom.Keys) {
					string[] loadAssetNames = mLoadCustom [packageKey];
					if (loadAssetNames == null || loadAssetNames.Length == 0)
						continue;

					if (mCache.ContainsKey (packageKey))
						Debug.LogError  ("Loading data is duplicate for " + packageKey + " package");

					object[] cacheObject = new object[mLoadCustom [packageKey].Length];
					for (int i = 0; i < loadAssetNames.Length; i++) {
                        // Each custom asset is loaded by name through ResourceManager, keeping the
                        // array aligned with the requested names.
                        cacheObject[i] = ResourceManager.Load<UnityEngine.Object>(loadAssetNames[i]); 
					}
					mCache [packageKey] = cacheObject;
				}
			}

			// Opening and closing these popups once, a frame apart, preloads them during the first
			// load.
			if (LoadingState.sHardCodeLoad == true) {
				LoadingState.sHardCodeLoad = false;
			    GameObject warmUpPopup = SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo", null).gameObject;
				yield return waitTime;
				SingletonMono<PopUpManager>.instance.PopPopup (false);

			    warmUpPopup = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null).gameObject;
				yield return waitTime;
				SingletonMono<PopUpManager>.instance.PopPopup (false);
			}

            // Reset Timer
            mMaxPercent = 100;
			// Loading ends only when more than a second has passed since LoadResource started and
			// the shown percent has reached 100.
			yield return new WaitUntil(() => Time.realtimeSinceStartup - mLoadingTime > 1 && mCurrentPercent == 100);

            // Clearing this lets GameplayState.Update resume and stops the text animation here.
            mIsInLoading = false;
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FIRST_PLAY.ToString(), "StepID", "InGame");

            LoadingCamera.SetActive(false);
            Canvas.SetActive(false);
        }
	}


} 
