// Stand-in for the Unity engine: Transform, an object's place in the hierarchy and its position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		#region Local and world pose

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		/// <summary>In [0, 360).</summary>
		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>The world scale, taken axis by axis (exact without rotated non-uniform scales).</summary>
		public Vector3 lossyScale
		{
			get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
			return m_Parent is null ? inParent : m_Parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = m_Parent is null ? point : m_Parent.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition), m_LocalScale);
		}

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		/// <summary>Turns about the object's own axes.</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		#endregion

		#region Hierarchy

		/// <summary>Keeps the world pose; null moves the object to the root; a descendant is refused.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Transform newParent = value ? value : null;
				if (ReferenceEquals(newParent, m_Parent)) return;
				for (Transform t = newParent; t is not null; t = t.m_Parent)
				{
					if (ReferenceEquals(t, this)) return;
				}
				bool wasActive = m_GameObject.activeInHierarchy;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				m_Parent?.m_Children.Remove(this);
				m_Parent = newParent;
				newParent?.m_Children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				m_LocalScale = newParent is null ? worldScale : Divide(worldScale, newParent.lossyScale);
				if (wasActive != m_GameObject.activeInHierarchy) m_GameObject.EngineSync();
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent is not null) t = t.m_Parent;
				return t;
			}
		}

		/// <summary>A direct child by name, or a slash path of them; inactive children included; null if missing.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if (next is null) return null;
				current = next;
			}
			return current;
		}

		/// <summary>The old name of Find.</summary>
		public Transform FindChild(string name)
		{
			return Find(name);
		}

		#endregion
	}
}
