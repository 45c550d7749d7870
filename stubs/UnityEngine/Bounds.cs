// Stand-in for the Unity engine's Bounds: an axis-aligned box given by centre and extents.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		/// <summary>
		/// In this stub size and extents are read-only, unlike Unity's Bounds, where setting either
		/// resizes the box about its centre.
		/// </summary>
		public Vector3 size { get { return m_Extents * 2f; } }

		public Vector3 extents { get { return m_Extents; } }

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
			return lo.x <= ohi.x && hi.x >= olo.x
				&& lo.y <= ohi.y && hi.y >= olo.y
				&& lo.z <= ohi.z && hi.z >= olo.z;
		}

		// Slab test; a ray starting inside the box hits.
		public bool IntersectRay(Ray ray)
		{
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			if (!Slab(o.x, d.x, lo.x, hi.x, ref near, ref far)) return false;
			if (!Slab(o.y, d.y, lo.y, hi.y, ref near, ref far)) return false;
			if (!Slab(o.z, d.z, lo.z, hi.z, ref near, ref far)) return false;
			return far >= 0f;
		}

		private static bool Slab(float origin, float direction, float lo, float hi, ref float near, ref float far)
		{
			if (direction == 0f) return origin >= lo && origin <= hi;
			float t1 = (lo - origin) / direction;
			float t2 = (hi - origin) / direction;
			if (t1 > t2)
			{
				float t = t1;
				t1 = t2;
				t2 = t;
			}
			near = Math.Max(near, t1);
			far = Math.Min(far, t2);
			return near <= far;
		}
	}
}
