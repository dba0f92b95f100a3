using System.Reflection;
using UnityEngine;

namespace RalraLia
{
	/// <summary>
	/// Makes a config table and fills it from JSON of the form { "records": [ ... ] }.
	/// </summary>
	public static class ConfigLoader
	{
		/// <summary>
		/// A new table holding the records of every asset, in order; OnDataLoaded runs after each.
		/// </summary>
		public static void LoadDataConfig<T>(ref T table, params string[] assetPaths) where T : new()
		{
			table = new T();
			foreach (string path in assetPaths)
			{
				Load(table, ResourceManager.Load<TextAsset>(path).text);
			}
		}

		/// <summary>
		/// A new table holding the records of this JSON text.
		/// </summary>
		public static void LoadDataConfigFromString<T>(ref T table, string json) where T : new()
		{
			table = new T();
			Load(table, json);
		}

		private static void Load(object table, string json)
		{
			// Every table is a GConfigDataTable<record type>; the record type is not known here.
			MethodInfo load = table.GetType().GetMethod("LoadFromJson", BindingFlags.Instance | BindingFlags.NonPublic);
			load.Invoke(table, new object[] { json });
		}
	}
}
