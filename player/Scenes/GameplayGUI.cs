using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Gameplay scene's GUI in pixel units before the GUI camera: the race HUD (RaceGUI), and the
	/// pause, save-me, summary and coin shop panels with their buttons.
	/// </summary>
	public static partial class GameplayScene
	{
		/// <summary>The item slots of the tutorial pages, in the order of the level's item table.</summary>
		private static readonly string[] TUTORIAL_ITEMS = { "Coin", "Bomb", "FirstAidKit", "Invulnerability", "JumpLeft", "JumpRight", "LessTime", "MoreTime", "Nitro", "NoControl", "SloMo", "SwitchedSteering" };

		private static readonly string[] POWERUPS = { "Invulnerability", "Nitro", "NoControl", "SloMo", "SwitchedSteering" };

		internal static RaceGUI RaceGui(Camera guiCamera, Camera carCamera, Transform car)
		{
			RaceGUI gui = Kit.Add<RaceGUI>("RaceGUI", guiCamera.transform);
			gui.transform.localPosition = new Vector3(0f, 0f, 10f);
			Transform t = gui.transform;
			gui.raceCamera = gui.guiCamera = guiCamera;
			gui.mainCamera = carCamera;
			gui.car = car;

			gui.topBg = Kit.Sprite("TopBg", t, 0f, 330f, 1280f, 60f);
			gui.bottomBg = Kit.Sprite("BottomBg", t, 0f, -330f, 1280f, 60f);
			gui.pauseButton = Kit.Sprite("PauseButton", t, -460f, 315f, 64f, 64f, gui, "OnPausePressed");
			gui.scoreSpriteText = Kit.Label("ScoreText", t, 460f, 315f);
			gui.comboSpriteText = Kit.Label("ComboText", t, 420f, 220f);
			gui.hpEmptyImage = Kit.Sprite("HpEmpty", t, -300f, 330f, 200f, 20f);
			gui.hpProgressBar = Kit.Sprite<UIProgressBar>("HpBar", t, -300f, 330f, 200f, 20f);
			gui.hpIconRedImage = Kit.Sprite("HpIconRed", t, -420f, 330f, 24f, 24f);
			gui.timeEmptyImage = Kit.Sprite("TimeEmpty", t, -300f, 300f, 200f, 20f);
			gui.timeProgressBar = Kit.Sprite<UIProgressBar>("TimeBar", t, -300f, 300f, 200f, 20f);
			gui.timeIconRedImage = Kit.Sprite("TimeIconRed", t, -420f, 300f, 24f, 24f);
			gui.objectiveEmptyImage = Kit.Sprite("ObjectiveEmpty", t, 0f, 325f, 400f, 24f);
			gui.objectiveProgressBar = Kit.Sprite<UIProgressBar>("ObjectiveBar", t, 0f, 325f, 400f, 24f);
			// Widened across the screen by MiddleFitter, behind the pause button that it passes.
			gui.objectiveProgressBarBorder = Kit.Sprite<BTButton>("ObjectiveBorder", t, 0f, 325f, 412f, 30f, null, "", 0.1f);
			MiddleFitter fitter = gui.objectiveProgressBarBorder.gameObject.AddComponent<MiddleFitter>();
			fitter.raceCamera = guiCamera;
			fitter.button = gui.objectiveProgressBarBorder;
			gui.objectiveSpriteText = Kit.Label("ObjectiveText", t, 0f, 290f);
			gui.pipeImage = Kit.Sprite("PipeImage", gui.objectiveProgressBar.transform, 0f, 0f, 6f, 30f);
			GatePipe pipe = gui.pipeImage.gameObject.AddComponent<GatePipe>();
			pipe.lightOff = Kit.Sprite("LightOff", gui.pipeImage.transform, 0f, 20f, 12f, 12f);
			pipe.lightHit = Kit.Sprite("LightHit", gui.pipeImage.transform, 0f, 20f, 12f, 12f);
			pipe.lightMissed = Kit.Sprite("LightMissed", gui.pipeImage.transform, 0f, 20f, 12f, 12f);
			gui.nitroModeIcon = Kit.Sprite("NitroModeIcon", t, -230f, 325f, 40f, 40f).gameObject;
			gui.destructionModeIcon = Kit.Sprite("DestructionModeIcon", t, -230f, 325f, 40f, 40f).gameObject;
			gui.gatesModeIcon = Kit.Sprite("GatesModeIcon", t, -230f, 325f, 40f, 40f).gameObject;

			Transform powerups = Kit.Obj("Powerups", t, 0f, 220f).transform;
			gui.powerups = new GameObject[POWERUPS.Length];
			gui.powerupsTime = new SpriteText[POWERUPS.Length];
			for (int i = 0; i < POWERUPS.Length; i++)
			{
				gui.powerups[i] = Kit.Sprite("Powerup" + POWERUPS[i], powerups, 0f, 0f).gameObject;
				// Tinted as Game tints the items themselves.
				if (POWERUPS[i] == "Invulnerability" || POWERUPS[i] == "SloMo")
					gui.powerups[i].AddComponent<GoodItemBackgroundColorizer>();
				else
					gui.powerups[i].AddComponent<BadItemBackgroundColorizer>();
				gui.powerupsTime[i] = Kit.Label("Time", gui.powerups[i].transform, 0f, -45f);
			}

			// Steering: RaceGUI.Awake stretches the areas over the left and right 40% of the screen; nitro
			// sits in the middle.
			// The areas take the touches in front of the arrow and nitro sprites that they cover.
			gui.leftArrowArea = Kit.Sprite("LeftArrowArea", t, -1f, -160f, 1f, 400f, gui, "OnLeftArrowPressed", -0.5f);
			gui.rightArrowArea = Kit.Sprite("RightArrowArea", t, 1f, -160f, 1f, 400f, gui, "OnRightArrowPressed", -0.5f);
			gui.nitroArea = Kit.Sprite("NitroArea", t, 0f, -250f, 256f, 220f, gui, "OnNitroPressed", -0.5f);
			gui.arrowLeftButton = Kit.Sprite("ArrowLeftButton", t, -450f, -280f, 128f, 128f);
			gui.arrowRightButton = Kit.Sprite("ArrowRightButton", t, 450f, -280f, 128f, 128f);
			gui.nitroButtonReleased = Kit.Sprite("NitroButtonReleased", t, 0f, -280f, 128f, 128f);
			gui.nitroButtonPressed = Kit.Sprite("NitroButtonPressed", t, 0f, -280f, 128f, 128f);
			gui.nitroButtonWhite = Kit.Sprite("NitroButtonWhite", gui.nitroButtonPressed.transform, 0f, 0f, 140f, 140f);

			SpriteText endOfTime = Kit.Label("EndOfTimeText", t, 0f, 60f, "Time's up!");
			gui.endOfTimeText = endOfTime.gameObject.AddComponent<EndOfTimeText>();
			gui.frame = Kit.Obj("Frame", t);
			gui.frameBottom = Kit.Quad("FrameBottom", gui.frame.transform);
			gui.frameLeft = Kit.Quad("FrameLeft", gui.frame.transform);
			gui.frameRight = Kit.Quad("FrameRight", gui.frame.transform);
			gui.frameTop = Kit.Quad("FrameTop", gui.frame.transform);
			gui.nitroFrameColor = new Color(0f, 0.63f, 1f, 1f);
			gui.sloMoFrameColor = new Color(0.6f, 0.3f, 1f, 1f);

			gui.countdown0 = Kit.Sprite("Countdown0", t, 0f, 100f, 256f, 128f);
			gui.countdown1 = Kit.Sprite("Countdown1", t, 0f, 100f, 128f, 128f);
			gui.countdown2 = Kit.Sprite("Countdown2", t, 0f, 100f, 128f, 128f);
			gui.countdown3 = Kit.Sprite("Countdown3", t, 0f, 100f, 128f, 128f);
			gui.audioCountdown = Kit.Sound("Countdown", t, 4f);
			gui.carPopupText = Kit.Label("CarPopupText", t, 0f, 0f);
			gui.coinPrefab = Resources.Load("Coin") as GameObject;
			Tutorial(gui);
			return gui;
		}

		/// <summary>The tutorial pages: the goal, then what to collect and what to avoid, with an item slot
		/// for each item type and four captions beside the slots.</summary>
		private static void Tutorial(RaceGUI gui)
		{
			// In front of the steering areas, which it covers.
			Transform t = Kit.Obj("Tutorial", gui.transform, 0f, 0f, -1f).transform;
			gui.tutorial = t.gameObject;
			Kit.Sprite("TutorialBackground", t, 0f, 0f, 800f, 500f);
			gui.tutorialNitro = Kit.Obj("TutorialNitro", t);
			gui.tutorialNitroText = Kit.Label("NitroText", gui.tutorialNitro.transform, 0f, 50f);
			gui.tutorialDestruction = Kit.Obj("TutorialDestruction", t);
			gui.tutorialDestructionText = Kit.Label("DestructionText", gui.tutorialDestruction.transform, 0f, 50f);
			gui.tutorialGates = Kit.Obj("TutorialGates", t);
			gui.tutorialGatesText = Kit.Label("GatesText", gui.tutorialGates.transform, 0f, 50f);
			gui.tutorialCollect = Kit.Obj("TutorialCollect", t);
			gui.tutorialCollectCaption = Kit.Label("CollectCaption", gui.tutorialCollect.transform, 0f, 200f);
			gui.tutorialAvoid = Kit.Obj("TutorialAvoid", t);
			gui.tutorialAvoidCaption = Kit.Label("AvoidCaption", gui.tutorialAvoid.transform, 0f, 200f);
			Transform items = Kit.Obj("TutorialItems", t, -150f).transform;
			gui.tutorialItems = new Transform[TUTORIAL_ITEMS.Length];
			for (int i = 0; i < TUTORIAL_ITEMS.Length; i++)
			{
				gui.tutorialItems[i] = Kit.Obj("TutorialItem" + TUTORIAL_ITEMS[i], items).transform;
				// The coin slot gets a real coin from RaceGUI.Awake.
				if (i > 0)
					Part("Model", gui.tutorialItems[i]).transform.localScale = new Vector3(50f, 50f, 50f);
			}
			gui.tutorialItemsTexts = new SpriteText[4];
			for (int i = 0; i < 4; i++)
				gui.tutorialItemsTexts[i] = Kit.Label("ItemText" + (i + 1), t, 50f, 0f);
			List<SpriteText> texts = new List<SpriteText> { gui.tutorialNitroText, gui.tutorialDestructionText, gui.tutorialGatesText, gui.tutorialCollectCaption, gui.tutorialAvoidCaption };
			texts.AddRange(gui.tutorialItemsTexts);
			gui.tutorialTexts = texts.ToArray();
			gui.tutorialButtonNext = Kit.Sprite("TutorialNextButton", t, 300f, -200f, 160f, 64f, gui, "Delegate_NextTutorial").gameObject;
			gui.tutorialButtonStart = Kit.Sprite("TutorialStartButton", t, 300f, -200f, 160f, 64f, gui, "Delegate_SkipTutorial").gameObject;
		}

		/// <summary>The pause, save-me and summary panels (GameplayPanels) and the coin shop (as in CarSelection).</summary>
		private static void Panels(Camera guiCamera)
		{
			GameplayPanels.BuildPause(guiCamera);
			GameplayPanels.BuildSaveMe(guiCamera);
			GameplayPanels.BuildSummary(guiCamera);

			CarSelectionScene.Shop(guiCamera.transform, 2f, click);
		}
	}
}
