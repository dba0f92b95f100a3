// Stand-in for UnityEngine.JsonUtility (a plain stand-in) over Newtonsoft.Json with Unity's rules: only fields
// (no properties) that are public or [SerializeField], not static and not [NonSerialized]; a field is written
// only when its type is serialisable (primitives, strings, enums, UnityEngine structs, [Serializable] classes and
// structs, and arrays/Lists of those); UnityEngine.Object references and plain Dictionaries are not serialised;
// ISerializationCallbackReceiver is called. Enums are written as numbers and read as numbers or names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings(false));
		static readonly JsonSerializerSettings sCompact = Settings(false);
		static readonly JsonSerializerSettings sPretty = Settings(true);

		static JsonSerializerSettings Settings(bool pretty)
		{
			// Null fields are left out of the output here, whereas Unity writes a null string
			// field as "" and a null serialisable class field as an object holding its default
			// values.
			return new JsonSerializerSettings
			{
				ContractResolver = UnityContractResolver.Instance,
				ObjectCreationHandling = ObjectCreationHandling.Replace,
				ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
				NullValueHandling = NullValueHandling.Ignore,
				Formatting = pretty ? Formatting.Indented : Formatting.None,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			};
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			// An array, List or primitive passed at the top level is written here as a JSON array
			// or plain value, whereas Unity serialises only its public fields and so gives "{}".
			return JsonConvert.SerializeObject(obj, prettyPrint ? sPretty : sCompact);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// A JSON array or plain value is read into the given type here, whereas Unity's
			// FromJson needs the JSON to be an object and throws otherwise.
			return JsonConvert.DeserializeObject(json, type, sCompact);
		}
	}

	internal class UnityContractResolver : DefaultContractResolver
	{
		internal static readonly UnityContractResolver Instance = new UnityContractResolver();

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsSerializable;
		}

		static bool IsElementType(Type e)
		{
			return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			JsonContract contract;
			if (typeof(IDictionary).IsAssignableFrom(objectType) && typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				contract = CreateObjectContract(objectType);
			else
				contract = base.CreateContract(objectType);
			if (contract is JsonObjectContract oc && !objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				oc.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
			if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
			{
				contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
				contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
			}
			return contract;
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			List<JsonProperty> result = new List<JsonProperty>();
			HashSet<string> names = new HashSet<string>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (!IsSerializableType(f.FieldType) || !names.Add(f.Name)) continue;
					JsonProperty p = CreateProperty(f, memberSerialization);
					p.Readable = true;
					p.Writable = true;
					p.Ignored = false;
					result.Add(p);
				}
			}
			return result;
		}
	}
}
