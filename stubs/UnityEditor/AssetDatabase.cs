// Stand-in for UnityEditor.AssetDatabase (a plain stand-in): LoadAssetAtPath reads "Assets/..." paths from
// UnityStandIn.Host.AssetsRoot by their extension (see UnityStandIn.AssetStore).
namespace UnityEditor
{
	public static class AssetDatabase
	{
		public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object
		{
			return (T)UnityStandIn.AssetStore.Load(assetPath, typeof(T));
		}
	}
}
