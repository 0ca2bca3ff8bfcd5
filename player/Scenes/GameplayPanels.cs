using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Gameplay scene's pause, save-me and summary panels, in pixel units before the GUI camera (orthographic
	/// size 360, so x runs -640..640 and y -360..360), with every part PauseGame, PauseConfig, SaveMe, SummaryPanel
	/// and HeadAnimator use and each button wired to its script's method. The scene builder calls them after it
	/// made the "UIManager" and "ButtonClick" objects that the scripts find by name.
	/// </summary>
	public static class GameplayPanels
	{
		/// <summary>
		/// The pause overlay: the grey backdrop, the 450 wide panel that PauseGame slides in from the left (its
		/// right edge 50 left of pauseStuff's origin) with the level number and the buttons, and the client
		/// panel that slides in from the right. The buttons stand where PauseConfig expects the editor's layout:
		/// it moves the two toggles into a row under Go to menu and Help between Restart and Go to menu.
		/// </summary>
		public static PauseGame BuildPause(Camera guiCamera)
		{
			// The client logo reports its tap through Razor, which the menu keeps across scenes; a second
			// one removes itself, and a race started directly needs its own.
			Kit.Add<Razor>("Razor");
			PauseGame pause = Kit.Add<PauseGame>("PauseGame", guiCamera.transform);
			Transform p = pause.transform;
			p.localPosition = new Vector3(0f, 0f, 5f);
			pause.pauseCamera = guiCamera;
			pause.paramsFile = Fill.TextAssetFor("Params");

			pause.grey = Kit.Quad("Grey", p).GetComponent<MeshRenderer>();
			pause.grey.transform.localPosition = new Vector3(0f, 0f, 2f);
			pause.grey.transform.localScale = new Vector3(1280f, 720f, 1f);
			pause.grey.material.color = new Color(0f, 0f, 0f, 0.6f);
			pause.pauseCollider = Kit.Obj("PauseCollider", p);
			pause.pauseCollider.layer = LayerMask.NameToLayer("GUI");
			pause.pauseCollider.AddComponent<BoxCollider>();

			pause.pauseStuff = Kit.Obj("PauseStuff", p, -590f);
			Transform stuff = pause.pauseStuff.transform;
			Kit.Sprite("Background", stuff, -275f, 0f, 450f, 720f);
			pause.levelText = Kit.Label("LevelText", stuff, -275f, 290f);
			pause.playButton = Kit.Sprite("PlayButton", stuff, -275f, 200f, 300f, 70f, pause, "Delegate_Play");
			Kit.Label("Caption", pause.playButton.transform, 0f, 0f, "Play");
			pause.restartButton = Kit.Sprite("RestartButton", stuff, -275f, 110f, 300f, 70f, pause, "Delegate_Restart");
			Kit.Label("Caption", pause.restartButton.transform, 0f, 0f, "Restart");
			pause.helpButton = Kit.Sprite("HelpButton", stuff, -275f, -300f, 300f, 70f, pause, "Delegate_ShowHelp");
			Kit.Label("Caption", pause.helpButton.transform, 0f, 0f, "Help");
			pause.goToMenuButton = Kit.Sprite("GoToMenuButton", stuff, -275f, -70f, 300f, 70f, pause, "Delegate_GoToMenu");
			Kit.Label("Caption", pause.goToMenuButton.transform, 0f, 0f, "Menu");
			pause.vibrationButton = Kit.Sprite("VibrationButton", stuff, -335f, -150f, 70f, 70f, pause, "Delegate_ToggleVibration");
			// The on and off stickers lie just behind their button, which takes the touch.
			pause.vibrationOnButton = Kit.Sprite("VibrationOn", pause.vibrationButton.transform, 0f, 0f, 64f, 64f, z: 0.1f);
			pause.vibrationOffButton = Kit.Sprite("VibrationOff", pause.vibrationButton.transform, 0f, 0f, 64f, 64f, z: 0.1f);
			pause.soundsButton = Kit.Sprite("SoundsButton", stuff, -215f, -150f, 70f, 70f, pause, "Delegate_ToggleSounds");
			pause.soundsOnButton = Kit.Sprite("SoundsOn", pause.soundsButton.transform, 0f, 0f, 64f, 64f, z: 0.1f);
			pause.soundsOffButton = Kit.Sprite("SoundsOff", pause.soundsButton.transform, 0f, 0f, 64f, 64f, z: 0.1f);

			// Parked past the right edge until Show slides it in.
			pause.clientStuff = Kit.Obj("ClientStuff", p, 900f).transform;
			pause.clientLogo = Kit.Sprite("ClientLogo", pause.clientStuff, 0f, 0f, 300f, 150f, pause, "OnTapOnLogo");
			pause.clientText = Kit.Label("ClientText", pause.clientStuff, 0f, -100f);
			return pause;
		}

		/// <summary>
		/// The save-me prompt: the counter and the button that pays 200 coins. SaveMe.Start hides and centres it;
		/// Show pops it up over the frozen race.
		/// </summary>
		public static SaveMe BuildSaveMe(Camera guiCamera)
		{
			SaveMe saveMe = Kit.Add<SaveMe>("SaveMe", guiCamera.transform);
			Transform s = saveMe.transform;
			s.localPosition = new Vector3(0f, 0f, 4f);
			Kit.Sprite("Background", s, 0f, 0f, 560f, 360f);
			Kit.Label("Title", s, 0f, 130f, "Save me?");
			saveMe.counterText = Kit.Label("CounterText", s, 0f, 50f, "5");
			saveMe.counterText.characterSize = 64f;
			saveMe.saveMeButton = Kit.Sprite("SaveMeButton", s, 0f, -90f, 320f, 90f, saveMe, "OnSaveMe");
			saveMe.saveMeButton.soundOnClick = Click();
			Kit.Label("Caption", saveMe.saveMeButton.transform, 0f, 0f, "Save me for 200");
			Kit.Sprite("CoinIcon", saveMe.saveMeButton.transform, 140f, 0f, 40f, 40f);
			return saveMe;
		}

		/// <summary>
		/// The results panel. Its buttons wait 720 below in their container and the stars 720 above in theirs
		/// until Show tweens both containers to 0; on a loss PrepareForStars moves Restart and Menu (left of it) half a
		/// slot right and sends Next away. The grey and black backdrops and the frame sprites fade with the panel.
		/// </summary>
		public static SummaryPanel BuildSummary(Camera guiCamera)
		{
			SummaryPanel summary = Kit.Add<SummaryPanel>("SummaryPanel", guiCamera.transform);
			Transform s = summary.transform;
			s.localPosition = new Vector3(0f, 0f, 3f);
			summary.configFile = Fill.TextAssetFor("Config");
			summary.paramsFile = Fill.TextAssetFor("Params");

			summary.greyObject = Backdrop("Grey", s, 1280f, 720f, 3f, new Color(0.2f, 0.2f, 0.2f, 0.6f));
			summary.blackObject = Backdrop("Black", s, 900f, 620f, 2f, new Color(0f, 0f, 0f, 0.8f));
			summary.objects = new[] { summary.greyObject, summary.blackObject };
			summary.sprites = new[] { Kit.Sprite("Frame", s, 0f, 0f, 920f, 640f), Kit.Sprite("RankFrame", s, 0f, -130f, 520f, 36f) };
			summary.endText = Kit.Label("EndText", s, 0f, 300f, "Race over").GetComponent<MeshRenderer>();

			summary.starAndLoseManTweaner = Kit.Obj("StarAndLoseMan", s).transform;
			summary.starsContainer = Kit.Obj("Stars", summary.starAndLoseManTweaner, 0f, 720f).transform;
			summary.greyStars = new Transform[3];
			summary.stars = new Transform[3];
			summary.showStarAudio = new AudioSource[3];
			for (int i = 0; i < 3; i++)
			{
				summary.greyStars[i] = Kit.Sprite("GreyStar" + (i + 1), summary.starsContainer, -150f + 150f * i, 200f, 110f, 110f).transform;
				summary.stars[i] = Kit.Sprite("Star" + (i + 1), summary.starsContainer, -150f + 150f * i, 200f, 110f, 110f).transform;
				summary.showStarAudio[i] = Kit.Sound("ShowStar" + (i + 1), s, 0.5f);
			}
			summary.loseManContainer = Kit.Add<HeadAnimator>("LoseMan", summary.starAndLoseManTweaner);
			summary.loseManContainer.transform.localPosition = new Vector3(0f, 200f, 0f);
			Kit.Sprite("Body", summary.loseManContainer.transform, 0f, -40f, 80f, 100f);
			summary.loseManContainer.head = Kit.Sprite("Head", summary.loseManContainer.transform, 0f, 40f, 70f, 70f).transform;

			summary.winWhiteSprite = Kit.Sprite("WinWhiteSprite", s, 0f, 100f, 420f, 80f);
			summary.loseWhiteSprite = Kit.Sprite("LoseWhiteSprite", s, 0f, 100f, 420f, 80f);
			summary.winSprite = Kit.Sprite("WinSprite", s, 0f, 100f, 400f, 64f);
			summary.loseSprite = Kit.Sprite("LoseSprite", s, 0f, 100f, 400f, 64f);
			summary.winSpriteCaption = Kit.Label("WinCaption", s, 0f, 100f, "You win!");
			summary.loseSpriteCaption = Kit.Label("LoseCaption", s, 0f, 100f, "You lose");
			summary.winText = Kit.Label("WinText", s, 0f, 30f);
			summary.loseText = Kit.Label("LoseText", s, 0f, 30f);
			summary.totalTimeAndGoodAnswers = Kit.Label("SummaryText", s, 0f, -50f).transform;

			summary.rankProgressBar = Kit.Control<UIProgressBar>("RankProgressBar", s);
			summary.rankProgressBar.transform.localPosition = new Vector3(0f, -130f, 0f);
			summary.rankProgressBar.SetSize(500f, 24f);
			summary.rankLockedButton = Kit.Sprite("RankLocked", s, -290f, -130f);
			summary.rankUnlockedButton = Kit.Sprite("RankUnlocked", s, -290f, -130f);
			summary.trophyLockedButton = Kit.Sprite("TrophyLocked", s, 290f, -130f);
			summary.trophyUnlockedButton = Kit.Sprite("TrophyUnlocked", s, 290f, -130f);

			summary.buttonsContainer = Kit.Obj("Buttons", s, 0f, -720f).transform;
			summary.goToMenuContainer = Kit.Obj("GoToMenuContainer", summary.buttonsContainer, -250f, -250f).transform;
			summary.restartContainer = Kit.Obj("RestartContainer", summary.buttonsContainer, 0f, -250f).transform;
			summary.nextContainer = Kit.Obj("NextContainer", summary.buttonsContainer, 250f, -250f).transform;
			summary.restartButton = Kit.Sprite("RestartButton", summary.restartContainer, 0f, 0f, 200f, 80f, summary, "RestartLevel");
			Kit.Label("Caption", summary.restartButton.transform, 0f, 0f, "Restart");
			summary.goToMenuButton = Kit.Sprite("GoToMenuButton", summary.goToMenuContainer, 0f, 0f, 200f, 80f, summary, "SaveAndGoToMenu");
			Kit.Label("Caption", summary.goToMenuButton.transform, 0f, 0f, "Menu");
			summary.nextButton = Kit.Sprite("NextButton", summary.nextContainer, 0f, 0f, 200f, 80f, summary, "SaveAndGoToNextOne");
			Kit.Label("Caption", summary.nextButton.transform, 0f, 0f, "Next");

			summary.winAudio = Kit.Sound("Win", s, 2f);
			summary.loseAudio = Kit.Sound("Lose", s, 2f);
			// A one-shot burst that removes its copy once its particles are gone.
			summary.starParticlePrefab = Kit.Prefab("StarParticles", o =>
			{
				ParticleSystem burst = o.AddComponent<CFX_AutoDestructShuriken>().GetComponent<ParticleSystem>();
				burst.loop = false;
				burst.duration = 1f;
				burst.startLifetime = 1f;
			}).transform;
			return summary;
		}

		/// <summary>The scene's click sound, found by name as the scripts find it.</summary>
		private static AudioSource Click()
		{
			GameObject click = GameObject.Find("ButtonClick");
			return click != null ? click.GetComponent<AudioSource>() : null;
		}

		private static MeshRenderer Backdrop(string name, Transform parent, float w, float h, float z, Color color)
		{
			MeshRenderer backdrop = Kit.Quad(name, parent).GetComponent<MeshRenderer>();
			backdrop.transform.localPosition = new Vector3(0f, 0f, z);
			backdrop.transform.localScale = new Vector3(w, h, 1f);
			backdrop.material.color = color;
			return backdrop;
		}
	}
}
