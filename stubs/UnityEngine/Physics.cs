// Stand-in for the Unity engine's 3D physics: colliders with world bounds, and trigger overlaps between them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public class Collider : Component
	{
		internal static readonly List<Collider> s_All = new List<Collider>();
		// Pairs overlapping at the last fixed step, the older collider first.
		private static readonly List<KeyValuePair<Collider, Collider>> s_Touching = new List<KeyValuePair<Collider, Collider>>();

		public Collider()
		{
			s_All.Add(this);
		}

		public bool isTrigger { get; set; }

		// The world axis-aligned box around the collider.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		private bool IsOn { get { return gameObject.activeInHierarchy; } }

		// Trigger pairs: both on, one a trigger, a Rigidbody on at least one side (on its object or above).
		private static bool CanTrigger(Collider a, Collider b)
		{
			if (!a.isTrigger && !b.isTrigger) return false;
			Rigidbody ra = a.GetComponentInParent<Rigidbody>(), rb = b.GetComponentInParent<Rigidbody>();
			return (ra != null || rb != null) && (ra == null || ra != rb) && a.gameObject != b.gameObject;
		}

		// Sends OnTriggerEnter when a pair starts to overlap and OnTriggerExit when it stops; a pair
		// whose collider is destroyed or inactive is forgotten without an Exit.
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
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds { get { return EngineServices.WorldBox(transform, Vector3.zero, size); } }
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		// The world sphere's box: the radius is scaled by the largest axis scale.
		public override Bounds bounds
		{
			get
			{
				Vector3 c = transform.position;
				float r = 0f;
				foreach (Vector3 axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
				{
					r = Mathf.Max(r, (transform.TransformPoint(axis * radius) - c).magnitude);
				}
				return new Bounds(c, Vector3.one * (2f * r));
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		// Upright: the capsule runs along y.
		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * (2f * radius);
				size.y = Mathf.Max(height, 2f * radius);
				return EngineServices.WorldBox(transform, Vector3.zero, size);
			}
		}
	}
}
