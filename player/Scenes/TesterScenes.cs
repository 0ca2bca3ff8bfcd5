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
		/// The race HUD tester: a main camera, the GUI camera, the race's RaceGUI with all its parts, and RaceGUITester
		/// with Levels.txt driving it from the keyboard. Children left or right of the centre are laid out for a
		/// 1000-unit-wide screen: RaceGUI pushes them out to the edges.
		/// </summary>
		public static void BuildRaceGUITester()
		{
			Camera main = Kit.Camera("Main Camera", false, "MainCamera");
			main.gameObject.AddComponent<AudioListener>();
			Camera gui = Kit.Camera("GUICamera", true);
			gui.transform.localPosition = new Vector3(0f, 0f, -100f);
			Kit.Add<UIManager>("UIManager");

			RaceGUI g = Kit.Add<RaceGUI>("RaceGUI");
			Transform t = g.transform;
			UIButton B(string name, Transform parent, float x, float y, float w, float h, string method = "")
			{
				UIButton b = Kit.Button(name, parent, method.Length > 0 ? g : null, method);
				b.transform.localPosition = new Vector3(x, y, 0f);
				b.SetSize(w, h);
				return b;
			}
			UIProgressBar Bar(string name, Transform parent, float x, float y, float w)
			{
				UIProgressBar bar = Kit.Control<UIProgressBar>(name, parent);
				bar.transform.localPosition = new Vector3(x, y, 0f);
				bar.SetSize(w, 24f);
				return bar;
			}
			SpriteText Text(string name, Transform parent, float x, float y, string text = "")
			{
				SpriteText s = Kit.Text(name, parent, text);
				s.transform.localPosition = new Vector3(x, y, 0f);
				s.anchor = SpriteText.Anchor_Pos.Middle_Center;
				return s;
			}
			g.raceCamera = gui;
			g.guiCamera = gui;
			g.mainCamera = main;

			// Top bar: pause, HP, objective with its gate pipes and mode icons, time, score.
			g.topBg = B("TopBg", t, 0f, 320f, 1280f, 80f);
			g.pauseButton = B("PauseButton", t, -470f, 320f, 64f, 64f, "OnPausePressed");
			g.hpProgressBar = Bar("HpBar", t, -320f, 320f, 160f);
			g.hpEmptyImage = B("HpEmpty", g.hpProgressBar.transform, 0f, 0f, 160f, 24f);
			g.hpIconRedImage = B("HpIconRed", g.hpProgressBar.transform, -100f, 0f, 40f, 40f);
			g.objectiveProgressBar = Bar("ObjectiveBar", t, 35f, 320f, 600f);
			g.objectiveProgressBarBorder = Kit.Control<BTButton>("ObjectiveBorder", t);
			g.objectiveProgressBarBorder.transform.localPosition = new Vector3(35f, 320f, 1f);
			g.objectiveEmptyImage = B("ObjectiveEmpty", g.objectiveProgressBar.transform, 0f, 0f, 600f, 24f);
			g.objectiveSpriteText = Text("ObjectiveText", g.objectiveProgressBar.transform, 0f, 0f);
			g.pipeImage = B("PipeImage", g.objectiveProgressBar.transform, 0f, 0f, 8f, 32f);
			GatePipe pipe = g.pipeImage.gameObject.AddComponent<GatePipe>();
			pipe.lightOff = B("LightOff", pipe.transform, 0f, 20f, 12f, 12f);
			pipe.lightHit = B("LightHit", pipe.transform, 0f, 20f, 12f, 12f);
			pipe.lightMissed = B("LightMissed", pipe.transform, 0f, 20f, 12f, 12f);
			Transform modes = g.objectiveProgressBarBorder.transform;
			g.nitroModeIcon = B("NitroModeIcon", modes, -330f, 0f, 40f, 40f).gameObject;
			g.destructionModeIcon = B("DestructionModeIcon", modes, -330f, 0f, 40f, 40f).gameObject;
			g.gatesModeIcon = B("GatesModeIcon", modes, -330f, 0f, 40f, 40f).gameObject;
			g.timeProgressBar = Bar("TimeBar", t, 350f, 320f, 160f);
			g.timeEmptyImage = B("TimeEmpty", g.timeProgressBar.transform, 0f, 0f, 160f, 24f);
			g.timeIconRedImage = B("TimeIconRed", g.timeProgressBar.transform, 100f, 0f, 40f, 40f);
			g.scoreSpriteText = Text("ScoreText", t, 440f, 260f, "0");
			g.comboSpriteText = Text("ComboText", t, 400f, 150f);

			// Bottom: arrows, nitro button and the tap areas (RaceGUI sizes and places the arrow areas itself).
			g.bottomBg = B("BottomBg", t, 0f, -320f, 1280f, 80f);
			g.arrowLeftButton = B("ArrowLeftButton", t, -400f, -280f, 120f, 120f);
			g.arrowRightButton = B("ArrowRightButton", t, 400f, -280f, 120f, 120f);
			g.leftArrowArea = B("LeftArrowArea", t, -1f, -60f, 1f, 560f, "OnLeftArrowPressed");
			g.rightArrowArea = B("RightArrowArea", t, 1f, -60f, 1f, 560f, "OnRightArrowPressed");
			g.nitroArea = B("NitroArea", t, 0f, -200f, 256f, 320f, "OnNitroPressed");
			foreach (UIButton area in new[] { g.leftArrowArea, g.rightArrowArea, g.nitroArea })
				area.gameObject.AddComponent<MeshRenderer>();
			Transform nitro = Kit.Obj("Nitro", t, 0f, -260f).transform;
			g.nitroButtonWhite = B("NitroButtonWhite", nitro, 0f, 0f, 180f, 180f);
			g.nitroButtonPressed = B("NitroButtonPressed", nitro, 0f, 0f, 160f, 160f);
			g.nitroButtonReleased = B("NitroButtonReleased", nitro, 0f, 0f, 160f, 160f);

			// Powerup icons with their timers, in the order of RaceGUI's powerup ids.
			Transform powerups = Kit.Obj("Powerups", t, 0f, 200f).transform;
			string[] powerupNames = { "Invulnerability", "Nitro", "NoControl", "SloMo", "SwitchedSteering" };
			g.powerups = new GameObject[powerupNames.Length];
			g.powerupsTime = new SpriteText[powerupNames.Length];
			for (int i = 0; i < powerupNames.Length; i++)
			{
				g.powerups[i] = B("Powerup" + powerupNames[i], powerups, 0f, 0f, 80f, 80f).gameObject;
				g.powerupsTime[i] = Text("Time", g.powerups[i].transform, 0f, -60f);
			}

			g.countdown3 = B("Countdown3", t, 0f, 0f, 256f, 256f);
			g.countdown2 = B("Countdown2", t, 0f, 0f, 256f, 256f);
			g.countdown1 = B("Countdown1", t, 0f, 0f, 256f, 256f);
			g.countdown0 = B("Countdown0", t, 0f, 0f, 256f, 256f);
			g.audioCountdown = Kit.Add<AudioSource>("Countdown", t);
			g.endOfTimeText = Text("EndOfTimeText", t, 0f, 100f, "Time's up!").gameObject.AddComponent<EndOfTimeText>();
			g.carPopupText = Kit.Prefab("CarPopupText", o => o.AddComponent<SpriteText>().characterSize = 30f).GetComponent<SpriteText>();

			// The nitro / slow motion frame round the screen.
			g.frame = Kit.Obj("Frame", t);
			g.frameBottom = Kit.Quad("FrameBottom", g.frame.transform);
			g.frameLeft = Kit.Quad("FrameLeft", g.frame.transform);
			g.frameRight = Kit.Quad("FrameRight", g.frame.transform);
			g.frameTop = Kit.Quad("FrameTop", g.frame.transform);
			g.nitroFrameColor = new Color(0f, 0.63f, 1f, 1f);
			g.sloMoFrameColor = new Color(0.6f, 0.2f, 1f, 1f);

			// Tutorial: the goal pages of the three modes, the collect and avoid pages, an item slot per item type
			// (as numbered in Levels.txt) and four captions beside them.
			g.tutorial = Kit.Obj("Tutorial", t);
			Transform tt = g.tutorial.transform;
			B("TutorialBackground", tt, 0f, 0f, 800f, 560f);
			g.tutorialButtonNext = B("TutorialNextButton", tt, 0f, -230f, 200f, 80f, "Delegate_NextTutorial").gameObject;
			g.tutorialButtonStart = B("TutorialStartButton", tt, 0f, -230f, 200f, 80f, "Delegate_SkipTutorial").gameObject;
			g.tutorialNitro = Kit.Obj("TutorialNitro", tt);
			g.tutorialNitroText = Text("NitroText", g.tutorialNitro.transform, 0f, 0f);
			g.tutorialDestruction = Kit.Obj("TutorialDestruction", tt);
			g.tutorialDestructionText = Text("DestructionText", g.tutorialDestruction.transform, 0f, 0f);
			g.tutorialGates = Kit.Obj("TutorialGates", tt);
			g.tutorialGatesText = Text("GatesText", g.tutorialGates.transform, 0f, 0f);
			g.tutorialCollect = Kit.Obj("TutorialCollect", tt);
			g.tutorialCollectCaption = Text("CollectCaption", g.tutorialCollect.transform, 0f, 220f);
			g.tutorialAvoid = Kit.Obj("TutorialAvoid", tt);
			g.tutorialAvoidCaption = Text("AvoidCaption", g.tutorialAvoid.transform, 0f, 220f);
			Transform items = Kit.Obj("TutorialItems", tt, -150f, 0f).transform;
			string[] itemNames = { "Coin", "Bomb", "FirstAidKit", "Invulnerability", "JumpLeft", "JumpRight", "LessTime", "MoreTime", "Nitro", "NoControl", "SloMo", "SwitchedSteering" };
			g.tutorialItems = new Transform[itemNames.Length];
			for (int i = 0; i < itemNames.Length; i++)
				g.tutorialItems[i] = Kit.Obj("TutorialItem" + itemNames[i], items).transform;
			g.tutorialItemsTexts = new SpriteText[4];
			for (int i = 0; i < 4; i++)
				g.tutorialItemsTexts[i] = Text("ItemText" + (i + 1), tt, 50f, 0f);
			System.Collections.Generic.List<SpriteText> texts = new System.Collections.Generic.List<SpriteText>(g.tutorialItemsTexts);
			texts.AddRange(new[] { g.tutorialNitroText, g.tutorialDestructionText, g.tutorialGatesText, g.tutorialCollectCaption, g.tutorialAvoidCaption });
			g.tutorialTexts = texts.ToArray();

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
