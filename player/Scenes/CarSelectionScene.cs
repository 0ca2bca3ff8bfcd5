using UnityEngine;

namespace Player
{
	public static class CarSelectionScene
	{
		public static void Build()
		{
			throw new System.NotImplementedException("issue 4");
		}
	}
}
