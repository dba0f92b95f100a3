// Stand-in for UnityEngine.Input (a plain stand-in). UnityStandIn.Host.QueueTouch queues a screen point; in the
// next frame it is one Began touch and a mouse-button-0 press at that point (the button is released the frame
// after). No keys are ever pressed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27, UpArrow = 273, DownArrow = 274 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static List<Vector2> sQueued = new List<Vector2>();
		static Touch[] sTouches = new Touch[0];
		static bool sDown, sUp, sHeld;

		public static int touchCount { get { return sTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
		public static Touch GetTouch(int index) { return sTouches[index]; }
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && sUp; }
		public static bool GetMouseButton(int button) { return button == 0 && sHeld; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }

		internal static void Queue(Vector2 point) { sQueued.Add(point); }

		internal static void BeginFrame()
		{
			sUp = sHeld;
			sHeld = sDown = sQueued.Count > 0;
			sTouches = new Touch[sQueued.Count];
			for (int i = 0; i < sQueued.Count; i++)
				sTouches[i] = new Touch { fingerId = i, position = sQueued[i], phase = TouchPhase.Began };
			if (sQueued.Count > 0) mousePosition = new Vector3(sQueued[sQueued.Count - 1].x, sQueued[sQueued.Count - 1].y, 0f);
			sQueued.Clear();
		}

		internal static void Reset()
		{
			sQueued.Clear();
			sTouches = new Touch[0];
			sDown = sUp = sHeld = false;
			mousePosition = Vector3.zero;
		}
	}
}
