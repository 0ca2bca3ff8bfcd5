// Stand-in for UnityEngine.Random: seeded pseudo random numbers (System.Random underneath).
namespace UnityEngine
{
	public static class Random
	{
		private static int currentSeed = System.Environment.TickCount;
		private static System.Random rng = new System.Random(currentSeed);

		public static int seed
		{
			get { return currentSeed; }
			set { currentSeed = value; rng = new System.Random(value); }
		}

		/// <summary>Between 0 and 1, both inclusive.</summary>
		public static float value
		{
			get { return (float)(rng.Next(0x1000001) / (double)0x1000000); }
		}

		/// <summary>Float range with both ends inclusive.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>Int range; max is exclusive (min when max &lt;= min).</summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : rng.Next(min, max);
		}
	}
}
