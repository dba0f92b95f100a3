// Part of the plain Unity stand-in: Unity fills serialized fields from scene and prefab data that is not here.
// When a component is added (AddComponent, or read from a prefab), its public and [SerializeField] fields that are
// null get Unity's defaults: strings "", arrays empty, List new, [Serializable] classes new (filled the same way);
// a field of a Component or GameObject type gets a blank placeholder child GameObject named after the field,
// carrying that component (a RectTransform field: the child's RectTransform). Arrays of Components with a size
// (from prefab data) get a placeholder child per empty element, named after the field and the index.
// Placeholders of placeholders are made at most 3 levels deep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	internal static class Defaults
	{
		const int MaxPlaceholderDepth = 3;
		static int sDepth;

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (f.Name.Contains("<") && !f.IsPublic) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
				&& !typeof(Delegate).IsAssignableFrom(t) && Engine.IsDataClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		// fields that prefab data sets to null stay null
		internal static void Fill(Component c, ICollection<string> nulls = null)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (nulls != null && nulls.Contains(f.Name)) continue;
				object v = f.GetValue(c);
				if (v == null)
				{
					object nv = DefaultFor(f.FieldType, f.Name, c.gameObject, 0);
					if (nv != null) f.SetValue(c, nv);
				}
				else if (v is Array a && IsPlaceholderType(f.FieldType.GetElementType()))
				{
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name + i, c.gameObject), i);
				}
				else if (v is IList l && f.FieldType.IsGenericType && IsPlaceholderType(f.FieldType.GetGenericArguments()[0]))
				{
					for (int i = 0; i < l.Count; i++)
						if (l[i] == null) l[i] = Placeholder(f.FieldType.GetGenericArguments()[0], f.Name + i, c.gameObject);
				}
				else if (IsSerializableClass(v.GetType()))
				{
					FillData(v, c.gameObject, 1);
				}
			}
		}

		// nested [Serializable] data: its fields get the same defaults
		static void FillData(object data, GameObject owner, int level)
		{
			if (level > 7) return;
			for (Type t = data.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					object v = f.GetValue(data);
					if (v == null)
					{
						object nv = DefaultFor(f.FieldType, f.Name, owner, level);
						if (nv != null) f.SetValue(data, nv);
					}
				}
			}
		}

		static bool IsPlaceholderType(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
		}

		internal static object DefaultFor(Type t, string name, GameObject owner, int level)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (IsPlaceholderType(t)) return owner == null ? null : Placeholder(t, name, owner);
			if (IsSerializableClass(t) && level < 7)
			{
				object v = Activator.CreateInstance(t, true);
				FillData(v, owner, level + 1);
				return v;
			}
			return null;
		}

		// a blank child named after the field, carrying a component of the field's type
		internal static Object Placeholder(Type t, string name, GameObject owner)
		{
			if (sDepth >= MaxPlaceholderDepth) return null;
			sDepth++;
			try
			{
				bool saved = Engine.CreatingTemplate;
				Engine.CreatingTemplate = owner.mTemplate;
				GameObject go;
				try { go = new GameObject(name); }
				finally { Engine.CreatingTemplate = saved; }
				if (owner.mTransform is RectTransform) Engine.EnsureRect(go);
				go.mTransform.mParent = owner.mTransform;
				owner.mTransform.mChildren.Add(go.mTransform);
				if (t == typeof(GameObject)) return go;
				if (t == typeof(RectTransform)) return Engine.EnsureRect(go);
				if (t == typeof(Transform)) return go.mTransform;
				return Engine.AddComponent(go, t, true);
			}
			finally { sDepth--; }
		}
	}
}
