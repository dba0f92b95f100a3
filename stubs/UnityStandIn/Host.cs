// The host of the plain Unity stand-in: it plays Unity's part for play/ and the tests. It registers scenes by
// build index, runs frames of 1/30 s, queues touches and keys, and sends the application messages.
// Frame order: queued input, pending async scene loads, Start (for components not started yet), Update,
// coroutines, the Tick event, LateUpdate, WaitForEndOfFrame coroutines, then the Destroys of the frame.
// An exception thrown by a message or a coroutine is logged to standard error and the frame goes on.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
	public static class Host
	{
		const float FrameTime = 1f / 30f;

		public static event Action Tick;

		// null until set: Application.persistentDataPath then answers the PersistentData folder beside the assembly
		public static string PersistentDataPath { get; set; }
		public static string AssetsRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

		public static void RegisterScene(int buildIndex, Action build) { SceneManager.sBuilders[buildIndex] = build; }

		public static void Frame()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			Guard(SceneManager.ProcessPending);
			Engine.StartPass();
			Engine.UpdatePass("Update");
			Coroutines.StepAll(false);
			if (Tick != null)
			{
				foreach (Action a in Tick.GetInvocationList()) Guard(a);
			}
			Engine.UpdatePass("LateUpdate");
			Coroutines.StepAll(true);
			Engine.ProcessDestroys();
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void QueueTouch(Vector2 screenPoint) { Input.Queue(screenPoint); }
		public static void QueueKey(KeyCode key) { Input.Queue(key); }

		/// <summary>Runs the action on the Tick of a later frame, as the services answer.</summary>
		public static void Later(Action action)
		{
			int frame = Time.frameCount;
			Action tick = null;
			tick = () =>
			{
				if (Time.frameCount == frame)
					return;
				Tick -= tick;
				action();
			};
			Tick += tick;
		}

		public static void Quit() { HasQuit = true; Engine.Broadcast("OnApplicationQuit", null); }

		/// <summary>Sends the app to the background and back, as the home key and a return do.</summary>
		public static void Pause()
		{
			Engine.Broadcast("OnApplicationFocus", false);
			Engine.Broadcast("OnApplicationPause", true);
			Engine.Broadcast("OnApplicationPause", false);
			Engine.Broadcast("OnApplicationFocus", true);
		}

		/// <summary>True once the game has quit (Application.Quit or Quit): the host stops running frames.</summary>
		public static bool HasQuit { get; private set; }

		public static void Reset()
		{
			Engine.Clear();
			HasQuit = false;
			Coroutines.Clear();
			SceneManager.Reset();
			AssetStore.Clear();
			Input.Reset();
			PlayerPrefs.Reset();
			Time.Reset();
		}

		public static List<GameObject> AllObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.sObjects)
				if (!go.mDestroyed) list.Add(go);
			return list;
		}
	}
}
