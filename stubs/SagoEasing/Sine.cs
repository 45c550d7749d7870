// Stand-in for the SagoEasing easing library: the sine curve.
using System;

namespace SagoEasing
{
	public static class Sine
	{
		public static float EaseInOut(float from, float to, float t)
		{
			return from + (to - from) * (float)(1.0 - Math.Cos(Math.PI * t)) * 0.5f;
		}
	}
}
