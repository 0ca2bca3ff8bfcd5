using UnityEngine;

namespace Player
{
	public static class TesterScenes
	{
		public static void BuildCommunicationTester()
		{
			throw new System.NotImplementedException("issue 7");
		}

		public static void BuildRaceGUITester()
		{
			throw new System.NotImplementedException("issue 10");
		}

		public static void BuildHTMLEngineTest()
		{
			throw new System.NotImplementedException("issue 9");
		}
	}
}
