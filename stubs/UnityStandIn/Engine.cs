// Part of the plain Unity stand-in: the object registry, messages (found by reflection), activation, Destroy and
// Instantiate (a deep copy of the object tree; fields pointing inside the copied tree are remapped to the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	internal static class Engine
	{
		internal static bool CreatingTemplate;
		internal static List<GameObject> sObjects = new List<GameObject>();
		static List<Object> sPendingDestroy = new List<Object>();
		static List<KeyValuePair<Object, float>> sDelayedDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

		internal static void Register(GameObject go)
		{
			if (!go.mTemplate) sObjects.Add(go);
		}

		internal static void Clear()
		{
			// destroyed as on quitting: OnDisable/OnDestroy run, so static hooks are let go
			foreach (GameObject go in sObjects.ToArray())
				if (Object.IsAlive(go) && go.mTransform.mParent == null) DoDestroy(go);
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents) c.mDestroyed = true;
			}
			sObjects.Clear();
			sPendingDestroy.Clear();
			sDelayedDestroy.Clear();
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + type.Assembly.GetName().Name + ":" + name;
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
				}
				if (found != null) break;
			}
			sMethods[key] = found;
			return found;
		}

		internal static void Send(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return;
			object result;
			try
			{
				result = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			// Any message that returns an IEnumerator starts a coroutine here, Awake and Update
			// included, while Unity runs only some messages, such as Start, as coroutines.
			if (result is IEnumerator routine && c != null && c.gameObject.activeInHierarchy)
				Coroutines.Start((MonoBehaviour)c, routine);
		}

		static void AwakeAndEnable(Component c)
		{
			if (!c.mAwoken)
			{
				c.mAwoken = true;
				Send(c, "Awake");
			}
			if (c is Behaviour b && b.mEnabled && !c.mDestroyed && c.gameObject.activeInHierarchy)
				Send(c, "OnEnable");
		}

		// ---- components ----

		static bool IsUiType(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine.UI") return true;
			return false;
		}

		internal static RectTransform EnsureRect(GameObject go)
		{
			if (go.mTransform is RectTransform rt) return rt;
			Transform old = go.mTransform;
			RectTransform r = new RectTransform();
			r.mGameObject = go;
			r.CopyLocalFrom(old);
			r.mParent = old.mParent;
			if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = r;
			r.mChildren = old.mChildren;
			foreach (Transform c in r.mChildren) c.mParent = r;
			go.mComponents[go.mComponents.IndexOf(old)] = r;
			go.mTransform = r;
			old.mDestroyed = true;
			return r;
		}

		internal static Component AddComponent(GameObject go, Type type, bool fillDefaults)
		{
			if (type == typeof(RectTransform)) return EnsureRect(go);
			if (type == typeof(Transform)) return go.mTransform;
			if (IsUiType(type)) EnsureRect(go);
			// No [RequireComponent] dependency is added and no [DisallowMultipleComponent] check
			// is made in this method, while Unity adds required components first and refuses a
			// second disallowed one.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = go;
			go.mComponents.Add(c);
			if (fillDefaults) Defaults.Fill(c);
			if (!go.mTemplate && go.activeInHierarchy) AwakeAndEnable(c);
			return c;
		}

		// ---- activation ----

		static void CollectActive(Transform t, List<GameObject> list)
		{
			if (!t.mGameObject.mActiveSelf) return;
			list.Add(t.mGameObject);
			foreach (Transform c in t.mChildren.ToArray()) CollectActive(c, list);
		}

		static void HierarchyActiveChanged(GameObject go, bool now)
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(go);
			foreach (Transform c in go.mTransform.mChildren.ToArray()) CollectActive(c, list);
			foreach (GameObject g in list)
			{
				foreach (Component c in g.mComponents.ToArray())
				{
					if (c.mDestroyed) continue;
					if (now)
					{
						if (g.activeInHierarchy) AwakeAndEnable(c);
					}
					else
					{
						if (c is Behaviour b && b.mEnabled && c.mAwoken) Send(c, "OnDisable");
						if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
					}
				}
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.mActiveSelf == value) return;
			bool was = go.activeInHierarchy;
			go.mActiveSelf = value;
			if (go.mTemplate || go.mDestroyed) return;
			bool now = go.activeInHierarchy;
			if (was != now) HierarchyActiveChanged(go, now);
		}

		internal static void ParentChanged(GameObject go, bool wasActive)
		{
			if (go.mTemplate || go.mDestroyed) return;
			bool now = go.activeInHierarchy;
			if (wasActive != now) HierarchyActiveChanged(go, now);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.mEnabled == value) return;
			b.mEnabled = value;
			GameObject go = b.gameObject;
			if (go == null || go.mTemplate || !go.activeInHierarchy) return;
			if (!b.mAwoken) { AwakeAndEnable(b); return; }
			Send(b, value ? "OnEnable" : "OnDisable");
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, bool immediate)
		{
			if (!Object.IsAlive(obj)) return;
			if (immediate) { DoDestroy(obj); return; }
			if (!sPendingDestroy.Contains(obj)) sPendingDestroy.Add(obj);
		}

		internal static void DestroyDelayed(Object obj, float t)
		{
			sDelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void ProcessDestroys()
		{
			for (int i = sDelayedDestroy.Count - 1; i >= 0; i--)
			{
				if (sDelayedDestroy[i].Value <= Time.time)
				{
					Destroy(sDelayedDestroy[i].Key, false);
					sDelayedDestroy.RemoveAt(i);
				}
			}
			while (sPendingDestroy.Count > 0)
			{
				Object[] list = sPendingDestroy.ToArray();
				sPendingDestroy.Clear();
				foreach (Object o in list) DoDestroy(o);
			}
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.mDestroyed) return;
			if (active && c is Behaviour b && b.mEnabled && c.mAwoken) Send(c, "OnDisable");
			if (c.mAwoken) Send(c, "OnDestroy");
			if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			c.mDestroyed = true;
		}

		static void DoDestroy(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go)
			{
				List<Transform> all = new List<Transform>();
				go.mTransform.Collect(all, true);
				foreach (Transform t in all)
				{
					bool active = !t.mGameObject.mTemplate && t.mGameObject.activeInHierarchy;
					foreach (Component c in t.mGameObject.mComponents.ToArray()) DestroyComponent(c, active);
				}
				foreach (Transform t in all)
				{
					t.mGameObject.mDestroyed = true;
					sObjects.Remove(t.mGameObject);
				}
				if (go.mTransform.mParent != null) go.mTransform.mParent.mChildren.Remove(go.mTransform);
				go.mTransform.mParent = null;
			}
			else if (obj is Component c)
			{
				// Destroying a Transform is silently ignored here, while Unity refuses it with a
				// logged error.
				if (c is Transform) return;
				DestroyComponent(c, !c.gameObject.mTemplate && c.gameObject.activeInHierarchy);
				c.gameObject.mComponents.Remove(c);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child marks its root object as kept here, while Unity applies DontDestroyOnLoad
			// only to root objects and warns when it is given a child.
			if (go != null) go.mTransform.root.gameObject.mDontDestroy = true;
		}

		// scene unload (LoadSceneMode.Single): every root object not kept by DontDestroyOnLoad
		internal static void DestroyScene()
		{
			foreach (GameObject go in sObjects.ToArray())
				if (Object.IsAlive(go) && go.mTransform.mParent == null && !go.mDontDestroy) DoDestroy(go);
		}

		// ---- finding ----

		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in sObjects.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { result.Add(go); continue; }
				foreach (Component c in go.mComponents)
					if (!c.mDestroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}

		internal static GameObject FindGameObject(string name)
		{
			// A leading slash is only stripped, so "/Name" also matches an object below a root,
			// while in Unity it matches root objects only.
			if (name.StartsWith("/")) name = name.Substring(1);
			int slash = name.IndexOf('/');
			string first = slash < 0 ? name : name.Substring(0, slash);
			foreach (GameObject go in sObjects)
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (slash < 0) { if (go.name == name) return go; continue; }
				if (go.mTransform.mParent == null && go.name == first)
				{
					Transform t = go.mTransform.Find(name.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		// ---- frame passes ----

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sObjects.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents)
					if (c is MonoBehaviour mb && !c.mDestroyed) list.Add(mb);
			}
			return list;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.mDestroyed && mb.mEnabled && mb.mAwoken && mb.gameObject.activeInHierarchy;
		}

		internal static void StartPass()
		{
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in LiveBehaviours())
				{
					if (mb.mStarted || !Runs(mb)) continue;
					mb.mStarted = true;
					any = true;
					Send(mb, "Start");
				}
				if (!any) break;
			}
		}

		internal static void UpdatePass(string message)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.mStarted && Runs(mb)) Send(mb, message);
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.mAwoken && !mb.mDestroyed) Send(mb, message, arg);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				Object copy = (Object)original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			bool saved = CreatingTemplate;
			CreatingTemplate = false;
			GameObject root;
			try { root = CloneTree(srcRoot, null, map, pairs); }
			finally { CreatingTemplate = saved; }
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			root.name = srcRoot.name + "(Clone)";
			Transform rt = root.mTransform;
			if (parent != null)
			{
				rt.mParent = parent;
				parent.mChildren.Add(rt);
				// With worldStays only the world position is kept and rotation and scale stay
				// local, while Unity keeps the world rotation and scale as well.
				if (worldStays) rt.position = srcRoot.mTransform.position;
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			if (root.activeInHierarchy) HierarchyActiveChanged(root, true);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.mActiveSelf = src.mActiveSelf;
			go.tag = src.tag;
			if (src.mTransform is RectTransform) EnsureRect(go);
			go.mTransform.CopyLocalFrom(src.mTransform);
			if (parent != null)
			{
				go.mTransform.mParent = parent;
				parent.mChildren.Add(go.mTransform);
			}
			map[src] = go;
			map[src.mTransform] = go.mTransform;
			pairs.Add(new KeyValuePair<Component, Component>(src.mTransform, go.mTransform));
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.mGameObject = go;
				if (c is Behaviour b) ((Behaviour)n).mEnabled = b.mEnabled;
				go.mComponents.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.mTransform.mChildren)
				CloneTree(child.mGameObject, go.mTransform, map, pairs);
			return go;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Transform) || t == typeof(Object) || t == typeof(object);
		}

		// the game's own classes: only the fields Unity serialises are copied (the rest keep the new object's
		// initial values); the stand-ins' own classes keep their state in private fields: all are copied
		static bool Copies(FieldInfo f)
		{
			if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return true;
			return Defaults.IsSerialized(f) && IsUnityCopyable(f.FieldType);
		}

		static bool IsUnityCopyable(Type t)
		{
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return IsUnityCopyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsUnityCopyable(t.GetGenericArguments()[0]);
			return UnityContractResolver.IsSerializableType(t);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value;
					// The components' own ISerializationCallbackReceiver callbacks are not called
					// here, only those of nested data objects in TryCopy, while Unity calls them
					// on the copied components too.
					if (Copies(f) && TryCopy(f.GetValue(src), map, out value)) f.SetValue(dst, value);
				}
			}
		}

		internal static bool IsDataClass(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace == "UnityEngine.Events") return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsSerializable;
		}

		// a copy of a field value: Objects remapped, arrays/lists/[Serializable] classes copied deep; false = keep the new object's own value
		static bool TryCopy(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			// A null field stays null in the copy, while Unity's serializer gives a null string
			// field an empty string and a null array, list or serializable class field a new empty
			// one.
			if (v == null) return true;
			Type t = v.GetType();
			if (v is Object o)
			{
				object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			// A struct is copied as a whole value, so an array or list inside a struct field stays
			// shared with the original, while Unity copies serialized struct contents deeply.
			if (t.IsValueType || v is string) return true;
			object done;
			// A data object reached twice is copied once and shared in the copy, while Unity's
			// serializer, without [SerializeReference], gives each field its own copy.
			if (map.TryGetValue(v, out done)) { result = done; return true; }
			if (v is Delegate d)
			{
				Delegate combined = null;
				foreach (Delegate part in d.GetInvocationList())
				{
					Delegate np = part;
					if (part.Target is IRemapTarget rt) np = Delegate.CreateDelegate(part.GetType(), rt.Remap(map), part.Method);
					combined = Delegate.Combine(combined, np);
				}
				result = combined;
				return true;
			}
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					na.SetValue(TryCopy(a.GetValue(i), map, out e) ? e : a.GetValue(i), i);
				}
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object item in (IList)v)
				{
					object e;
					nl.Add(TryCopy(item, map, out e) ? e : item);
				}
				result = nl;
				return true;
			}
			if (v is IRemapTarget r) { result = r.Remap(map); return true; }
			if (!IsDataClass(t)) return false;
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = n;
			if (v is ISerializationCallbackReceiver before) before.OnBeforeSerialize();
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Copies(f)) continue;
					object fv = f.GetValue(v), nv;
					f.SetValue(n, TryCopy(fv, map, out nv) ? nv : fv);
				}
			}
			if (n is ISerializationCallbackReceiver after) after.OnAfterDeserialize();
			result = n;
			return true;
		}
	}

	// an object (a prefab's persistent event call) that Instantiate copies with its target remapped into the copy
	internal interface IRemapTarget
	{
		object Remap(Dictionary<object, object> map);
	}
}
