// Stand-in for UnityEngine.Camera (a plain stand-in): orthographic, size 6.4, over the 720 x 1280 screen, so a
// camera at (0,0,-10) sees world y -6.4..6.4. Camera.main is the first active enabled camera tagged "MainCamera",
// else the first active enabled camera.
// The conversions assume an unrotated camera.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 6.4f;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in UnityStandIn.Engine.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * HalfWidth, c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / HalfWidth + 1f) * 0.5f * Screen.width, ((p.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height, p.z - c.z);
		}
	}
}
