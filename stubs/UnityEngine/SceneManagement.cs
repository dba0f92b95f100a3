// Stand-in for UnityEngine.SceneManagement (a plain stand-in): loading a build index calls what
// UnityStandIn.Host.RegisterScene registered for it. LoadSceneMode.Single first destroys every root object not kept
// by DontDestroyOnLoad. LoadSceneAsync loads on the next frame (not before allowSceneActivation is true).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int mIndex;
		public int buildIndex { get { return mIndex; } }
		public bool isLoaded { get { return SceneManager.sLoaded.Contains(mIndex); } }
	}

	public static class SceneManager
	{
		internal static Dictionary<int, Action> sBuilders = new Dictionary<int, Action>();
		internal static List<int> sLoaded = new List<int>();
		static List<KeyValuePair<int, AsyncOperation>> sPending = new List<KeyValuePair<int, AsyncOperation>>();
		static List<LoadSceneMode> sPendingModes = new List<LoadSceneMode>();
		static int sActive = -1;

		/// <summary>
		/// Any build index gives a Scene here, loaded or not, while Unity returns an invalid Scene
		/// for one that is not loaded.
		/// </summary>
		public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene { mIndex = buildIndex }; }
		public static Scene GetSceneAt(int index) { return new Scene { mIndex = sLoaded[index] }; }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			sActive = scene.mIndex;
			return true;
		}

		/// <summary>
		/// LoadScene destroys the old scene and runs the registered builder before returning in
		/// this stub, while Unity completes a LoadScene call on the next frame.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Load(sceneBuildIndex, mode); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			sPending.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, op));
			sPendingModes.Add(mode);
			return op;
		}

		static void Load(int index, LoadSceneMode mode)
		{
			Action build;
			if (!sBuilders.TryGetValue(index, out build)) throw new ArgumentException("Scene with build index " + index + " is not registered");
			if (mode == LoadSceneMode.Single)
			{
				Engine.DestroyScene();
				sLoaded.Clear();
			}
			sLoaded.Remove(index);
			sLoaded.Add(index);
			if (mode == LoadSceneMode.Single || sActive < 0) sActive = index;
			Time.timeSinceLevelLoad = 0f;
			build();
		}

		// called by Host.Frame at the start of a frame
		internal static void ProcessPending()
		{
			for (int i = 0; i < sPending.Count; i++)
			{
				AsyncOperation op = sPending[i].Value;
				if (!op.allowSceneActivation) { op.mProgress = 0.9f; continue; }
				int index = sPending[i].Key;
				LoadSceneMode mode = sPendingModes[i];
				sPending.RemoveAt(i);
				sPendingModes.RemoveAt(i);
				i--;
				Load(index, mode);
				op.mProgress = 1f;
				op.mDone = true;
			}
		}

		internal static void Reset()
		{
			sBuilders.Clear();
			sLoaded.Clear();
			sPending.Clear();
			sPendingModes.Clear();
			sActive = -1;
		}
	}
}
