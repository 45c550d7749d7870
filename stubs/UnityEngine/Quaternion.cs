// Stand-in for the Unity engine's Quaternion: a rotation value.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Quaternion, this stub defines no == or != operator. Unity's == treats two
	/// rotations as equal when their dot product is within a small tolerance of one, so here only
	/// Dot is available for that kind of check.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Rotates about z first, then x, then y (q = qY * qX * qZ), all in degrees.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		public Vector3 eulerAngles
		{
			get
			{
				double xx = x, yy = y, zz = z, ww = w;
				double m02 = 2.0 * (xx * zz + ww * yy);
				double m22 = 1.0 - 2.0 * (xx * xx + yy * yy);
				double m12 = 2.0 * (yy * zz - ww * xx);
				double m10 = 2.0 * (xx * yy + ww * zz);
				double m11 = 1.0 - 2.0 * (xx * xx + zz * zz);
				double ex, ey, ez;
				if (m12 < 0.999999 && m12 > -0.999999)
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					double m00 = 1.0 - 2.0 * (yy * yy + zz * zz);
					double m20 = 2.0 * (xx * zz - ww * yy);
					ex = m12 < 0.0 ? Math.PI / 2.0 : -Math.PI / 2.0;
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
			}
		}

		private static float Wrap360(double radians)
		{
			double d = radians * 180.0 / Math.PI % 360.0;
			d = d < 0.0 ? d + 360.0 : d + 0.0;
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			if (n <= 0f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}
}
