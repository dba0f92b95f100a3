// Plain stand-in for UnityEngine.EventSystems: UIBehaviour and EventSystem. Nothing is raycast here: the UI
// draws nothing, so no pointer is ever over a UI object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		static List<EventSystem> sSystems = new List<EventSystem>();

		public static EventSystem current
		{
			get
			{
				sSystems.RemoveAll(s => s == null);
				return sSystems.Count > 0 ? sSystems[0] : null;
			}
		}

		[SerializeField]
		int m_DragThreshold = 10;

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public bool IsPointerOverGameObject()
		{
			return false;
		}

		protected virtual void OnEnable()
		{
			sSystems.Add(this);
		}

		protected virtual void OnDisable()
		{
			sSystems.Remove(this);
		}
	}
}
