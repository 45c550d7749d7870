// Stand-in for the Unity engine's Random: a seeded pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Source = new System.Random();

		public static void InitState(int seed)
		{
			s_Source = new System.Random(seed);
		}

		public static float value
		{
			get { return (float)(s_Source.Next(0x1000001) / (double)0x1000000); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			return min < max ? s_Source.Next(min, max) : min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
