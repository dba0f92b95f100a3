// Stand-in for UnityEngine.GameObject (a plain stand-in). Holds its components and active state; messages and
// lifetime are driven by UnityStandIn.Engine.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		internal bool mTemplate;      // a prefab template: not in the scene, gets no messages
		internal bool mDontDestroy;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mTemplate = Engine.CreatingTemplate;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Engine.Register(this);
			if (components != null)
				foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
					if (!t.mGameObject.mActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value) { Engine.SetActive(this, value); }

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T), true); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType, true); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
				if (c is T t && !c.mDestroyed) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return mTransform.InChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mTransform.InChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mTransform.AllInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mTransform.AllInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mTransform.InParent<T>(); }

		public static GameObject Find(string name) { return Engine.FindGameObject(name); }
	}
}
