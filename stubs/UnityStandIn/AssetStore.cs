// Part of the plain Unity stand-in: assets by path ("Assets/..." relative to Host.AssetsRoot's parent folder).
// .json/.txt/.bytes/.csv -> TextAsset with the file's content (null when missing); .prefab -> the GameObject
// template read by PrefabLoader (not in the scene; null when missing; a Component type: that component of the
// template's root); any other path -> a blank placeholder of the asked type (no file needed). The same path
// gives the same object each time.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	internal static class AssetStore
	{
		static Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv" };

		internal static void Clear() { sCache.Clear(); }

		internal static string FilePath(string assetPath)
		{
			string p = assetPath.Replace('\\', '/');
			if (p.StartsWith("Assets/")) p = p.Substring("Assets/".Length);
			return Path.Combine(Host.AssetsRoot, p);
		}

		// Resources.Load: the path has no extension
		internal static Object LoadResource(string path, Type type)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return Load(path + ".prefab", type);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in TextExtensions)
					if (File.Exists(FilePath(path + ext))) return Load(path + ext, type);
				if (File.Exists(FilePath(path + ".prefab"))) return Load(path + ".prefab", type);
				return null;
			}
			return Load(path, type);
		}

		internal static Object Load(string path, Type type)
		{
			string ext = Path.GetExtension(path).ToLowerInvariant();
			string key = path + "|" + (ext == ".prefab" ? "" : type.FullName);
			Object asset;
			if (!sCache.TryGetValue(key, out asset) || !asset)
			{
				asset = Read(path, ext, type);
				if (asset != null) sCache[key] = asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (asset != null && !type.IsInstanceOfType(asset)) return null;
			return asset;
		}

		static Object Read(string path, string ext, Type type)
		{
			string file = FilePath(path);
			if (ext == ".prefab") return File.Exists(file) ? PrefabLoader.Load(file) : null;
			if (Array.IndexOf(TextExtensions, ext) >= 0 && (type == typeof(TextAsset) || type == typeof(Object)))
			{
				if (!File.Exists(file)) return null;
				TextAsset t = new TextAsset();
				t.mBytes = File.ReadAllBytes(file);
				t.name = Path.GetFileNameWithoutExtension(path);
				return t;
			}
			if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = Path.GetFileNameWithoutExtension(path);
			return placeholder;
		}
	}
}
