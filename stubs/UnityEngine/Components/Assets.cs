// Plain stand-in for Unity's asset types Texture, Texture2D, Sprite, Material, Shader and Font: blank
// placeholders that draw nothing. A Material keeps the values set on it; a Sprite is 1 x 1 world units.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Sprite : Object
	{
		/// <summary>
		/// This is always a 1 x 1 box at the origin, whatever the texture; in Unity the size
		/// follows the sprite's pixel rect and pixels-per-unit.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); } }
	}

	public class Shader : Object
	{
	}

	public class Font : Object
	{
	}

	public class Material : Object
	{
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

		public Shader shader;

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			mFloats = new Dictionary<string, float>(source.mFloats);
			mColors = new Dictionary<string, Color>(source.mColors);
			mTextures = new Dictionary<string, Texture>(source.mTextures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetFloat(string name, float value) { mFloats[name] = value; }
		public float GetFloat(string name) { float v; return mFloats.TryGetValue(name, out v) ? v : 0f; }
		public void SetColor(string name, Color value) { mColors[name] = value; }
		public Color GetColor(string name) { Color v; return mColors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f); }
		public void SetTexture(string name, Texture value) { mTextures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return mTextures.TryGetValue(name, out v) ? v : null; }
	}
}
