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

		/// <summary>A button with its sprite's renderer (the scripts switch it), size and place.</summary>
		private static UIButton Sprite(string name, Transform parent, float x, float y, float w = 64f, float h = 64f, MonoBehaviour script = null, string method = "")
		{
			return Control<UIButton>(name, parent, x, y, w, h, script, method);
		}

		private static T Control<T>(string name, Transform parent, float x, float y, float w, float h, MonoBehaviour script = null, string method = "") where T : AutoSpriteControlBase
		{
			T control = Kit.Control<T>(name, parent, script, method);
			control.gameObject.AddComponent<MeshRenderer>();
			control.transform.localPosition = new Vector3(x, y, 0f);
			control.width = w;
			control.height = h;
			return control;
		}

		private static SpriteText Label(string name, Transform parent, float x, float y, string text = "")
		{
			SpriteText label = Kit.Text(name, parent, text);
			label.gameObject.AddComponent<MeshRenderer>();
			label.transform.localPosition = new Vector3(x, y, 0f);
			label.characterSize = 32f;
			label.anchor = SpriteText.Anchor_Pos.Middle_Center;
			return label;
		}

		internal static RaceGUI RaceGui(Camera guiCamera, Camera carCamera, Transform car)
		{
			RaceGUI gui = Kit.Add<RaceGUI>("RaceGUI", guiCamera.transform);
			gui.transform.localPosition = new Vector3(0f, 0f, 10f);
			Transform t = gui.transform;
			gui.raceCamera = gui.guiCamera = guiCamera;
			gui.mainCamera = carCamera;
			gui.car = car;

			gui.topBg = Sprite("TopBg", t, 0f, 330f, 1280f, 60f);
			gui.bottomBg = Sprite("BottomBg", t, 0f, -330f, 1280f, 60f);
			gui.pauseButton = Sprite("PauseButton", t, -460f, 315f, 64f, 64f, gui, "OnPausePressed");
			gui.scoreSpriteText = Label("ScoreText", t, 460f, 315f);
			gui.comboSpriteText = Label("ComboText", t, 420f, 220f);
			gui.hpEmptyImage = Sprite("HpEmpty", t, -300f, 330f, 200f, 20f);
			gui.hpProgressBar = Control<UIProgressBar>("HpBar", t, -300f, 330f, 200f, 20f);
			gui.hpIconRedImage = Sprite("HpIconRed", t, -420f, 330f, 24f, 24f);
			gui.timeEmptyImage = Sprite("TimeEmpty", t, -300f, 300f, 200f, 20f);
			gui.timeProgressBar = Control<UIProgressBar>("TimeBar", t, -300f, 300f, 200f, 20f);
			gui.timeIconRedImage = Sprite("TimeIconRed", t, -420f, 300f, 24f, 24f);
			gui.objectiveEmptyImage = Sprite("ObjectiveEmpty", t, 0f, 325f, 400f, 24f);
			gui.objectiveProgressBar = Control<UIProgressBar>("ObjectiveBar", t, 0f, 325f, 400f, 24f);
			gui.objectiveProgressBarBorder = Control<BTButton>("ObjectiveBorder", t, 0f, 325f, 412f, 30f);
			gui.objectiveSpriteText = Label("ObjectiveText", t, 0f, 290f);
			gui.pipeImage = Sprite("PipeImage", gui.objectiveProgressBar.transform, 0f, 0f, 6f, 30f);
			GatePipe pipe = gui.pipeImage.gameObject.AddComponent<GatePipe>();
			pipe.lightOff = Sprite("LightOff", gui.pipeImage.transform, 0f, 20f, 12f, 12f);
			pipe.lightHit = Sprite("LightHit", gui.pipeImage.transform, 0f, 20f, 12f, 12f);
			pipe.lightMissed = Sprite("LightMissed", gui.pipeImage.transform, 0f, 20f, 12f, 12f);
			gui.nitroModeIcon = Sprite("NitroModeIcon", t, -230f, 325f, 40f, 40f).gameObject;
			gui.destructionModeIcon = Sprite("DestructionModeIcon", t, -230f, 325f, 40f, 40f).gameObject;
			gui.gatesModeIcon = Sprite("GatesModeIcon", t, -230f, 325f, 40f, 40f).gameObject;

			Transform powerups = Kit.Obj("Powerups", t, 0f, 220f).transform;
			gui.powerups = new GameObject[POWERUPS.Length];
			gui.powerupsTime = new SpriteText[POWERUPS.Length];
			for (int i = 0; i < POWERUPS.Length; i++)
			{
				gui.powerups[i] = Sprite("Powerup" + POWERUPS[i], powerups, 0f, 0f).gameObject;
				gui.powerupsTime[i] = Label("Time", gui.powerups[i].transform, 0f, -45f);
			}

			// Steering: RaceGUI.Awake stretches the areas over the left and right 40% of the screen; nitro
			// sits in the middle.
			gui.leftArrowArea = Sprite("LeftArrowArea", t, -1f, -160f, 1f, 400f, gui, "OnLeftArrowPressed");
			gui.rightArrowArea = Sprite("RightArrowArea", t, 1f, -160f, 1f, 400f, gui, "OnRightArrowPressed");
			gui.nitroArea = Sprite("NitroArea", t, 0f, -250f, 256f, 220f, gui, "OnNitroPressed");
			// The areas take the touches in front of the arrow and nitro sprites that they cover.
			foreach (UIButton area in new[] { gui.leftArrowArea, gui.rightArrowArea, gui.nitroArea })
				area.transform.localPosition += new Vector3(0f, 0f, -0.5f);
			gui.arrowLeftButton = Sprite("ArrowLeftButton", t, -450f, -280f, 128f, 128f);
			gui.arrowRightButton = Sprite("ArrowRightButton", t, 450f, -280f, 128f, 128f);
			gui.nitroButtonReleased = Sprite("NitroButtonReleased", t, 0f, -280f, 128f, 128f);
			gui.nitroButtonPressed = Sprite("NitroButtonPressed", t, 0f, -280f, 128f, 128f);
			gui.nitroButtonWhite = Sprite("NitroButtonWhite", gui.nitroButtonPressed.transform, 0f, 0f, 140f, 140f);

			SpriteText endOfTime = Label("EndOfTimeText", t, 0f, 60f, "Time's up!");
			gui.endOfTimeText = endOfTime.gameObject.AddComponent<EndOfTimeText>();
			gui.frame = Kit.Obj("Frame", t);
			gui.frameBottom = Kit.Quad("FrameBottom", gui.frame.transform);
			gui.frameLeft = Kit.Quad("FrameLeft", gui.frame.transform);
			gui.frameRight = Kit.Quad("FrameRight", gui.frame.transform);
			gui.frameTop = Kit.Quad("FrameTop", gui.frame.transform);
			gui.nitroFrameColor = new Color(0f, 0.63f, 1f, 1f);
			gui.sloMoFrameColor = new Color(0.6f, 0.3f, 1f, 1f);

			gui.countdown0 = Sprite("Countdown0", t, 0f, 100f, 256f, 128f);
			gui.countdown1 = Sprite("Countdown1", t, 0f, 100f, 128f, 128f);
			gui.countdown2 = Sprite("Countdown2", t, 0f, 100f, 128f, 128f);
			gui.countdown3 = Sprite("Countdown3", t, 0f, 100f, 128f, 128f);
			gui.audioCountdown = Sound("Countdown", t, 4f);
			gui.carPopupText = Label("CarPopupText", t, 0f, 0f);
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
			Sprite("TutorialBackground", t, 0f, 0f, 800f, 500f);
			gui.tutorialNitro = Kit.Obj("TutorialNitro", t);
			gui.tutorialNitroText = Label("NitroText", gui.tutorialNitro.transform, 0f, 50f);
			gui.tutorialDestruction = Kit.Obj("TutorialDestruction", t);
			gui.tutorialDestructionText = Label("DestructionText", gui.tutorialDestruction.transform, 0f, 50f);
			gui.tutorialGates = Kit.Obj("TutorialGates", t);
			gui.tutorialGatesText = Label("GatesText", gui.tutorialGates.transform, 0f, 50f);
			gui.tutorialCollect = Kit.Obj("TutorialCollect", t);
			gui.tutorialCollectCaption = Label("CollectCaption", gui.tutorialCollect.transform, 0f, 200f);
			gui.tutorialAvoid = Kit.Obj("TutorialAvoid", t);
			gui.tutorialAvoidCaption = Label("AvoidCaption", gui.tutorialAvoid.transform, 0f, 200f);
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
				gui.tutorialItemsTexts[i] = Label("ItemText" + (i + 1), t, 50f, 0f);
			List<SpriteText> texts = new List<SpriteText> { gui.tutorialNitroText, gui.tutorialDestructionText, gui.tutorialGatesText, gui.tutorialCollectCaption, gui.tutorialAvoidCaption };
			texts.AddRange(gui.tutorialItemsTexts);
			gui.tutorialTexts = texts.ToArray();
			gui.tutorialButtonNext = Sprite("TutorialNextButton", t, 300f, -200f, 160f, 64f, gui, "Delegate_NextTutorial").gameObject;
			gui.tutorialButtonStart = Sprite("TutorialStartButton", t, 300f, -200f, 160f, 64f, gui, "Delegate_SkipTutorial").gameObject;
		}

		/// <summary>The pause, save-me and summary panels (GameplayPanels) and the coin shop.</summary>
		private static void Panels(Camera guiCamera)
		{
			GameplayPanels.BuildPause(guiCamera);
			GameplayPanels.BuildSaveMe(guiCamera);
			GameplayPanels.BuildSummary(guiCamera);

			BuyCoins shop = Kit.Add<BuyCoins>("BuyCoins", guiCamera.transform);
			shop.transform.localPosition = new Vector3(0f, 0f, 2f);
			shop.panel = Kit.Obj("BuyCoinsPanel", shop.transform);
			Transform panel = shop.panel.transform;
			shop.coinsText = Label("CoinsText", panel, 0f, 200f);
			string[] packs = { "Small", "Medium", "Big" };
			for (int i = 0; i < packs.Length; i++)
				Sprite(packs[i] + "PackButton", panel, -300f + 300f * i, 0f, 200f, 120f, shop, "Buy" + packs[i] + "Pack").soundOnClick = click;
			Sprite("CloseButton", panel, 0f, -200f, 180f, 64f, shop, "Close").soundOnClick = click;
		}
	}
}
