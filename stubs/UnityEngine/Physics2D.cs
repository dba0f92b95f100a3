// Stand-in for UnityEngine.Physics2D, Collider2D, BoxCollider2D and RaycastHit2D (a plain stand-in): Raycast tests
// the ray's origin point against the world bounds of active, enabled BoxCollider2Ds (no physics).
using UnityStandIn;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)), Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)),
					new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>
		/// This stub ignores direction; Unity casts along it and returns the nearest collider hit.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			foreach (Object o in Engine.FindObjectsOfType(typeof(BoxCollider2D)))
			{
				BoxCollider2D box = (BoxCollider2D)o;
				if (!box.enabled) continue;
				Bounds b = box.bounds;
				if (origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y)
					return new RaycastHit2D { collider = box, point = origin };
			}
			return new RaycastHit2D();
		}
	}
}
