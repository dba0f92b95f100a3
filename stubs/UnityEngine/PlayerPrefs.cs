// Stand-in for UnityEngine.PlayerPrefs (a plain stand-in): one JSON file, playerprefs.json, in
// Application.persistentDataPath. The game only reads it.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> sValues;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (sValues == null)
				{
					sValues = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				}
				return sValues;
			}
		}

		internal static void Reset() { sValues = null; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && (v is long || v is int || v is double) ? System.Convert.ToInt32(v) : defaultValue;
		}
	}
}
