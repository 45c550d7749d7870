// Stand-in for the SagoEasing easing library: the elastic curve (a decaying spring past the target).
using System;

namespace SagoEasing
{
	public static class Elastic
	{
		public static float EaseOut(float from, float to, float t, float amplitude, float period)
		{
			float change = to - from;
			if (t <= 0f) return from;
			if (t >= 1f) return to;
			double phase;
			if (amplitude < Math.Abs(change))
			{
				amplitude = change;
				phase = period / 4.0;
			}
			else
			{
				phase = period / (2.0 * Math.PI) * Math.Asin(change / amplitude);
			}
			double spring = amplitude * Math.Pow(2.0, -10.0 * t) * Math.Sin((t - phase) * 2.0 * Math.PI / period);
			return (float)(spring + change + from);
		}
	}
}
