// Stand-in for the Unity engine (UnityEngine): Transform hierarchy with local/world maths, and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A Transform stores local position, rotation and scale, a parent link and an ordered child
	/// list. On each read, world position, rotation and lossy scale are worked out by walking up
	/// the parent chain. World setters convert the value back to local through the parent.
	/// RectTransform adds a size, pivot and anchors, and derives its rect from the parent's rect.
	/// </summary>
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] internal Transform m_Parent;
		[System.NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Vector3? m_EulerHint;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root { get { var t = this; while (t.m_Parent != null) { t = t.m_Parent; } return t; } }
		public int childCount { get { return m_Children.Count; } }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent))
			{
				return;
			}
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot make a transform a child of itself or of its children.");
				return;
			}
			var wp = position;
			var wr = rotation;
			var ws = lossyScale;
			var go = m_GameObject;
			var was = go.activeInHierarchy;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (was != go.activeInHierarchy)
			{
				Engine.ActiveChanged(go, !was);
			}
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, p))
				{
					return true;
				}
			}
			return false;
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				t = t.m_Children.Find(c => c.m_GameObject.m_Name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
			{
				return;
			}
			var list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; m_EulerHint = null; }
		}

		public Vector3 localEulerAngles
		{
			get
			{
				if (m_EulerHint.HasValue)
				{
					var h = m_EulerHint.Value;
					return new Vector3(Quaternion.Wrap(h.x), Quaternion.Wrap(h.y), Quaternion.Wrap(h.z));
				}
				return m_LocalRotation.eulerAngles;
			}
			set { m_LocalRotation = Quaternion.Euler(value); m_EulerHint = value; }
		}

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return m_Parent != null ? rotation.eulerAngles : localEulerAngles; }
			set
			{
				if (m_Parent != null)
				{
					rotation = Quaternion.Euler(value);
				}
				else
				{
					localEulerAngles = value;
				}
			}
		}

		public Vector3 lossyScale { get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; } }

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			// Unity sets forward with Quaternion.LookRotation, which keeps the world up axis. This
			// stub uses the shortest-arc FromToRotation from Vector3.forward, so the resulting
			// right axis need not stay level.
			set { rotation = Quaternion.FromToRotation(Vector3.forward, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent != null ? m_Parent.TransformPoint(local) : local;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null)
			{
				p = m_Parent.InverseTransformPoint(p);
			}
			var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = m_LocalRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		// Puts another transform object (e.g. a RectTransform) in this one's place on its GameObject.
		internal void ReplaceWith(Transform t)
		{
			var go = m_GameObject;
			t.m_LocalPosition = m_LocalPosition;
			t.m_LocalRotation = m_LocalRotation;
			t.m_LocalScale = m_LocalScale;
			t.m_EulerHint = m_EulerHint;
			t.m_Parent = m_Parent;
			if (m_Parent != null)
			{
				m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			}
			foreach (var c in m_Children)
			{
				c.m_Parent = t;
				t.m_Children.Add(c);
			}
			go.m_Components.RemoveAt(0);
			go.Attach(t);
			m_Destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		// Held as the local position (anchors at the parent's pivot).
		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
			set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
		}

		public Rect rect
		{
			get
			{
				var size = m_SizeDelta;
				if (m_Parent is RectTransform p)
				{
					var pr = p.rect;
					size += new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y));
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}
	}
}
