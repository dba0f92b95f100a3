// Stand-in for UnityEngine.Application, Screen and SystemInfo (a plain stand-in). persistentDataPath is
// UnityStandIn.Host.PersistentDataPath; OpenURL prints the URL to standard output; Quit sends OnApplicationQuit.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string p = UnityStandIn.Host.PersistentDataPath;
				if (string.IsNullOrEmpty(p)) p = Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string identifier { get { return "com.standin.game"; } }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			UnityStandIn.Host.Quit();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed here (720 x 1280 pixels, 320 dpi), whereas Unity reports the real
		/// screen or window.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn"; } }
		/// <summary>
		/// This answers true for every format, while Unity answers for the running device's
		/// graphics hardware.
		/// </summary>
		public static bool SupportsTextureFormat(TextureFormat format) { return true; }
	}
}
