// Stand-in for the SagoEasing easing library: the cubic curve.
using UnityEngine;

namespace SagoEasing
{
	public static class Cubic
	{
		public static float EaseOut(float from, float to, float t)
		{
			float u = t - 1f;
			return from + (to - from) * (u * u * u + 1f);
		}

		public static Vector3 EaseInOut(Vector3 from, Vector3 to, float t)
		{
			float k;
			if (t < 0.5f)
			{
				k = 4f * t * t * t;
			}
			else
			{
				float u = 2f * t - 2f;
				k = 0.5f * (u * u * u + 2f);
			}
			return from + (to - from) * k;
		}
	}
}
