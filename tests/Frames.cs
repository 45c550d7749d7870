using System;
using System.Threading.Tasks;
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

		// Runs action on another thread; whether it returned within ten seconds (a loop that never yields hangs it).
		public static bool Ends(Action action)
		{
			return Task.Run(action).Wait(TimeSpan.FromSeconds(10));
		}
	}
}
