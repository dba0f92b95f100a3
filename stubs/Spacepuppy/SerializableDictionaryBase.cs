// Plain stand-in for the spacepuppy serializable dictionary (com.spacepuppy.Collections): a Dictionary that
// JsonUtility saves and loads as two arrays, "_keys" and "_values" (ISerializationCallbackReceiver).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.spacepuppy.Collections
{
	[Serializable]
	public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
	{
		[SerializeField]
		TKey[] _keys;

		[SerializeField]
		TValue[] _values;

		public void OnBeforeSerialize()
		{
			_keys = new TKey[Count];
			_values = new TValue[Count];
			Keys.CopyTo(_keys, 0);
			Values.CopyTo(_values, 0);
		}

		public void OnAfterDeserialize()
		{
			Clear();
			if (_keys != null && _values != null)
			{
				for (int i = 0; i < _keys.Length && i < _values.Length; i++) this[_keys[i]] = _values[i];
			}
			_keys = null;
			_values = null;
		}
	}
}
