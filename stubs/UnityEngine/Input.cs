// Stand-in for UnityEngine.Input (a plain stand-in). UnityStandIn.Host.QueueTouch queues a screen point; in the
// next frame it is one Began touch and a mouse-button-0 press at that point. UnityStandIn.Host.QueueKey queues a
// key: in the next frame GetKeyDown answers true for it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static List<Vector2> sQueued = new List<Vector2>();
		static List<KeyCode> sQueuedKeys = new List<KeyCode>(), sKeysDown = new List<KeyCode>();
		static Touch[] sTouches = new Touch[0];
		static bool sDown;

		public static int touchCount { get { return sTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
		public static Touch GetTouch(int index) { return sTouches[index]; }
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sDown; }
		public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }

		internal static void Queue(Vector2 point) { sQueued.Add(point); }
		internal static void Queue(KeyCode key) { sQueuedKeys.Add(key); }

		internal static void BeginFrame()
		{
			sDown = sQueued.Count > 0;
			sKeysDown = sQueuedKeys;
			sQueuedKeys = new List<KeyCode>();
			sTouches = new Touch[sQueued.Count];
			for (int i = 0; i < sQueued.Count; i++)
				sTouches[i] = new Touch { fingerId = i, position = sQueued[i], phase = TouchPhase.Began };
			if (sQueued.Count > 0) mousePosition = new Vector3(sQueued[sQueued.Count - 1].x, sQueued[sQueued.Count - 1].y, 0f);
			sQueued.Clear();
		}

		internal static void Reset()
		{
			sQueued.Clear();
			sQueuedKeys.Clear();
			sKeysDown.Clear();
			sTouches = new Touch[0];
			sDown = false;
			mousePosition = Vector3.zero;
		}
	}
}
