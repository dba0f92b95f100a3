using UnityEngine;

namespace RalraLia
{
	/// <summary>
	/// An object handed out by an ObjectPool; ReturnToPool hides it and keeps it for the next GetObject.
	/// </summary>
	public class PooledObject : MonoBehaviour
	{
		internal ObjectPool mPool;

		public void ReturnToPool()
		{
			gameObject.SetActive(false);
			if (mPool != null)
			{
				mPool.Return(this);
			}
		}
	}
}
