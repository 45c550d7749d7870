using System;
using UnityEngine;

namespace Game.Tests
{
	static class Frames
	{
		const float Frame = 1f / 30f;

		// Steps frames until the condition holds, at most `seconds`; whether it held.
		public static bool Until(Func<bool> condition, float seconds)
		{
			for (float t = 0f; t < seconds && !condition(); t += Frame) Host.Step(Frame);
			return condition();
		}
	}
}
