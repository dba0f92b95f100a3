using UnityEngine;

namespace RalraLia
{
	// The one component of its kind: the cached one, else the one in the scene, else a new object carrying it.
	public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T mInstance;

		public static T instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = FindObjectOfType<T>();
					if (mInstance == null)
					{
						GameObject obj = new GameObject(typeof(T).Name);
						mInstance = obj.AddComponent<T>();
					}
				}
				return mInstance;
			}
		}
	}
}
