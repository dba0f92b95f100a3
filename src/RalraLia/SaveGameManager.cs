using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace RalraLia
{
	/// <summary>
	/// Keeps the registered save data in two files under the save path: the mandatory file (game
	/// progress, the one copied to the cloud) and the optional file (settings). Each file is a JSON
	/// dictionary of key -> the JSON of that object's GetData().
	/// </summary>
	public class SaveGameManager : Singleton<SaveGameManager>
	{
		public class LoadGameDictionary : Dictionary<string, string>
		{
		}

		private const string MANDATORY_FILE = "/mandatory.json";
		private const string OPTIONAL_FILE = "/optional.json";

		private Dictionary<string, ISaveData> mMandatoryData = new Dictionary<string, ISaveData>();
		private Dictionary<string, ISaveData> mOptionalData = new Dictionary<string, ISaveData>();
		private bool mDeleted;

		public void RegisterMandatoryData(string key, ISaveData data)
		{
			mMandatoryData[key] = data;
		}

		public void RegisterOptionalData(string key, ISaveData data)
		{
			mOptionalData[key] = data;
		}

		/// <summary>
		/// Hands every registered object its saved JSON, or an empty string when the file or its key
		/// is absent (the managers test for string.Empty to start afresh).
		/// </summary>
		public void Load()
		{
			byte[] data = null;
			LoadMandatoryFile(ref data);
			SetAll(mMandatoryData, ParseData(data));
			SetAll(mOptionalData, ParseData(ReadFile(OPTIONAL_FILE)));
		}

		public void Save()
		{
			Save(true, true);
		}

		public void Save(bool mandatory, bool optional)
		{
			// After DeleteAll, or once the cloud copy has replaced the mandatory file, the game quits:
			// the quit's save must not write the old game back.
			if (mDeleted || Singleton<GooglePlayServiceManager>.instance.OnLoadFromCloud)
			{
				return;
			}
			if (mandatory)
			{
				SaveToMandatoryFile(Encode(mMandatoryData));
			}
			if (optional)
			{
				File.WriteAllBytes(Utility.GetSavePath() + OPTIONAL_FILE, Encode(mOptionalData));
			}
		}

		public void DeleteAll()
		{
			mDeleted = true;
			File.Delete(Utility.GetSavePath() + MANDATORY_FILE);
			File.Delete(Utility.GetSavePath() + OPTIONAL_FILE);
		}

		/// <summary>
		/// The dictionary held in a save file's bytes; null for no bytes or bytes that are no save.
		/// </summary>
		public LoadGameDictionary ParseData(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return null;
			}
			try
			{
				return JsonConvert.DeserializeObject<LoadGameDictionary>(Encoding.UTF8.GetString(data));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// The mandatory file's bytes, or null when there is none.
		/// </summary>
		public void LoadMandatoryFile(ref byte[] data)
		{
			data = ReadFile(MANDATORY_FILE);
		}

		public void SaveToMandatoryFile(byte[] data)
		{
			File.WriteAllBytes(Utility.GetSavePath() + MANDATORY_FILE, data);
		}

		private static byte[] ReadFile(string fileName)
		{
			string path = Utility.GetSavePath() + fileName;
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		private static byte[] Encode(Dictionary<string, ISaveData> saveData)
		{
			LoadGameDictionary dictionary = new LoadGameDictionary();
			foreach (var pair in saveData)
			{
				dictionary[pair.Key] = JsonUtility.ToJson(pair.Value.GetData());
			}
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dictionary, Formatting.Indented));
		}

		private static void SetAll(Dictionary<string, ISaveData> saveData, LoadGameDictionary loaded)
		{
			foreach (var pair in saveData)
			{
				string json;
				if (loaded == null || !loaded.TryGetValue(pair.Key, out json))
				{
					json = string.Empty;
				}
				pair.Value.SetData(json);
			}
		}
	}
}
