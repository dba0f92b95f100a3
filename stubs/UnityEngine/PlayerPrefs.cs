// Stand-in for UnityEngine.PlayerPrefs (a plain stand-in): one JSON file, playerprefs.json, in
// Application.persistentDataPath, written on every change.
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

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && (v is long || v is int || v is double) ? System.Convert.ToInt32(v) : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Values.TryGetValue(key, out v) && (v is long || v is int || v is double || v is float) ? System.Convert.ToSingle(v) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}
}
