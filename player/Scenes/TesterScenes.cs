using UnityEngine;

namespace Player
{
	public static class TesterScenes
	{
		/// <summary>The server test screen: CommunicationTester's OnGUI forms over the scene's Communication object.</summary>
		public static void BuildCommunicationTester()
		{
			Kit.Camera("Main Camera", true, "MainCamera");
			Kit.Add<CommunicationTester>("CommunicationTester").communication = Kit.Add<Communication>("Communication");
		}

		/// <summary>
		/// The race HUD tester: a main camera, the GUI camera, the race's RaceGUI as the Gameplay scene builds it, and
		/// RaceGUITester with Levels.txt driving it from the keyboard.
		/// </summary>
		public static void BuildRaceGUITester()
		{
			Camera main = Kit.Camera("Main Camera", false, "MainCamera");
			main.gameObject.AddComponent<AudioListener>();
			Camera gui = Kit.Camera("GUICamera", true);
			gui.transform.localPosition = new Vector3(0f, 0f, -100f);
			gui.depth = 1f;
			Kit.Add<UIManager>("UIManager");

			RaceGUI g = GameplayScene.RaceGui(gui, main, null);

			RaceGUITester tester = Kit.Add<RaceGUITester>("RaceGUITester");
			tester.raceGui = g;
			tester.jsonLevels = Fill.TextAssetFor("jsonLevels");
		}

		/// <summary>The HTML engine test screen: HTMLEngineTest with its HtmlDevice and HTMLUnityTest, showing the about page.</summary>
		public static void BuildHTMLEngineTest()
		{
			Kit.Camera("Main Camera", true, "MainCamera");
			Transform page = Kit.Obj("HTMLPage").transform;
			HTMLEngine.EZGUI.HtmlDevice device = HelpScene.HtmlDevice("HTMLEngineTest", page);
			device.gameObject.AddComponent<HTMLEngineTest>().htmlText = (TextAsset)Resources.Load("About", typeof(TextAsset));
			device.gameObject.AddComponent<HTMLUnityTest>();
		}
	}
}
