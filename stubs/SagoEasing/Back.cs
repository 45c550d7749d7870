// Stand-in for the SagoEasing easing library: the back curve (overshoots backwards before moving).
using UnityEngine;

namespace SagoEasing
{
	public static class Back
	{
		private const float Overshoot = 1.70158f;

		public static Vector3 EaseIn(Vector3 from, Vector3 to, float t)
		{
			return from + (to - from) * (t * t * ((Overshoot + 1f) * t - Overshoot));
		}
	}
}
