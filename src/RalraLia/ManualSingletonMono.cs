using UnityEngine;

namespace RalraLia
{
	// The instance is the object that woke last; null until one has.
	public class ManualSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T instance;

		protected virtual void Awake()
		{
			instance = this as T;
		}
	}
}
