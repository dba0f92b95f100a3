// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (a plain stand-in). Messages (Awake, Start,
// Update...) are found by reflection and sent by UnityStandIn.Engine; coroutines run in UnityStandIn.Coroutines.
using System;
using System.Collections;
using UnityStandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mStarted;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.mTransform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { Engine.SetEnabled(this, value); }
		}

		public bool isActiveAndEnabled { get { return mEnabled && mGameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
	}
}
