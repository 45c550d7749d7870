// Stand-in for the Unity engine's 3D physics: colliders with world bounds, ray tests, and trigger overlaps between them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public class Collider : Component
	{
		internal static readonly List<Collider> s_All = new List<Collider>();
		// Pairs overlapping at the last fixed step, the older collider first.
		private static readonly List<KeyValuePair<Collider, Collider>> s_Touching = new List<KeyValuePair<Collider, Collider>>();

		private bool m_Enabled = true;

		public Collider()
		{
			s_All.Add(this);
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger { get; set; }

		// The world axis-aligned box around the collider.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance) return false;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}

		private bool IsOn { get { return m_Enabled && gameObject.activeInHierarchy; } }

		// Trigger pairs: both on, one a trigger, a Rigidbody on at least one side (on its object or above).
		private static bool CanTrigger(Collider a, Collider b)
		{
			if (!a.isTrigger && !b.isTrigger) return false;
			Rigidbody ra = a.GetComponentInParent<Rigidbody>(), rb = b.GetComponentInParent<Rigidbody>();
			return (ra != null || rb != null) && (ra == null || ra != rb) && a.gameObject != b.gameObject;
		}

		// Sends OnTriggerEnter when a pair starts to overlap and OnTriggerExit when it stops; a pair
		// whose collider is destroyed, disabled or inactive is forgotten without an Exit.
		internal static void TriggerStep()
		{
			s_All.RemoveAll(c => c == null);
			List<Collider> on = s_All.FindAll(c => c.IsOn);
			Bounds[] boxes = new Bounds[on.Count];
			for (int i = 0; i < on.Count; i++) boxes[i] = on[i].bounds;

			var now = new List<KeyValuePair<Collider, Collider>>();
			var messages = new List<KeyValuePair<string, KeyValuePair<Collider, Collider>>>();
			for (int i = 0; i < on.Count; i++)
			{
				for (int j = i + 1; j < on.Count; j++)
				{
					if (!boxes[i].Intersects(boxes[j]) || !CanTrigger(on[i], on[j])) continue;
					var pair = new KeyValuePair<Collider, Collider>(on[i], on[j]);
					now.Add(pair);
					if (IndexOf(s_Touching, pair) < 0) messages.Add(new KeyValuePair<string, KeyValuePair<Collider, Collider>>("OnTriggerEnter", pair));
				}
			}
			foreach (var pair in s_Touching)
			{
				if (IndexOf(now, pair) < 0 && pair.Key != null && pair.Key.IsOn && pair.Value != null && pair.Value.IsOn)
				{
					messages.Insert(0, new KeyValuePair<string, KeyValuePair<Collider, Collider>>("OnTriggerExit", pair));
				}
			}
			s_Touching.Clear();
			s_Touching.AddRange(now);

			foreach (var message in messages)
			{
				Collider a = message.Value.Key, b = message.Value.Value;
				a.gameObject.EngineSendMessage(message.Key, b);
				b.gameObject.EngineSendMessage(message.Key, a);
			}
		}

		private static int IndexOf(List<KeyValuePair<Collider, Collider>> pairs, KeyValuePair<Collider, Collider> pair)
		{
			return pairs.FindIndex(p => ReferenceEquals(p.Key, pair.Key) && ReferenceEquals(p.Value, pair.Value));
		}

		internal static void ResetAll()
		{
			s_All.Clear();
			s_Touching.Clear();
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds { get { return EngineServices.WorldBox(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		// The world sphere's box: the radius is scaled by the largest axis scale.
		public override Bounds bounds
		{
			get
			{
				Vector3 c = transform.TransformPoint(center);
				float r = 0f;
				foreach (Vector3 axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
				{
					r = Mathf.Max(r, (transform.TransformPoint(center + axis * radius) - c).magnitude);
				}
				return new Bounds(c, Vector3.one * (2f * r));
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis the capsule runs along: 0 x, 1 y, 2 z.
		public int direction { get; set; } = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * (2f * radius);
				float length = Mathf.Max(height, 2f * radius);
				if (direction == 0) size.x = length;
				else if (direction == 1) size.y = length;
				else size.z = length;
				return EngineServices.WorldBox(transform, center, size);
			}
		}
	}
}
