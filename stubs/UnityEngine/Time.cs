// Stand-in for the Unity engine: Time, the clock the host's frame steps advance (no time scale: scaled time is host time).
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Tolerance when a wait or Invoke compares clock times that frame lengths add up to.</summary>
		internal const double Epsilon = 1e-6;

		internal static double s_Time;

		/// <summary>The length of the current frame.</summary>
		public static float deltaTime { get; internal set; }

		/// <summary>Seconds since the start, at the beginning of this frame.</summary>
		public static float time { get { return (float)s_Time; } }

		/// <summary>The host's clock: advances with the frame steps, like time.</summary>
		public static float realtimeSinceStartup { get { return (float)s_Time; } }

		public static int frameCount { get; internal set; }

		internal static void EngineAdvance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			s_Time += dt;
		}

		internal static void EngineReset()
		{
			s_Time = 0;
			deltaTime = 0f;
			frameCount = 0;
		}
	}
}
