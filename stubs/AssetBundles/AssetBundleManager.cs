// Plain stand-in for the asset bundle loader (AssetBundles.AssetBundleManager) and Unity's AssetBundleRequest and
// AssetBundleManifest. There are no bundles here: the assets are the files under Assets/Resources_Asset/, read by
// path when asked for. A bundle "loads" on a later frame (it is then counted as downloaded until unloaded), and
// a full-bundle request is done on a later frame with no assets in it (the game only caches that list).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager
	{
		static readonly AssetBundleManifest sManifest = new AssetBundleManifest();
		static readonly HashSet<string> sLoaded = new HashSet<string>();
		static readonly Dictionary<string, int> sDownloading = new Dictionary<string, int>();
		static readonly List<KeyValuePair<AssetBundleRequest, int>> sRequests = new List<KeyValuePair<AssetBundleRequest, int>>();

		public static AssetBundleManifest AssetBundleManifestObject
		{
			get { return sManifest; }
		}

		public static void LoadAssetBundle(string assetBundleName)
		{
			if (sLoaded.Contains(assetBundleName)) return;
			if (!sDownloading.ContainsKey(assetBundleName)) sDownloading[assetBundleName] = Time.frameCount;
			Hook();
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			sLoaded.Remove(assetBundleName);
			sDownloading.Remove(assetBundleName);
		}

		public static bool IsAssetBundleDownloaded(string assetBundleName)
		{
			return sLoaded.Contains(assetBundleName);
		}

		public static bool IsDownloading()
		{
			return sDownloading.Count > 0;
		}

		public static AssetBundleRequest LoadFullAssetAync(string assetBundleName)
		{
			AssetBundleRequest request = new AssetBundleRequest(new UnityEngine.Object[0]);
			sRequests.Add(new KeyValuePair<AssetBundleRequest, int>(request, Time.frameCount));
			Hook();
			return request;
		}

		static void Hook()
		{
			UnityStandIn.Host.Tick -= Tick;
			UnityStandIn.Host.Tick += Tick;
		}

		static void Tick()
		{
			foreach (KeyValuePair<string, int> d in new List<KeyValuePair<string, int>>(sDownloading))
			{
				if (d.Value == Time.frameCount) continue;
				sLoaded.Add(d.Key);
				sDownloading.Remove(d.Key);
			}
			foreach (KeyValuePair<AssetBundleRequest, int> r in sRequests)
				if (r.Value != Time.frameCount) r.Key.mDone = true;
			sRequests.RemoveAll(r => r.Key.isDone);
		}
	}
}

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object[] mAllAssets;

		internal AssetBundleRequest(Object[] allAssets)
		{
			mAllAssets = allAssets;
		}

		public Object[] allAssets
		{
			get { return mAllAssets; }
		}
	}

	public class AssetBundleManifest : Object
	{
	}
}
