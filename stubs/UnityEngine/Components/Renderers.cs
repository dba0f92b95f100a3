// Plain stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh and TextMesh: they draw
// nothing and hold their state. Renderer.bounds is the world box of what it shows (a sprite's box, scaled; a mesh shows none).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mMaterials = new Material[0];
		bool mOwnMaterial;

		public Material[] sharedMaterials { get { return mMaterials; } set { mMaterials = value ?? new Material[0]; } }

		// As in Unity, the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!mOwnMaterial)
				{
					Material shared = mMaterials.Length > 0 ? mMaterials[0] : null;
					Material own = shared != null ? new Material(shared) : new Material();
					own.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
					material = own;
				}
				return mMaterials[0];
			}
			set
			{
				if (mMaterials.Length == 0)
					mMaterials = new Material[1];
				mMaterials[0] = value;
				mOwnMaterial = true;
			}
		}

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(LocalSize(), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.position, size);
			}
		}

		internal virtual Vector3 LocalSize() { return Vector3.zero; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override Vector3 LocalSize() { return sprite != null ? sprite.bounds.size : Vector3.zero; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		// The local box around the vertices.
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0)
					return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 lo = vertices[0], hi = vertices[0];
				foreach (Vector3 v in vertices)
				{
					lo = new Vector3(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
					hi = new Vector3(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}
}
