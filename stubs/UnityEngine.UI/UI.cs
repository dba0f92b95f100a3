// Plain stand-in for Unity's UI package (UnityEngine.UI): Graphic, Image, Text, Button, Slider, Scrollbar,
// ScrollRect and the layout groups. State only: nothing is drawn, laid out or raycast. Their objects carry a
// RectTransform (the core gives one to every UnityEngine.UI component's object).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material sDefaultMaterial;

		[SerializeField]
		protected Material m_Material;

		[SerializeField]
		Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		// As in Unity, no material set means the shared default UI material.
		public virtual Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				if (sDefaultMaterial == null) sDefaultMaterial = new Material { name = "Default UI Material" };
				return sDefaultMaterial;
			}
			set { m_Material = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField]
		Sprite m_Sprite;

		[SerializeField]
		float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField]
		bool m_Interactable = true;

		[SerializeField]
		Graphic m_TargetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		// Unity takes the object's own Graphic when none is set. A button made here without one (a placeholder)
		// gets a blank Image, as the buttons Unity creates have.
		public Image image
		{
			get
			{
				Image img = (m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>()) as Image;
				if (img == null) img = gameObject.AddComponent<Image>();
				return img;
			}
			set { m_TargetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		[SerializeField]
		float m_MinValue = 0f;

		[SerializeField]
		float m_MaxValue = 1f;

		[SerializeField]
		protected float m_Value;

		public virtual float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField]
		float m_Value;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField]
		RectTransform m_Content;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		[SerializeField]
		protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { m_ChildAlignment = value; }
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing = 0;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
