/*
 * Builds the Menu scene in code and wires its objects into MenuState and the other menu
 * components. Build makes the camera, UI manager and MenuState, then four panels under one
 * UIPanelManager, a PanelSlider with named pages for the levels, results and info panels, and the
 * main menu. It calls the partial hooks for the online, photo and help parts last. Those parts
 * read the static fields Build has filled, such as menuState, resultsPages, infoSlider and
 * infoPages. ChangesPanel ties a button to bringing in a panel, by name, through the shared
 * panelManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Menu scene: the main menu, the levels panel, the results and info panels with their sliders, the
	/// menu's buttons, the watermark and Razor. Other parts of the scene are added by the partial methods below.
	/// </summary>
	public static partial class MenuScene
	{
		/// <summary>
		/// These fields hold nothing until Build has run; the partial parts of MenuScene read them,
		/// so they must be set before the hooks are called.
		/// </summary>
		public static MenuState menuState;
		/// <summary>
		/// ChangesPanel's delegates read this field when a tap happens, not when they are added, so
		/// a later Build changes the manager that older buttons use.
		/// </summary>
		public static UIPanelManager panelManager;
		public static PanelSlider levelsSlider;
		public static PanelSlider resultsSlider;
		public static PanelSlider infoSlider;
		/// <summary>The results slider's pages: leaderboard, achievements, trophy photo, prize.</summary>
		public static GameObject[] resultsPages;
		/// <summary>The info slider's pages: about, help, messages.</summary>
		public static GameObject[] infoPages;

		/// <summary>
		/// Declared here without bodies; a part of the class that implements one supplies its piece
		/// of the scene, and calls to any left unimplemented compile away.
		/// </summary>
		static partial void AddOnline();
		static partial void AddPhoto();
		static partial void AddHelp();

		public static void Build()
		{
			Camera camera = Kit.Camera("Main Camera", true, "MainCamera");
			camera.gameObject.AddComponent<AudioListener>();
			Kit.Add<UIManager>("UIManager");
			Kit.Add<Razor>("Razor");
			AudioSource click = Kit.Add<AudioSource>("ButtonClick");

			menuState = Kit.Add<MenuState>("MenuState");
			Transform root = menuState.transform;
			menuState.backgroundMusic = menuState.gameObject.AddComponent<AudioSource>();
			// 44100 × 60 = 2,646,000 samples of one channel at 44100 Hz, so the looping clip is 60
			// seconds long.
			menuState.backgroundMusic.clip = AudioClip.Create("Music", 44100 * 60, 1, 44100, false, false);
			menuState.backgroundMusic.loop = true;
			menuState.backgroundMusic.playOnAwake = false;
			menuState.quadPrefab = Kit.Prefab("Quad", o => o.AddComponent<MeshRenderer>());
			panelManager = Kit.Add<UIPanelManager>("Menu", root);
			menuState.menuPanelManager = panelManager;

			// The panels are children of the panel manager, and their names must match the strings
			// passed to ChangesPanel, which brings them in by name.
			Transform main = Kit.Obj("MainMenuPanel", panelManager.transform).transform;
			Transform levels = Kit.Obj("LevelsPanel", panelManager.transform).transform;
			Transform results = Kit.Obj("ResultsPanel", panelManager.transform).transform;
			Transform info = Kit.Obj("InfoPanel", panelManager.transform).transform;

			levelsSlider = Slider("LevelsSlider", levels);
			resultsSlider = Slider("ResultsSlider", results);
			infoSlider = Slider("InfoSlider", info);
			// Page order is relied on elsewhere: resultsPages[2] is the trophy page AddPhoto
			// fills, resultsPages[3] the prize page below, and infoPages[0] and [1] the about and
			// help pages AddHelp fills.
			resultsPages = Pages(resultsSlider, "LeaderboardPage", "AchievementsPage", "MakePhotoPage", "PrizePage");
			infoPages = Pages(infoSlider, "AboutPage", "HelpPage", "MessagesPage");
			menuState.levelsPanelSlider = levelsSlider;
			menuState.resultsPanelSlider = resultsSlider;
			menuState.infoPanelSlider = infoSlider;
			// The prize page is the results slider's fourth page, so prizes share that slider.
			menuState.prizePanelSlider = resultsSlider;
			menuState.prizePanel = resultsPages[3];

			LevelsState levelsState = Kit.Add<LevelsState>("LevelsState", levelsSlider.transform);
			levelsState.menuState = menuState;
			levelsState.audioSourceButtonClick = click;
			levelsState.levelPanelPrefab = Kit.Prefab("LevelPanel", LevelPanel);

			// MainMenu reads menuState and panelManager, so it must run after both are set.
			MainMenu(main, click);
			Kit.Add<WatermarkCreator>("WatermarkCreator").watermark = Kit.Prefab("Watermark", o =>
			{
				o.tag = "Watermark";
				o.AddComponent<Watermark>();
			}).GetComponent<Watermark>();

			// The hooks run last because they read the sliders, pages and menuState set above.
			AddOnline();
			AddPhoto();
			AddHelp();
		}

		private static void MainMenu(Transform panel, AudioSource click)
		{
			MainMenuState mainMenu = Kit.Add<MainMenuState>("MainMenuState", panel);
			mainMenu.panelManager = panelManager;
			Transform t = mainMenu.transform;
			mainMenu.bgWide = Kit.Quad("BgWide", t);
			mainMenu.bgNarrow = Kit.Quad("BgNarrow", t);
			mainMenu.plate = Kit.Quad("Plate", t);

			UIButton play = Kit.Button("PlayButton", t).At(0f, 0f, 360f, 120f);
			ChangesPanel(play, "LevelsPanel");
			menuState.playBg = play;
			menuState.title = Kit.Text("Title", t);
			menuState.clientLogoBackground = Kit.Button("ClientLogo", t, mainMenu, "GoToClientWebPage").At(-480f, 270f, 280f, 120f);

			// MainMenuState places the arrow and the bottom buttons; the icons stand in a column above the arrow.
			UIButton arrow = Kit.Button("ArrowToggle", t, mainMenu, "ToggleIcons").At(0f, 0f, 112f, 112f);
			mainMenu.arrowToggle = arrow.gameObject;
			mainMenu.moreButton = Kit.Obj("MoreButton", arrow.transform);
			mainMenu.lessButton = Kit.Obj("LessButton", arrow.transform);

			Transform icons = Kit.Obj("IconPanel", t).transform;
			mainMenu.iconPanel = icons.gameObject;
			mainMenu.infoButton = Kit.Button("InfoButton", icons, menuState, "TransitionToInfo").At(0f, 110f, 96f, 96f);
			ChangesPanel(mainMenu.infoButton, "InfoPanel");
			mainMenu.soundToggle = Kit.Button("SoundToggle", icons, mainMenu, "ToggleSound").At(0f, 210f, 96f, 96f);
			mainMenu.SoundStickerOn = Kit.Obj("SoundStickerOn", mainMenu.soundToggle.transform);
			mainMenu.SoundStickerOff = Kit.Obj("SoundStickerOff", mainMenu.soundToggle.transform);
			mainMenu.vibrationToggle = Kit.Button("VibrationToggle", icons, mainMenu, "ToggleVibration").At(0f, 310f, 96f, 96f);
			mainMenu.VibrationStickerOn = Kit.Obj("VibrationStickerOn", mainMenu.vibrationToggle.transform);
			mainMenu.VibrationStickerOff = Kit.Obj("VibrationStickerOff", mainMenu.vibrationToggle.transform);

			UIButton highscore = Kit.Button("HighscoreButton", t, menuState, "TransitionToScore").At(0f, 0f, 112f, 112f);
			ChangesPanel(highscore, "ResultsPanel");
			UIButton prize = Kit.Button("PrizeButton", t, menuState, "TransitionToPrize").At(0f, 0f, 112f, 112f);
			ChangesPanel(prize, "ResultsPanel");
			UIButton message = Kit.Button("MessageButton", t, menuState, "TransitionToMsg").At(0f, 0f, 112f, 112f);
			ChangesPanel(message, "InfoPanel");
			mainMenu.highscoreButton = highscore.gameObject;
			mainMenu.prizeButton = prize.gameObject;
			mainMenu.messageButton = message.gameObject;

			TrophyReminder reminder = Kit.Add<TrophyReminder>("TrophyReminder", t);
			reminder.highscoreButton = highscore;
			reminder.revealTrophySprite = Kit.Button("RevealTrophy", highscore.transform);
			mainMenu.trophyReminder = reminder;

			TermsOfUse terms = Kit.Add<TermsOfUse>("TermsOfUse", t);
			terms.transform.localPosition = new Vector3(-480f, -330f, 0f);
			Kit.Button("TermsOfUseButton", terms.transform, terms, "ShowTermsOfUse").At(0f, 0f, 240f, 40f);

			// Only these eight buttons get the click sound; ClientLogo, TermsOfUseButton and the
			// sliders' buttons play none.
			foreach (UIButton b in new[] { play, arrow, mainMenu.infoButton, mainMenu.soundToggle, mainMenu.vibrationToggle, highscore, prize, message })
				b.soundOnClick = click;
			menuState.buttons = new[] { highscore, prize, message, mainMenu.infoButton };
			menuState.panes = new[] { Kit.Button("Pane", t) };
			// The assignment expression puts one SpriteText both in terms.text and in the texts
			// array.
			menuState.texts = new[] { terms.text = Kit.Text("TermsOfUseText", terms.transform, "Terms of use") };
		}

		/// <summary>A pager with its BackButton (to the main menu) and next/previous buttons.</summary>
		private static PanelSlider Slider(string name, Transform panel)
		{
			// Each slider gets the same set of buttons: a BackButton that brings in the main menu,
			// and next and previous buttons that call its own NextPanel and PreviousPanel.
			PanelSlider slider = Kit.Add<PanelSlider>(name, panel);
			// MenuState places the BackButton at the bottom left.
			ChangesPanel(Kit.Button("BackButton", slider.transform).At(0f, 0f, 160f, 80f), "MainMenuPanel");
			// Next and previous sit 580 units to either side of the slider's centre.
			slider.nextButton = Kit.Button("NextButton", slider.transform, slider, "NextPanel").At(580f, 0f, 96f, 96f).gameObject;
			slider.previousButton = Kit.Button("PreviousButton", slider.transform, slider, "PreviousPanel").At(-580f, 0f, 96f, 96f).gameObject;
			return slider;
		}

		private static GameObject[] Pages(PanelSlider slider, params string[] names)
		{
			List<GameObject> pages = new List<GameObject>();
			foreach (string name in names)
				pages.Add(Kit.Obj(name, slider.transform));
			// The slider keeps the list itself; ToArray gives the caller a copy in the same order,
			// so changing the returned array does not change the slider's pages.
			slider.panels = pages;
			return pages.ToArray();
		}

		/// <summary>What the editor's panel-change button does: bring that panel in when tapped.</summary>
		public static void ChangesPanel(AutoSpriteControlBase button, string panel)
		{
			// Only a TAP brings the panel in; every other pointer event passes through the
			// delegate with no effect.
			button.AddInputDelegate(delegate (ref POINTER_INFO ptr)
			{
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
					panelManager.BringIn(panel);
			});
		}

		/// <summary>Six level bars, each a button with its stars, texts and image.</summary>
		private static void LevelPanel(GameObject panel)
		{
			for (int i = 1; i <= 6; i++)
			{
				// Bars step down 80 units from y = 120 for the first to y = -280 for the sixth;
				// each button is 70 tall, which leaves a 10-unit gap between bars.
				Transform bar = Kit.Obj("LevelBar" + i, panel.transform, 0f, 200f - 80f * i).transform;
				UIButton button = Kit.Button("Button", bar).At(0f, 0f, 800f, 70f);
				Transform stars = Kit.Obj("StarBar", button.transform).transform;
				for (int s = 1; s <= 3; s++)
					Kit.Obj("Star" + s, stars);
				// Both texts are named "Text" and are told apart only by their parents, LevelText
				// and ScoreText.
				Kit.Text("Text", Kit.Obj("LevelText", bar).transform);
				Kit.Text("Text", Kit.Obj("ScoreText", bar).transform);
				Kit.Quad("Image", bar);
			}
		}
	}
}
