using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace RalraLia
{
	/// <summary>
	/// A table of config records read from JSON files of the form { "records": [ ... ] } by
	/// ConfigLoader. Subclasses build their indices in OnDataLoaded, which runs after every load.
	/// </summary>
	public class GConfigDataTable<T>
	{
		[Serializable]
		private class RecordList
		{
			public List<T> records = new List<T>();
		}

		protected List<T> records = new List<T>();

		// Field name -> Dictionary<K, List<T>> of the records by that field's value.
		private Dictionary<string, object> mIndices = new Dictionary<string, object>();

		public GConfigDataTable(string name)
		{
		}

		// Appends the records of one JSON text, then lets the table rebuild its indices.
		// ConfigLoader calls it.
		internal void LoadFromJson(string json)
		{
			RecordList list = JsonUtility.FromJson<RecordList>(json);
			if (list != null && list.records != null)
			{
				records.AddRange(list.records);
			}
			OnDataLoaded();
		}

		protected virtual void OnDataLoaded()
		{
		}

		protected void RebuildIndexField<K>(string fieldName)
		{
			FieldInfo field = typeof(T).GetField(fieldName);
			Dictionary<K, List<T>> index = new Dictionary<K, List<T>>();
			foreach (T record in records)
			{
				object key = field.GetValue(record);
				if (key == null)
				{
					continue;
				}
				List<T> list;
				if (!index.TryGetValue((K)key, out list))
				{
					list = new List<T>();
					index[(K)key] = list;
				}
				list.Add(record);
			}
			mIndices[fieldName] = index;
		}

		/// <summary>
		/// The first record whose field has this value, or null.
		/// </summary>
		protected T FindRecordByIndex<K>(string fieldName, K value)
		{
			List<T> list = FindRecordsByIndex<K>(fieldName, value);
			return list.Count > 0 ? list[0] : default(T);
		}

		/// <summary>
		/// Every record whose field has this value, in file order; empty when there is none.
		/// </summary>
		protected List<T> FindRecordsByIndex<K>(string fieldName, K value)
		{
			object index;
			List<T> list;
			if (value != null && mIndices.TryGetValue(fieldName, out index) && ((Dictionary<K, List<T>>)index).TryGetValue(value, out list))
			{
				return list;
			}
			return new List<T>();
		}
	}
}
