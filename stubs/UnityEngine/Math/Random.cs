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

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do
				{
					v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = insideUnitSphere;
				}
				while (v.sqrMagnitude < 1e-6f);
				return v.normalized;
			}
		}
	}
}
