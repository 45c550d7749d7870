// Stand-in for the Unity engine's Mathf: float maths helpers.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float maths helpers, most forwarding to System.Math in double precision and casting back.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = t * t * (3f - 2f * t);
			return from + (to - from) * t;
		}

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8f);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		// A critically damped spring (omega = 2 / smoothTime) solved exactly over deltaTime; the step and the velocity are then held to maxSpeed, so 0 stands still.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			if (deltaTime <= 0f) return current;
			float omega = 2f / Max(0.0001f, smoothTime);
			float offset = current - target;
			float k = currentVelocity + omega * offset;
			// Unity approximates this exponential with a polynomial, so results differ slightly.
			float decay = (float)Math.Exp(-omega * deltaTime);
			float next = target + (offset + k * deltaTime) * decay;
			float velocity = (currentVelocity - omega * k * deltaTime) * decay;
			if (offset != 0f && Sign(next - target) != Sign(offset) && next != target)
			{
				next = target;
				velocity = 0f;
			}
			// Unity instead caps the distance to the target at maxSpeed * smoothTime, not each
			// step at maxSpeed * deltaTime.
			float maxStep = maxSpeed * deltaTime;
			if (Abs(next - current) > maxStep) next = current + Sign(next - current) * maxStep;
			currentVelocity = Clamp(velocity, -maxSpeed, maxSpeed);
			return next;
		}
	}
}
