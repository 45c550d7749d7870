// Stand-in for the Unity engine's 2D physics: bodies moved by force, drag and velocity, box colliders, line casts and layer names.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

		// The engine's own layers; a new name gets the next free layer from 8 on.
		public static int NameToLayer(string layerName)
		{
			if (s_Layers.Count == 0)
			{
				s_Layers["Default"] = 0;
				s_Layers["TransparentFX"] = 1;
				s_Layers["Ignore Raycast"] = 2;
				s_Layers["Water"] = 4;
				s_Layers["UI"] = 5;
			}
			int layer;
			if (!s_Layers.TryGetValue(layerName, out layer))
			{
				layer = Mathf.Max(7, s_Layers.Values.Max()) + 1;
				s_Layers[layerName] = layer;
			}
			return layer;
		}

		internal static void Reset() { s_Layers.Clear(); }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public float distance { get; set; }
	}

	public class Rigidbody2D : Component
	{
		internal static readonly List<Rigidbody2D> s_All = new List<Rigidbody2D>();
		private const float AngularDrag = 0.05f;

		private Vector2 m_Force;
		private float m_Rotation;

		public Rigidbody2D()
		{
			s_All.Add(this);
		}

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float drag { get; set; }
		public float mass { get; } = 1f;
		public float gravityScale { get; set; } = 1f;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		// Degrees about z.
		public float rotation
		{
			get { return m_Rotation; }
			set { transform.Rotate(0f, 0f, value - m_Rotation); m_Rotation = value; }
		}

		public void AddForce(Vector2 force)
		{
			m_Force += force;
		}

		// There are no joints or ground colliders: a body inside another body's hierarchy rides along
		// with it and only turns, and a force on the top body moves the mass of all of them.
		private void Step(float dt)
		{
			if (angularVelocity != 0f) rotation += angularVelocity * dt;
			angularVelocity *= 1f / (1f + AngularDrag * dt);
			bool top = transform.parent == null || transform.parent.GetComponentInParent<Rigidbody2D>() == null;
			if (!top) return;

			float carried = GetComponentsInChildren<Rigidbody2D>().Sum(body => body.mass);
			Vector2 v = velocity + (m_Force / carried + Physics2D.gravity * gravityScale) * dt;
			v *= 1f / (1f + drag * dt);
			velocity = v;
			position += v * dt;
		}

		internal static void StepAll(float dt)
		{
			s_All.RemoveAll(b => b == null);
			foreach (Rigidbody2D body in s_All.ToArray())
			{
				if (body.gameObject.activeInHierarchy) body.Step(dt);
				body.m_Force = Vector2.zero;
			}
		}
	}

	public class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> s_All = new List<Collider2D>();

		public Collider2D()
		{
			s_All.Add(this);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public Bounds bounds { get { return EngineServices.WorldBox(transform, Vector3.zero, size); } }
	}

	public static class Physics2D
	{
		public static Vector2 gravity { get; } = new Vector2(0f, -9.81f);

		// Every enabled 2D box on an active object in the mask's layers that the line from start to end
		// meets, nearest first; the distance is 0 when start is inside.
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
		{
			Collider2D.s_All.RemoveAll(c => c == null);
			Vector2 d = end - start;
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Collider2D.s_All)
			{
				if (!(c is BoxCollider2D box) || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = box.bounds;
				float near = 0f, far = 1f;
				if (!Slab(start.x, d.x, b.min.x, b.max.x, ref near, ref far) || !Slab(start.y, d.y, b.min.y, b.max.y, ref near, ref far)) continue;
				hits.Add(new RaycastHit2D { collider = c, distance = d.magnitude * near });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Narrows [near, far], the part of the line inside the box along one axis; false when empty.
		private static bool Slab(float origin, float direction, float lo, float hi, ref float near, ref float far)
		{
			if (direction == 0f) return origin >= lo && origin <= hi;
			float t1 = (lo - origin) / direction, t2 = (hi - origin) / direction;
			near = Mathf.Max(near, Mathf.Min(t1, t2));
			far = Mathf.Min(far, Mathf.Max(t1, t2));
			return near <= far;
		}
	}
}
