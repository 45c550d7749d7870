// Stand-in for the SagoEasing easing library: the exponential curve.
using System;
using UnityEngine;

namespace SagoEasing
{
	public static class Exponential
	{
		public static Vector3 EaseInOut(Vector3 from, Vector3 to, float t)
		{
			if (t <= 0f) return from;
			if (t >= 1f) return to;
			float k = t < 0.5f
				? 0.5f * (float)Math.Pow(2.0, 20.0 * t - 10.0)
				: 1f - 0.5f * (float)Math.Pow(2.0, -20.0 * t + 10.0);
			return from + (to - from) * k;
		}
	}
}
