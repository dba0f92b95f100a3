// Stand-in for UnityEngine.Transform and RectTransform (a plain stand-in). Keeps the local position, rotation and
// scale and the parent/child links; world values are computed through the parents.
// Rule for RectTransform: an object has one when its prefab node says "rect": true, when its parent had one at the
// time it was created (prefab children, placeholders), when it is the placeholder for a RectTransform field, or
// when a component of a UnityEngine.UI type (or derived from one) is added to it (its Transform is then replaced).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal void CopyLocalFrom(Transform other)
		{
			mLocalPosition = other.mLocalPosition;
			mLocalRotation = other.mLocalRotation;
			mLocalScale = other.mLocalScale;
		}

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = mLocalRotation * Vector3.Scale(mLocalScale, p) + mLocalPosition;
			return mParent == null ? v : mParent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = mParent == null ? p : mParent.InverseTransformPoint(p);
			v = Quaternion.Inverse(mLocalRotation) * (v - mLocalPosition);
			return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 eulers) { mLocalRotation = mLocalRotation * Quaternion.Euler(eulers); }

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		internal Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = mGameObject.activeInHierarchy;
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ParentChanged(mGameObject, wasActive);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.mChildren)
					if (c.mGameObject.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub, while in Unity the sibling index also
			// orders a root object among its scene's roots.
			if (mParent == null) return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(mChildren).GetEnumerator(); }

		internal void Collect(List<Transform> list, bool includeInactive)
		{
			if (!includeInactive && !mGameObject.mActiveSelf) return;
			list.Add(this);
			foreach (Transform c in mChildren) c.Collect(list, includeInactive);
		}

		internal T InChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !mGameObject.activeInHierarchy) return default(T);
			T[] all = AllInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		internal T[] AllInChildren<T>(bool includeInactive)
		{
			List<Transform> list = new List<Transform>();
			Collect(list, includeInactive);
			List<T> result = new List<T>();
			foreach (Transform t in list) result.AddRange(t.mGameObject.GetComponents<T>());
			return result.ToArray();
		}
		internal T InParent<T>()
		{
			for (Transform t = this; t != null; t = t.mParent)
			{
				if (!t.mGameObject.activeInHierarchy) continue;
				T c = t.mGameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// anchoredPosition is read and written as localPosition's x and y, with no anchors, while
		/// in Unity it is the pivot's offset from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// The size comes from sizeDelta alone here; in Unity sizeDelta is added to the span
		/// between the anchors in the parent's rect.
		/// </summary>
		public Rect rect
		{
			get
			{
				Vector2 s = sizeDelta;
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}
	}
}
