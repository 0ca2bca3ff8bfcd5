using UnityEngine;

namespace Player
{
	public static class LoadingScene
	{
		public static void Build()
		{
			throw new System.NotImplementedException("issue 3");
		}
	}
}
