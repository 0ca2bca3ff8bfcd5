using UnityEngine;

namespace Player
{
	public static class GameplayScene
	{
		public static void Build()
		{
			throw new System.NotImplementedException("issue 5");
		}

		public static void RegisterResources()
		{
		}
	}
}
