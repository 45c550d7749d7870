// Stand-in for the Unity engine's Random: a seeded pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Source = new System.Random();

		/// <summary>
		/// The same seed gives System.Random's sequence, not Unity's.
		/// </summary>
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
	}
}
