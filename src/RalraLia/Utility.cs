using System;
using UnityEngine;

namespace RalraLia
{
	public static class Utility
	{
		/// <summary>
		/// The folder the game writes its files to, without a closing slash.
		/// </summary>
		public static string GetSavePath()
		{
			return Application.persistentDataPath;
		}

		/// <summary>
		/// This device's id: here, the machine's name.
		/// </summary>
		public static string GetUDID()
		{
			return Environment.MachineName;
		}

		public static bool HasInternet()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		/// <summary>
		/// The value rounded to this many decimal places, e.g. (12.345f, 1) gives 12.3.
		/// </summary>
		public static float NormalizeFloat(float value, int decimals)
		{
			return (float)Math.Round(value, decimals);
		}

		/// <summary>
		/// This machine's local time.
		/// </summary>
		public static DateTime GetCurrentTime()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Today's local date, at midnight.
		/// </summary>
		public static DateTime GetCurrentDate()
		{
			return DateTime.Now.Date;
		}
	}
}
