/*
 * Drives the race HUD: score, HP, time and objective bars, powerup icons, combo text, gate
 * markers, the pre-race tutorial pages, the 3-2-1 countdown and a coloured screen frame for nitro
 * and slow motion. Gameplay code pushes target values through the public setters, and FixedUpdate
 * eases the displayed score, HP, powerup positions and frame alpha toward them each physics step.
 * Awake lays widgets out for the camera width, and Start applies JSON colours and builds the frame
 * and powerup slots. Powerup calls depend on the slot array that Start creates. The tutorial pages
 * advance in a fixed order and, once closed, start the countdown, which FixedUpdate then runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class RaceGUI : MonoBehaviour
{
	public delegate void ButtonDelegate();

	/// <summary>
	/// Input callbacks the owner assigns; the private On...Pressed methods below forward to them
	/// and log a warning when one is left unassigned.
	/// </summary>
	public ButtonDelegate onLeftArrowPressed;
	public ButtonDelegate onRightArrowPressed;
	public ButtonDelegate onNitroPressed;
	public ButtonDelegate onPausePressed;

	private const float POWERUP_HIDE_Y = -500f;
	private const float NITRO_FRAME_THICKNESS = 256f;
	private const float HIDE_COMBO_DIFF_X = 100f;

	public float powerupSpacing = 100f;

	/// <summary>
	/// Powerup ids, used as indices into powerups, powerupsTime and powerupsDestPos. Awake's loop
	/// hides ids 0 through 4.
	/// </summary>
	public const int INVULNERABILITY = 0;
	public const int NITRO = 1;
	public const int NO_CONTROL = 2;
	public const int SLO_MO = 3;
	public const int SWITCHED_STEERING = 4;

	public UIButton nitroButtonPressed;
	public UIButton nitroButtonReleased;
	public UIButton nitroButtonWhite;
	private float storedNitroButtonPressedWidth;
	private float storedNitroButtonPressedHeight;
	private float storedNitroButtonWhiteWidth;
	private float storedNitroButtonWhiteHeight;
	public UIButton leftArrowArea;
	public UIButton rightArrowArea;
	public UIButton nitroArea;
	public SpriteText scoreSpriteText;
	public SpriteText objectiveSpriteText;
	public SpriteText comboSpriteText;
	private Vector3 storedComboSpritePos;
	public UIProgressBar hpProgressBar;
	public UIProgressBar timeProgressBar;
	public UIProgressBar objectiveProgressBar;
	public BTButton objectiveProgressBarBorder;
	public Camera raceCamera;
	public GameObject[] powerups;
	public SpriteText[] powerupsTime;
	/// <summary>
	/// Target local position of each powerup icon. FixedUpdate moves each icon 10% of the way
	/// toward its target every step. The array is created only in Start.
	/// </summary>
	private Vector3[] powerupsDestPos;
	private float powerupsY;
	public TextAsset jsonParams;
	public UIButton arrowLeftButton;
	public UIButton arrowRightButton;
	public UIButton pauseButton;
	public UIButton topBg;
	public UIButton bottomBg;
	public UIButton hpEmptyImage;
	public UIButton timeEmptyImage;
	public UIButton objectiveEmptyImage;
	public UIButton pipeImage;
	public UIButton hpIconRedImage;
	public UIButton timeIconRedImage;

	public EndOfTimeText endOfTimeText;

	public GameObject frame;
	public GameObject frameBottom;
	public GameObject frameLeft;
	public GameObject frameRight;
	public GameObject frameTop;
	public Color nitroFrameColor;
	public Color sloMoFrameColor;
	/// <summary>
	/// Shared alpha of the screen frame. It eases toward the larger of the nitro and slow-motion
	/// target alphas.
	/// </summary>
	private float frameCurrentAlpha;
	private float nitroTargetAlpha;
	private float sloMoTargetAlpha;
	private bool nitroEffectActive;
	private bool sloMoEffectActive;

	public GameObject nitroModeIcon;
	public GameObject destructionModeIcon;
	public GameObject gatesModeIcon;

	public UIButton countdown0;
	public UIButton countdown1;
	public UIButton countdown2;
	public UIButton countdown3;

	public Camera mainCamera;
	public Camera guiCamera;
	public SpriteText carPopupText;
	public Transform car;

	public GameObject tutorial;
	public Transform[] tutorialItems;
	public GameObject coinPrefab;

	/// <summary>
	/// Parsed JSON shared by every instance and parsed lazily on first GetRoot call. It stays
	/// cached across scene reloads because it is static.
	/// </summary>
	private static JSONObject jsonRoot;
	private JSONObject GetRoot()
	{
		if (jsonRoot == null)
		{
			jsonRoot = JSONObject.Parse(jsonParams.text);
		}
		return jsonRoot;
	}

	public GameObject tutorialButtonNext;
	public GameObject tutorialButtonStart;
	public GameObject tutorialNitro;
	public GameObject tutorialGates;
	public GameObject tutorialDestruction;
	public GameObject tutorialCollect;
	public GameObject tutorialAvoid;
	public SpriteText[] tutorialItemsTexts;
	public SpriteText tutorialCollectCaption;
	public SpriteText tutorialAvoidCaption;
	public SpriteText tutorialDestructionText;
	public SpriteText tutorialNitroText;
	public SpriteText tutorialGatesText;
	public SpriteText[] tutorialTexts;

	public AudioSource audioCountdown;

	private enum TutorialState : int
	{
		TARGET = 0,
		COLLECT = 1,
		AVOID = 2,
		HIDDEN = 3
	}

	/// <summary>
	/// Reads the "raceGui" colours from a fresh parse of the JSON and reads the "summaryPanel"
	/// colours from the cached root. The pipe template is coloured and then deactivated, so every
	/// clone made by AddPipe inherits that colour while the template itself stays hidden.
	/// </summary>
	private void SetupColors()
	{
		JSONObject root = JSONObject.Parse(jsonParams.text).GetObject("raceGui");
		Color arrowsAndPauseColor = MenuState.GetColor(root.GetObject("arrowsAndPauseColor"));
		arrowLeftButton.SetColor(arrowsAndPauseColor);
		arrowRightButton.SetColor(arrowsAndPauseColor);
		pauseButton.SetColor(arrowsAndPauseColor);
		scoreSpriteText.SetColor(MenuState.GetColor(root.GetObject("pointsColor")));
		objectiveSpriteText.SetColor(MenuState.GetColor(root.GetObject("objectiveFontColor")));
		Color topBackgroundColor = MenuState.GetColor(root.GetObject("topBackgroundColor"));
		topBg.SetColor(topBackgroundColor);
		bottomBg.SetColor(topBackgroundColor);
		Color nitroColor = MenuState.GetColor(root.GetObject("nitroColor"));
		nitroButtonPressed.SetColor(nitroColor);
		nitroButtonReleased.SetColor(nitroColor);
		hpProgressBar.SetColor(MenuState.GetColor(root.GetObject("hpFilledColor")));
		hpEmptyImage.SetColor(MenuState.GetColor(root.GetObject("hpEmptyColor")));
		timeProgressBar.SetColor(MenuState.GetColor(root.GetObject("timeFilledColor")));
		timeEmptyImage.SetColor(MenuState.GetColor(root.GetObject("timeEmptyColor")));
		objectiveProgressBar.SetColor(MenuState.GetColor(root.GetObject("objectiveFilledColor")));
		objectiveEmptyImage.SetColor(MenuState.GetColor(root.GetObject("objectiveEmptyColor")));
		Color powerupsTextColor = MenuState.GetColor(root.GetObject("powerupsTextColor"));
		for (int i = 0; i < powerupsTime.Length; i++)
		{
			powerupsTime[i].SetColor(powerupsTextColor);
		}
		pipeImage.SetColor(MenuState.GetColor(root.GetObject("objectivePipeColor")));
		pipeImage.gameObject.SetActive(false);
		JSONObject summaryPanelRoot = GetRoot().GetObject("summaryPanel");
		tutorialButtonNext.GetComponent<UIButton>().SetColor(MenuState.GetColor(summaryPanelRoot.GetObject("color")));
		tutorialButtonStart.GetComponent<UIButton>().SetColor(MenuState.GetColor(summaryPanelRoot.GetObject("color")));
		Color tutorialTextColor = MenuState.GetColor(summaryPanelRoot.GetObject("textColor"));
		for (int i = 0; i < tutorialTexts.Length; i++)
		{
			tutorialTexts[i].SetColor(tutorialTextColor);
		}
	}

	private static RaceGUI instance = null;
	/// <summary>
	/// Lazily finds the GameObject named "RaceGUI" and caches its component. OnDestroy clears the
	/// cache so a reloaded scene finds its new copy instead of a destroyed one.
	/// </summary>
	public static RaceGUI Instance
	{
		get
		{
			if(instance == null)
			{
				instance = GameObject.Find("RaceGUI").GetComponent<RaceGUI>();
			}
			return instance;
		}
	}

	public void OnDestroy()
	{
		instance = null;
	}

	public void SetNitro(bool nitro)
	{
		nitroButtonPressed.gameObject.SetActive(nitro);
		nitroButtonReleased.gameObject.SetActive(!nitro);
	}

	/// <summary>
	/// Only raises the frame's target alpha; FixedUpdate fades it. When nitro ends while slow
	/// motion is still on, zeroing the nitro colour's alpha makes FixedUpdate stop painting the
	/// side strips with nitro and hand them to slow motion.
	/// </summary>
	public void SetNitroEffect(bool nitro)
	{
		nitroEffectActive = nitro;

		nitroTargetAlpha = nitro ? 1.0f : 0.0f;
		if (nitro)
		{
			frame.SetActive(true);
		}
		else if (sloMoEffectActive)
		{
			// Reset frame for slo mo
			nitroFrameColor.a = 0.0f;
		}
	}

	public void SetSloMoEffect(bool sloMo)
	{
		sloMoEffectActive = sloMo;

		sloMoTargetAlpha = sloMo ? 1.0f : 0.0f;
		if (sloMo)
		{
			frame.SetActive(true);
		}
		else if (nitroEffectActive)
		{
			// Reset frame for nitro
			sloMoFrameColor.a = 0.0f;
		}
	}

	private float showedScore;
	private int score;

	/// <summary>
	/// Sets only the target; FixedUpdate moves the shown score 10% closer each step. From 0 toward
	/// 100 the shown values run 10, 19, 27.1 and so on. The WithoutAnim variant snaps both values.
	/// </summary>
	public void SetScore(int newScore)
	{
		score = newScore;
	}

	public void SetScoreWithoutAnim(int newScore)
	{
		showedScore = newScore;
		score = newScore;
	}

	private float hp = 1f;
	private float showedHp = 1f;

	/// <summary>
	/// Target HP is eased at 5% per step in FixedUpdate and is compared with lowHpThreshold in
	/// Update to flash the red icon.
	/// </summary>
	public void SetHP(float newHp)
	{
		hp = newHp;
	}

	public void SetHPWithoutAnim(float newHp)
	{
		hp = newHp;
		showedHp = newHp;
	}

	private float time = 0f;

	/// <summary>
	/// Unlike HP, time goes straight to the bar without easing. The stored value drives the
	/// low-time flash in Update.
	/// </summary>
	public void SetTime(float newTime)
	{
		time = newTime;
		timeProgressBar.Value = newTime;
	}

	public void SetObjective(float obj)
	{
		// Values outside 0..1 are clamped, so 1.3 shows a full bar.
		objectiveProgressBar.Value = Mathf.Clamp01(obj);
	}

	public void ShowEndOfTimeText()
	{
		endOfTimeText.gameObject.SetActive(true);
		endOfTimeText.StartAnimation();
	}

	private List<int> showedPowerups = new List<int>(5);

	/// <summary>
	/// A duplicate id is ignored. A new id is appended, so icons are laid out in the order they
	/// were shown.
	/// </summary>
	public void ShowPowerup(int id)
	{
		if(showedPowerups.Contains(id))
		{
			return;
		}

		showedPowerups.Add(id);
		PositionPowerups();
		// hack position
		Vector3 localPosition = powerups[id].transform.localPosition;
		// Snaps x to the new slot so the icon only slides vertically into place. This needs
		// powerupsDestPos, so it must not run before Start.
		powerups[id].transform.localPosition = new Vector3(powerupsDestPos[id].x, localPosition.y, localPosition.z);
	}

	/// <summary>
	/// Formats to two decimals by truncation. 3.456 gives time100 345, digits 3, 4 and 5, and the
	/// text "3.45". Values of 10 or more simply get a longer integer part.
	/// </summary>
	public void SetPowerupTime(int id, float time)
	{
		int time100 = (int)(time * 100f);
		int digit0 = time100 / 100;
		int digit1 = (time100 % 100 - time100 % 10)/10;
		int digit2 = time100 % 10;
		string text = digit0.ToString()+"."+digit1.ToString()+digit2.ToString();
		powerupsTime[id].Text = text;
	}

	/// <summary>
	/// Unknown ids return early. Because of that, Awake's hide loop does nothing on the empty list
	/// and never reaches powerupsDestPos before Start allocates it.
	/// </summary>
	public void HidePowerup(int id)
	{
		if (!showedPowerups.Contains(id))
		{
			return;
		}

		showedPowerups.Remove(id);
		PositionPowerups();
	}

	public void HideObjectiveProgressBar()
	{
		objectiveEmptyImage.gameObject.SetActive(false);
		objectiveProgressBar.gameObject.SetActive(false);
		objectiveProgressBarBorder.gameObject.SetActive(false);
	}

	public void SetObjectiveText(string text)
	{
		objectiveSpriteText.Text = text;
	}

	/// <summary>
	/// Cancels any running tween first so a show and a hide never fight over x. It then slides back
	/// to the position stored in Awake, which is 100 units left of where HideCombo parks the text.
	/// </summary>
	public void ShowCombo(string text)
	{
		comboSpriteText.Text = text;
		LeanTween.cancel(comboSpriteText.gameObject);
		LeanTween.moveLocalX(comboSpriteText.gameObject, storedComboSpritePos.x, 0.5f).setEase(LeanTweenType.easeOutCirc);
	}

	public void HideCombo()
	{
		LeanTween.cancel(comboSpriteText.gameObject);
		LeanTween.moveLocalX(comboSpriteText.gameObject, storedComboSpritePos.x + HIDE_COMBO_DIFF_X, 0.5f).setEase(LeanTweenType.easeInCirc);
	}

	private List<GatePipe> pipes = new List<GatePipe>();

	/// <summary>
	/// Maps t from 0..1 onto the objective bar's width, centred on the bar. With width 800 and t
	/// 0.25, x = -400 + 200 = -200. Pipes are indexed in the order they are added, and gate ids are
	/// looked up by that index.
	/// </summary>
	public void AddPipe(float t)
	{
		float width = objectiveProgressBar.width;
		UIButton pipe = (UIButton)Instantiate(pipeImage);
		pipe.gameObject.SetActive(true);
		pipe.transform.parent = pipeImage.transform.parent;
		Vector3 localPosition = pipeImage.transform.localPosition;
		pipe.transform.localPosition = new Vector3(-width/2.0f + t*width, localPosition.y, localPosition.z);
		pipes.Add(pipe.GetComponent<GatePipe>());
	}

	public void OnMissedGate(int gateId)
	{
		// Ids at or beyond the number of pipes added are ignored.
		if(gateId < pipes.Count)
		{
			pipes[gateId].OnMissed();
		}
	}

	public void OnHitGate(int gateId)
	{
		if(gateId < pipes.Count)
		{
			pipes[gateId].OnHit();
		}
	}

	public void ShowModeIcon(GameState.Mode mode)
	{
		nitroModeIcon.SetActive(mode == GameState.Mode.Nitro);
		destructionModeIcon.SetActive(mode == GameState.Mode.Destruction);
		gatesModeIcon.SetActive(mode == GameState.Mode.Gates);
	}

	private float countdownTimer = 100.0f;
	private bool countdownStarted = false;
	/// <summary>
	/// Runs only once per component; later calls do nothing. Resetting the timer from 100 to 0 is
	/// what makes the countdown visible in FixedUpdate.
	/// </summary>
	private void StartCountdown()
	{
		if(!countdownStarted)
		{
			audioCountdown.Play();
			countdownStarted = true;
			countdownTimer = 0.0f;
		}
	}

	public bool ShowingCountdown()
	{
		// The timer starts at 100 and is capped there, so this is false until StartCountdown
		// resets it and again after 4 seconds.
		return countdownTimer < 4.0f;
	}

	/// <summary>
	/// Projects the car from the main camera's view into the GUI camera's world space via viewport
	/// coordinates, so the popup sits over the car, 100 units higher.
	/// </summary>
	public void ShowPopup(string text)
	{
		SpriteText popup = (SpriteText)Instantiate(carPopupText);
		popup.transform.position = guiCamera.ViewportToWorldPoint(mainCamera.WorldToViewportPoint(car.position)) + 
										new Vector3(0.0f, 100.0f, 0.0f); // pixel offset
		popup.Text = text;
		popup.gameObject.AddComponent<FadePopupOut>();
	}

	/// <summary>
	/// Fills the target page text from JSON templates, with times rounded to nearest by +0.5. It
	/// then splits the level's enabled items into collect and avoid lists of at most four each.
	/// </summary>
	public void ShowTutorial(GameState.LevelSpecific level)
	{
		// Counts showings for TutorialFirstTime, which is true only while fewer than two showings
		// have happened.
		tutorialShowCounter++;
		tutorialState = TutorialState.TARGET;
		JSONObject tutorialRoot = GetRoot().GetObject("tutorial");
		switch (level.mode)
		{
			case GameState.Mode.Nitro:
				tutorialNitroText.Text = tutorialRoot.GetString("nitroText").Replace("{NitroSeconds}", "" + (int)(level.goalNitro + 0.5f)).Replace("{Time}", "" + (int)(level.time + 0.5f));
				break;
			case GameState.Mode.Destruction:
				tutorialDestructionText.Text = tutorialRoot.GetString("destructionText").Replace("{Goal}", "" + level.goalDestruction).Replace("{Time}", "" + (int)(level.time + 0.5f));
				break;
			case GameState.Mode.Gates:
				// Bonus time as a rounded percentage of the level time. For example, 6 s of 60 s
				// gives 10.5, which truncates to 10.
				int gateBonusTime = (int)(100.0f * level.goalGates.gateBonusTime / level.time + 0.5f);
				tutorialGatesText.Text = tutorialRoot.GetString("gatesText").Replace("{Distance}", "" + (int)(level.goalGates.distance + 0.5f)).Replace("{Time}", "" + (int)(level.time + 0.5f)).Replace("{BonusTime}", "" + gateBonusTime);
				break;
			default:
				Debug.LogError("Unsupported mode");
				break;
		}
		tutorial.SetActive(true);
		tutorialNitro.SetActive(level.mode == GameState.Mode.Nitro);
		tutorialDestruction.SetActive(level.mode == GameState.Mode.Destruction);
		tutorialGates.SetActive(level.mode == GameState.Mode.Gates);
		tutorialCollect.SetActive(false);
		tutorialAvoid.SetActive(false);
		// Clears the previous showing's lists, because the arrays are reused and
		// Delegate_NextTutorial treats null entries as empty slots.
		for (int i = 0; i < 4; i++)
		{
			tutorialCollectItems[i] = null;
			tutorialAvoidItems[i] = null;
			tutorialCollectTexts[i] = string.Empty;
			tutorialAvoidTexts[i] = string.Empty;
		}
		for (int i = 0; i < tutorialItemsTexts.Length; i++)
		{
			tutorialItemsTexts[i].Text = string.Empty;
		}
		int collectIndex = 0; 
		int avoidIndex = 0;
		for (int i = 0; i < level.items.Length; i++)
		{
			if(level.items[i].enabled)
			{
				if(level.items[i].isHelpful)
				{
					if(collectIndex < tutorialCollectItems.Length)
					{
						// Item icons are picked by the level item's index, so tutorialItems must
						// be ordered like level.items.
						tutorialCollectItems[collectIndex] = tutorialItems[i];
						tutorialCollectTexts[collectIndex] = tutorialRoot.GetString(level.items[i].itemType);
						collectIndex++;
					}
					else
					{
						Debug.LogError("Too many elements to collect!");
					}
				}
				else
				{
					if(avoidIndex < tutorialAvoidItems.Length)
					{
						tutorialAvoidItems[avoidIndex] = tutorialItems[i];
						tutorialAvoidTexts[avoidIndex] = tutorialRoot.GetString(level.items[i].itemType);
						avoidIndex++;
					}
					else
					{
						Debug.LogError("Too many elements to avoid!");
					}
				}
			}
		}
		for (int i = 0; i < tutorialItems.Length; i++)
		{
			tutorialItems[i].gameObject.SetActive(false);
		}
		float itemSpacing = 100.0f;
		// Stacks the icons vertically, centred on zero. Three items at spacing 100 land at y =
		// 100, 0 and -100.
		for (int i = 0; i < collectIndex; i++)
		{
			tutorialCollectItems[i].localPosition = new Vector3(0.0f, (float)(collectIndex-1)/2.0f * itemSpacing - (float)i * itemSpacing, 0.0f);
		}
		for (int i = 0; i < avoidIndex; i++)
		{
			tutorialAvoidItems[i].localPosition = new Vector3(0.0f, (float)(avoidIndex-1)/2.0f * itemSpacing - (float)i * itemSpacing, 0.0f);
		}
		tutorialShowCollect = collectIndex > 0;
		tutorialShowAvoid = avoidIndex > 0;
		// Next is shown when a collect or avoid page follows; otherwise Start is shown.
		bool tutorialMultiPage = tutorialShowCollect || tutorialShowAvoid;
		tutorialButtonNext.SetActive(tutorialMultiPage);
		tutorialButtonStart.SetActive(!tutorialMultiPage);
	}

	private int tutorialShowCounter = 0;
	public bool TutorialFirstTime()
	{
		return tutorialShowCounter < 2;
	}
	/// <summary>
	/// HIDDEN is both the initial state and the state after the tutorial closes. ShowingTutorial
	/// uses it, and FixedUpdate's countdown is halted while the tutorial shows.
	/// </summary>
	private TutorialState tutorialState = TutorialState.HIDDEN;
	private bool tutorialShowCollect = true;
	private bool tutorialShowAvoid = true;
	private Transform[] tutorialCollectItems = new Transform[4];
	private Transform[] tutorialAvoidItems = new Transform[4];
	private string[] tutorialCollectTexts = new string[4];
	private string[] tutorialAvoidTexts = new string[4];

	public bool ShowingTutorial()
	{
		return tutorialState != TutorialState.HIDDEN;
	}

	/// <summary>
	/// Advances TARGET to COLLECT to AVOID, skipping empty pages. It first hides the current page,
	/// then picks the next state, then shows that page. Each text label i is moved to the height of
	/// icon i. Reaching HIDDEN falls through to Delegate_SkipTutorial, which starts the countdown.
	/// </summary>
	void Delegate_NextTutorial()
	{
		TutorialState newState = TutorialState.HIDDEN;
		if(tutorialState == TutorialState.TARGET)
		{
			tutorialNitro.SetActive(false);
			tutorialDestruction.SetActive(false);
			tutorialGates.SetActive(false);
		} 
		else if(tutorialState == TutorialState.COLLECT)
		{
			for (int i = 0; i < tutorialCollectItems.Length; i++)
			{
				if(tutorialCollectItems[i] != null)
				{
					tutorialCollectItems[i].gameObject.SetActive(false);
				}
			}
			tutorialCollect.SetActive(false);
		}
		else if(tutorialState == TutorialState.AVOID)
		{
			tutorialAvoid.SetActive(false);
		}

		if(tutorialState == TutorialState.TARGET)
		{
			if(tutorialShowCollect)
			{
				newState = TutorialState.COLLECT;
			}
			else if(tutorialShowAvoid)
			{
				newState = TutorialState.AVOID;
			}
			else
			{
				newState = TutorialState.HIDDEN;
			}
		}
		else if(tutorialState == TutorialState.COLLECT)
		{
			if(tutorialShowAvoid)
			{
				newState = TutorialState.AVOID;
			}
			else
			{
				newState = TutorialState.HIDDEN;
			}
		}
		else
		{
			newState = TutorialState.HIDDEN;
			tutorial.SetActive(false);
		}
		tutorialState = newState;
		
		if(tutorialState == TutorialState.COLLECT)
		{
			tutorialCollect.SetActive(true);
			for (int i = 0; i < tutorialCollectItems.Length; i++)
			{
				if(tutorialCollectItems[i] != null)
				{
					tutorialCollectItems[i].gameObject.SetActive(true);
					Vector3 localPosition = tutorialItemsTexts[i].transform.localPosition;
					tutorialItemsTexts[i].transform.localPosition = new Vector3(localPosition.x, tutorialCollectItems[i].transform.localPosition.y, localPosition.z);
					tutorialItemsTexts[i].Text = tutorialCollectTexts[i];
				}
				else
				{
					tutorialItemsTexts[i].Text = string.Empty;
				}
			}
			bool tutorialMultiPage = tutorialShowAvoid;
			tutorialButtonNext.SetActive(tutorialMultiPage);
			tutorialButtonStart.SetActive(!tutorialMultiPage);
		}
		else if(tutorialState == TutorialState.AVOID)
		{
			tutorialAvoid.SetActive(true);
			for (int i = 0; i < tutorialAvoidItems.Length; i++)
			{
				if(tutorialAvoidItems[i] != null)
				{
					tutorialAvoidItems[i].gameObject.SetActive(true);
					Vector3 localPosition = tutorialItemsTexts[i].transform.localPosition;
					tutorialItemsTexts[i].transform.localPosition = new Vector3(localPosition.x, tutorialAvoidItems[i].transform.localPosition.y, localPosition.z);
					tutorialItemsTexts[i].Text = tutorialAvoidTexts[i];
				}
				else
				{
					tutorialItemsTexts[i].Text = string.Empty;
				}
			}
			bool tutorialMultiPage = false;
			tutorialButtonNext.SetActive(tutorialMultiPage);
			tutorialButtonStart.SetActive(!tutorialMultiPage);
		}
		else
		{
			Delegate_SkipTutorial();
		}
	}

	/// <summary>
	/// Closes the tutorial from any page and starts the countdown, which runs only once.
	/// </summary>
	void Delegate_SkipTutorial()
	{
		tutorial.SetActive(false);
		tutorialState = TutorialState.HIDDEN;
		StartCountdown();
	}

	private float lowHpThreshold = 0.25f;
	private float lowTimeThreshold = 0.15f;
	private void SetLowHpThreshold(float threshold)
	{
		lowHpThreshold = threshold;
	}
	private void SetLowTimeThreshold(float threshold)
	{
		lowTimeThreshold = threshold;
	}

	private void Awake()
	{
		// Creates a non-rotating coin under the first tutorial slot on the GUI layer, scaled up
		// for display.
		GameObject tutorialCoin = (GameObject)Instantiate(Resources.Load("Coin"));
		tutorialCoin.transform.parent = tutorialItems[0].transform;
		ElvaTixUtils.SetLayerRecursively(tutorialCoin, LayerMask.NameToLayer("GameplayGUI"));
		tutorialCoin.transform.localPosition = Vector3.zero;
		tutorialCoin.transform.localScale = new Vector3(50.0f, 50.0f, 50.0f);
		tutorialCoin.GetComponent<ItemController>().rotating = false;
		tutorialCoin.AddComponent<TutorialPowerupAnimator>();

		SetNitro(false);
		SetNitroEffect(false);
		SetHPWithoutAnim(1.0f);
		SetTime(1.0f);
		SetScoreWithoutAnim(0);
		SetObjective(0.0f);
		// Every powerup icon shares the first icon's authored y as its visible height.
		powerupsY = powerups[0].transform.localPosition.y;
		for (int i = 0; i < 5; i++)
		{
			HidePowerup(i);
		}
		leftArrowArea.renderer.enabled = false;
		rightArrowArea.renderer.enabled = false;
		nitroArea.renderer.enabled = false;

		PositionChildren();

		// Each arrow area spans 40% of the camera width and sits flush with its edge. A 1365-unit
		// wide view gives areas about 546 wide centred about 409 from the middle.
		float cameraWidth = raceCamera.orthographicSize * raceCamera.aspect * 2.0f;
		float arrowAreaWidth = cameraWidth/2.5f;
		leftArrowArea.transform.localScale = new Vector3(arrowAreaWidth, 1.0f, 1.0f);
		rightArrowArea.transform.localScale = new Vector3(arrowAreaWidth, 1.0f, 1.0f);
		Vector3 leftLocalPosition = leftArrowArea.transform.localPosition;
		leftArrowArea.transform.localPosition = new Vector3(-cameraWidth/2.0f + arrowAreaWidth/2.0f, leftLocalPosition.y, leftLocalPosition.z);
		rightArrowArea.transform.localPosition = new Vector3(cameraWidth/2.0f - arrowAreaWidth/2.0f, leftLocalPosition.y, leftLocalPosition.z);
		storedComboSpritePos = comboSpriteText.transform.localPosition;
		// Starts the combo text parked 100 units to the right, so the first ShowCombo slides it
		// in.
		comboSpriteText.transform.localPosition = comboSpriteText.transform.localPosition + new Vector3(HIDE_COMBO_DIFF_X, 0.0f, 0.0f);

		// Base sizes for the pulsing nitro button in Update. They are stored so the scale is
		// applied to the original size rather than compounding.
		storedNitroButtonPressedWidth = nitroButtonPressed.width;
		storedNitroButtonPressedHeight = nitroButtonPressed.height;
		storedNitroButtonWhiteWidth = nitroButtonWhite.width;
		storedNitroButtonWhiteHeight = nitroButtonWhite.height;
		
		tutorial.SetActive(false);

		// Setup progress bar
		float progressBarWidth = cameraWidth - 2.0f * 170.0f - 270.0f;
		// The bar takes the camera width minus fixed margins, and the border is 12 units wider to
		// frame it.
		objectiveProgressBar.width = progressBarWidth;
		objectiveEmptyImage.width = progressBarWidth;
		objectiveProgressBarBorder.width = progressBarWidth + 12.0f;
		Vector3 progressBarPos = objectiveProgressBar.transform.localPosition;
		objectiveProgressBar.transform.localPosition = new Vector3(35.0f, progressBarPos.y, progressBarPos.z);
		progressBarPos = objectiveProgressBarBorder.transform.localPosition;
		objectiveProgressBarBorder.transform.localPosition = new Vector3(35.0f, progressBarPos.y, progressBarPos.z);
	}

	/// <summary>
	/// Pushes every child left or right by the amount the camera's half width exceeds 500, so side
	/// widgets hug the screen edges. Children at exactly x = 0 stay put.
	/// </summary>
	private void PositionChildren()
	{
		float edgeOffset = raceCamera.orthographicSize * raceCamera.aspect -500.0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			Vector3 localPosition = child.localPosition;
			if (child.localPosition.x < 0.0f)
			{
				child.localPosition = new Vector3(localPosition.x - edgeOffset, localPosition.y, localPosition.z);
			}
			else if (child.localPosition.x > 0.0f)
			{
				child.localPosition = new Vector3(localPosition.x + edgeOffset, localPosition.y, localPosition.z);
			}
		}
	}

	/// <summary>
	/// Centres the visible icons around x = 0 in list order. Three icons at spacing 100 start at
	/// -150 + 50 = -100, giving -100, 0 and 100. Hidden icons keep their x and drop to y -500.
	/// </summary>
	private void PositionPowerups()
	{
		float startX = -(float)(showedPowerups.Count)/2f * powerupSpacing + powerupSpacing/2f;
		for (int i = 0; i < showedPowerups.Count; i++)
		{
			int id = showedPowerups[i];
			Vector3 localPosition = powerupsDestPos[id];
			powerupsDestPos[id] = new Vector3(startX, localPosition.y, localPosition.z);
			startX += powerupSpacing;
		}
		for (int i = 0; i < powerups.Length; i++)
		{
			Vector3 localPosition = powerupsDestPos[i];
			powerupsDestPos[i] = new Vector3(localPosition.x, showedPowerups.Contains(i) ? powerupsY : POWERUP_HIDE_Y, localPosition.z);
		}
	}

	/// <summary>
	/// Inactive digits are skipped. The progress is clamped to 0..1 and put through a back-style
	/// ease that overshoots: 0 maps to 0, 0.5 to about 1.088, and 1 to 1. That value becomes the
	/// digit's scale.
	/// </summary>
	private void easeCountdown(float val, Transform t)
	{
		if (!t.gameObject.activeInHierarchy)
		{
			return;
		}

		val = Mathf.Clamp(val, 0.0f, 1.0f);

		float s = 1.70158f;
		val = val / (1.0f) - 1.0f;
		val = val * val * ((s + 1.0f) * val + s) + 1.0f;

		t.localScale = new Vector3(val, val, 1.0f);
	}

	void Start()
	{
		SetupColors();
		JSONObject tutorialRoot = GetRoot().GetObject("tutorial");
		tutorialCollectCaption.Text = tutorialRoot.GetString("collectCaption");
		tutorialAvoidCaption.Text = tutorialRoot.GetString("avoidCaption");

		// Frame size uses the screen's aspect ratio. The strips' x scale carries the 256-unit
		// thickness and their y scale carries the edge length. Each strip is placed so its outer
		// edge lies one unit past the view border.
		float height = raceCamera.orthographicSize * 2.0f;
		Vector2 cameraViewSize = new Vector2((float)Screen.width / (float)Screen.height * height, height);
		frameCurrentAlpha = 0.0f;
		nitroTargetAlpha = 0.0f;
		sloMoTargetAlpha = 0.0f;
		nitroEffectActive = false;
		sloMoEffectActive = false;
		nitroFrameColor.a = 0.0f;
		sloMoFrameColor.a = 0.0f;
		// Set colors here instead of SetupColors, since the material is dynamically created and the color reset at runtime
		frameBottom.renderer.material.color = nitroFrameColor;
		frameLeft.renderer.material.color = nitroFrameColor;
		frameRight.renderer.material.color = nitroFrameColor;
		frameTop.renderer.material.color = nitroFrameColor;
		frameBottom.transform.localScale = new Vector3(NITRO_FRAME_THICKNESS, cameraViewSize.x, 1.0f);
		frameBottom.transform.localPosition = new Vector3(0.0f, (-cameraViewSize.y + NITRO_FRAME_THICKNESS) * 0.5f - 1.0f, 0.0f);
		frameLeft.transform.localScale = new Vector3(NITRO_FRAME_THICKNESS, cameraViewSize.y, 1.0f);
		frameLeft.transform.localPosition = new Vector3((-cameraViewSize.x + NITRO_FRAME_THICKNESS) * 0.5f - 1.0f, 0.0f, 0.0f);
		frameRight.transform.localScale = new Vector3(NITRO_FRAME_THICKNESS, cameraViewSize.y, 1.0f);
		frameRight.transform.localPosition = new Vector3((cameraViewSize.x - NITRO_FRAME_THICKNESS) * 0.5f + 1.0f, 0.0f, 0.0f);
		frameTop.transform.localScale = new Vector3(NITRO_FRAME_THICKNESS, cameraViewSize.x, 1.0f);
		frameTop.transform.localPosition = new Vector3(0.0f, (cameraViewSize.y - NITRO_FRAME_THICKNESS) * 0.5f + 1.0f, 0.0f);

		endOfTimeText.gameObject.SetActive(false);

		// Every powerup slot starts hidden at y -500, and the icons are moved there immediately so
		// they do not slide in from their authored place.
		powerupsDestPos = new Vector3[powerups.Length];
		for (int i = 0; i < powerupsDestPos.Length; i++)
		{
			powerupsDestPos[i] = new Vector3(0.0f, POWERUP_HIDE_Y, powerups[i].transform.localPosition.z);
			powerups[i].transform.localPosition = powerupsDestPos[i];
		}
	}

	void Update()
	{
		// Real time keeps these animations running while gameplay time is paused.
		float realWithoutPause = Time.realtimeSinceStartup;
		int msWithoutPause = (int)(realWithoutPause * 2.0f * 1000.0f);
		// Sawtooth pulse that falls from 1.2 to 1.0 every 0.375 real seconds. At 1.0 s, 2000 % 750
		// = 500, which gives a scale of about 1.067.
		float scale = 1.0f + (1.0f - (float)(msWithoutPause % 750) / 750.0f) * 0.2f;
		if (nitroButtonPressed.gameObject.activeSelf)
		{
			nitroButtonPressed.SetSize(storedNitroButtonPressedWidth * scale, storedNitroButtonPressedHeight * scale);
			nitroButtonWhite.SetSize(storedNitroButtonWhiteWidth * scale, storedNitroButtonWhiteHeight * scale);
		}

		float flashFrequency = 0.5f;
		// Flashes with a two-second period. The time icon uses a quarter-period phase shift, so it
		// is brightest when the HP icon is dark.
		float flashing = Mathf.Abs(Mathf.Sin(realWithoutPause * Mathf.PI * flashFrequency));
		hpIconRedImage.renderer.enabled = hp <= lowHpThreshold;
		if(hpIconRedImage.renderer.enabled)
		{
			hpIconRedImage.SetColor(new Color(1.0f, 1.0f, 1.0f, flashing));
		}
		flashing = Mathf.Abs(Mathf.Sin(realWithoutPause * Mathf.PI * flashFrequency + Mathf.PI/2.0f));
		timeIconRedImage.renderer.enabled = time <= lowTimeThreshold;
		if(timeIconRedImage.renderer.enabled)
		{
			timeIconRedImage.SetColor(new Color(1.0f, 1.0f, 1.0f, flashing));
		}
	}

	public void UpdateHpNow()
	{
		showedHp = hp;
		hpProgressBar.Value = showedHp;
		Debug.Log("HP = "+hp);
	}

	void FixedUpdate()
	{
		// Eases the shown score and HP toward their targets. The score is rounded to nearest for
		// display.
		showedScore = showedScore * 0.9f + score * 0.1f;
		scoreSpriteText.Text = "" + (int)(showedScore + 0.5f);

		showedHp = showedHp * 0.95f + hp * 0.05f;
		hpProgressBar.Value = showedHp;

		for (int i = 0; i < powerups.Length; i++)
		{
			powerups[i].transform.localPosition = 0.9f * powerups[i].transform.localPosition + 0.1f * powerupsDestPos[i];
		}

		// The countdown advances only while the game is unpaused and no tutorial shows. Until
		// StartCountdown runs, the timer sits at 100, above 3.5, so no countdown audio plays.
		if(!PauseGame.IsPaused() && !ShowingTutorial())
		{
			if(countdownTimer <= 3.5f)
			{
				if(!audioCountdown.isPlaying)
				{
					audioCountdown.Play();
				}
			}
			countdownTimer+=Time.fixedDeltaTime;
		}
		else
		{
			if(countdownTimer <= 3.5f)
			{
				if(audioCountdown.isPlaying)
				{
					audioCountdown.Pause();
				}
			}
		}
		if(countdownTimer > 100.0f)
		{
			countdownTimer = 100.0f;
		}
		// Each digit is shown for one second: countdown3 for 0–1, countdown2 for 1–2, countdown1
		// for 2–3 and countdown0 for 3–4.
		countdown0.gameObject.SetActive(countdownTimer > 3.0f && countdownTimer < 4.0f);
		countdown1.gameObject.SetActive(countdownTimer > 2.0f && countdownTimer < 3.0f);
		countdown2.gameObject.SetActive(countdownTimer > 1.0f && countdownTimer < 2.0f);
		countdown3.gameObject.SetActive(countdownTimer > 0.0f && countdownTimer < 1.0f);

		easeCountdown(countdownTimer-3.0f  , countdown0.transform);
		easeCountdown(countdownTimer-2.0f  , countdown1.transform);
		easeCountdown(countdownTimer-1.0f  , countdown2.transform);
		easeCountdown(countdownTimer	   , countdown3.transform);

		float targetAlpha = Mathf.Max (nitroTargetAlpha, sloMoTargetAlpha);
		// Moves 5% of the remaining gap each step and snaps once within 0.05, so the fade reaches
		// its target exactly and the frame can switch off at 0.
		if (Mathf.Abs(frameCurrentAlpha - targetAlpha) < 0.05f)
		{
			frameCurrentAlpha = targetAlpha;
		}
		else
		{
			frameCurrentAlpha = Mathf.Lerp (frameCurrentAlpha, targetAlpha, 0.05f);
		}

		if(frame.activeSelf && frameCurrentAlpha == 0)
		{
			frame.SetActive(false);
		}

		// When both effects are on, nitro colours the left and right strips and slow motion
		// colours the top and bottom. A colour whose alpha is still above zero keeps painting
		// during its fade-out, even after its effect ended.
		if (nitroEffectActive || nitroFrameColor.a > 0.0f)
		{
			nitroFrameColor.a = frameCurrentAlpha;
			
			frameLeft.renderer.material.color = nitroFrameColor;
			frameRight.renderer.material.color = nitroFrameColor;

			if (sloMoEffectActive || sloMoFrameColor.a > 0.0f)
			{
				sloMoFrameColor.a = frameCurrentAlpha;

				frameBottom.renderer.material.color = sloMoFrameColor;
				frameTop.renderer.material.color = sloMoFrameColor;
			}
			else
			{
				frameBottom.renderer.material.color = nitroFrameColor;
				frameTop.renderer.material.color = nitroFrameColor;
			}
		}
		else if (sloMoEffectActive || sloMoFrameColor.a > 0.0f)
		{
			sloMoFrameColor.a = frameCurrentAlpha;
			
			frameLeft.renderer.material.color = sloMoFrameColor;
			frameRight.renderer.material.color = sloMoFrameColor;
			frameBottom.renderer.material.color = sloMoFrameColor;
			frameTop.renderer.material.color = sloMoFrameColor;
		}
	}

	private void OnLeftArrowPressed()
	{
		if(onLeftArrowPressed != null)
		{
			onLeftArrowPressed();
		}
		else
		{
			Debug.LogWarning("You have to assign this delegate!");
		}
	}
	
	private void OnRightArrowPressed()
	{
		if(onRightArrowPressed != null)
		{
			onRightArrowPressed();
		}
		else
		{
			Debug.LogWarning("You have to assign this delegate!");
		}
	}

	private void OnNitroPressed()
	{
		if(onNitroPressed != null)
		{
			onNitroPressed();
		}
		else
		{
			Debug.LogWarning("You have to assign this delegate!");
		}
	}

	private void OnPausePressed()
	{
		if(onPausePressed != null)
		{
			onPausePressed();
		}
		else
		{
			Debug.LogWarning("You have to assign this delegate!");
		}
	}
}
