using UnityEngine;

namespace Player
{
	public static class HelpScene
	{
		public static void Build()
		{
			throw new System.NotImplementedException("issue 9");
		}
	}
}
