using UnityEngine;

/// <summary>
/// Loads an asset by its full path under Assets/, with its extension.
/// </summary>
public static class ResourceManager
{
	public static T Load<T>(string assetPath) where T : Object
	{
		return UnityEditor.AssetDatabase.LoadAssetAtPath<T>(assetPath);
	}
}
