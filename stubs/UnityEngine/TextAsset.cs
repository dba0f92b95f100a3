// Stand-in for UnityEngine.TextAsset and Resources (a plain stand-in). Resources.Load<T>(path) reads
// Assets/Resources/<path> under UnityStandIn.Host.AssetsRoot, with ".prefab" for a GameObject and
// .json/.txt/.bytes/.csv for a TextAsset (see UnityStandIn.AssetStore).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] mBytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? ""); }

		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public byte[] bytes { get { return mBytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return (T)UnityStandIn.AssetStore.LoadResource("Assets/Resources/" + path, typeof(T));
		}
	}
}
