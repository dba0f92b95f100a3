using System.Collections.Generic;
using UnityEngine;

namespace RalraLia
{
	/// <summary>
	/// One pool per prefab: GetObject reuses a returned instance, or makes a new one.
	/// </summary>
	public class ObjectPool
	{
		private static Dictionary<PooledObject, ObjectPool> sPools = new Dictionary<PooledObject, ObjectPool>();

		private PooledObject mPrefab;
		private Stack<PooledObject> mFree = new Stack<PooledObject>();

		public static ObjectPool GetPool(PooledObject prefab)
		{
			ObjectPool pool;
			if (!sPools.TryGetValue(prefab, out pool))
			{
				pool = new ObjectPool();
				pool.mPrefab = prefab;
				sPools[prefab] = pool;
			}
			return pool;
		}

		/// <summary>
		/// An active instance of the prefab.
		/// </summary>
		public PooledObject GetObject()
		{
			PooledObject obj = null;
			// Instances destroyed while in the pool (e.g. with their scene) are dropped.
			while (obj == null && mFree.Count > 0)
			{
				obj = mFree.Pop();
			}
			if (obj == null)
			{
				obj = Object.Instantiate(mPrefab);
				obj.mPool = this;
			}
			obj.gameObject.SetActive(true);
			return obj;
		}

		internal void Return(PooledObject obj)
		{
			if (!mFree.Contains(obj))
			{
				mFree.Push(obj);
			}
		}
	}
}
