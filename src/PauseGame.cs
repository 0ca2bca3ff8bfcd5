/*
 * Runs the pause overlay. Show slides the button panel in from the left, slides the client block
 * in from past the right edge and fades a grey overlay in. Hide reverses these moves, but the
 * static paused flag is cleared only when the panel's slide-out finishes. Update mirrors paused
 * into the panel's active state and the on/off button pairs every frame. Start reads colours and
 * client text from JSON params, syncs sound and vibration with GameStateBase and starts an endless
 * pulse of the client block. The tweens and the pulse ignore Time.timeScale.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class PauseGame : MonoBehaviour
{
	/// <summary>
	/// Width of the pause panel in world units. Show starts the panel this far left of its resting
	/// x, and the client block is centred in the screen width left over to the panel's right.
	/// </summary>
	private const float BACKGROUND_WIDTH = 450.0f;
	public enum State
	{
		HIDDEN,
		SHOWED
	};
	/// <summary>
	/// Cached by Instance and cleared in OnDestroy, so the next access looks the scene up again.
	/// </summary>
	private static PauseGame instance;
    public GameObject pauseStuff;
	public GameObject pauseCollider;
	public UIButton vibrationButton;
	public UIButton vibrationOnButton;
	public UIButton vibrationOffButton;
	public UIButton soundsButton;
	public UIButton soundsOnButton;
	public UIButton soundsOffButton;
	public UIButton playButton;
	public UIButton restartButton;
	public UIButton goToMenuButton;
	public UIButton helpButton;
	public SpriteText levelText;
	public TextAsset paramsFile;
	public MeshRenderer grey;
	public UIButton clientLogo;
	public SpriteText clientText;
	public Transform clientStuff;
	public Camera pauseCamera;
	private State state;
	/// <summary>
	/// These flags are static, so they outlive any one instance. Start reloads vibration and sounds
	/// from GameStateBase and resets paused.
	/// </summary>
	public static bool vibration = true;
	private static bool sounds = true;
	private static bool paused = false;
	/// <summary>
	/// The grey overlay's original colour, captured in Start before the material is zeroed;
	/// TweenGrey scales its alpha.
	/// </summary>
	private Color storedGreyColor;

	/// <summary>
	/// Visible world width of the pause camera, set in Awake.
	/// </summary>
	private float screenWidth = 0.0f;

	public static PauseGame Instance {
		get {
			// Looks up the scene object named PauseGame on first use; if that object is missing,
			// the lookup fails.
			if ( instance == null) {
				instance = GameObject.Find("PauseGame").GetComponent<PauseGame>();
			} 
			return instance;
		}
	}

	public void OnDestroy()
	{
		instance = null;
	}

	public static bool IsPaused() {
		return paused;
	}
	
	public void Show() {
		// Repeated calls while shown do nothing; state starts as HIDDEN, the enum's default value.
		if(state == State.SHOWED) {
			return;
		}
		// Appends the 1-based level number to the label from params, so currentLevel 0 is shown as
		// 1.
		levelText.Text = MenuState.jsonParamsRoot.GetString("level1") + " " + (GameStateBase.currentLevel + 1);
		// paused turns true at once, so Update activates the panel on the frame the slide begins.
		paused = true;
		// The panel rests 500 units right of the screen's left edge. With screenWidth 1600 it
		// rests at -300 and starts at -750.
		float newX = - screenWidth / 2.0f + 500f;
		Vector3 p;
		p = pauseStuff.transform.position;
		pauseStuff.transform.position = new Vector3(newX - BACKGROUND_WIDTH, p.y, p.z);
		iTween.MoveTo(pauseStuff.gameObject, iTween.Hash("x", newX, "easeType", iTween.EaseType.easeOutExpo, "time", 1f, "islocal", false, "ignoretimescale", true));

		// Centre of the space right of the panel. With screenWidth 1600 this is 450 + 575 - 800 =
		// 225.
		float clientNewX = BACKGROUND_WIDTH + (screenWidth - BACKGROUND_WIDTH) / 2.0f - screenWidth / 2.0f;
		// Start x lies half the padded block width past the right screen edge, so the block begins
		// fully off screen; y is reset to 0.
		float clientNewLocalX = screenWidth / 2.0f + (GetClientStuffWidth() / 2.0f);
		p = clientStuff.transform.position;
		clientStuff.transform.position = new Vector3(clientNewLocalX, 0, p.z);
		iTween.MoveTo(clientStuff.gameObject, iTween.Hash("x", clientNewX, "easeType", iTween.EaseType.easeOutExpo, "time", 1f, "islocal", false, "ignoretimescale", true));

		// Stacks the logo above the text around the block's origin. With text height 40 and logo
		// height 100, the logo sits at y 20 and the text at 20 - 50 - 20 = -50; empty text gives
		// height 0 and centres the logo.
		float newClientLogoY = ClientTextHeight() / 2.0f;
		p = clientLogo.transform.localPosition;
		clientLogo.transform.localPosition = new Vector3(p.x, newClientLogoY, p.z);
		float newClientTextY = newClientLogoY - clientLogo.height / 2.0f - ClientTextHeight()/ 2.0f; 
		p = clientText.transform.localPosition;
		clientText.transform.localPosition = new Vector3(p.x, newClientTextY, p.z);
		TweenIn_Grey();
		state = State.SHOWED;
	}

	public void Hide()
	{
		if(state == State.HIDDEN) {
			return;
		}
		// state flips at once, but paused stays true until the panel tween calls TurnPauseOff, so
		// Update keeps the panel active during the slide-out.
		TweenOut_Grey();
		float newX = - screenWidth / 2.0f + 500f;
		iTween.MoveTo(pauseStuff.gameObject, iTween.Hash("x", newX - BACKGROUND_WIDTH, "easeType", iTween.EaseType.easeOutExpo, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "TurnPauseOff", "islocal", false, "ignoretimescale", true));


		// Sends the client block back to the off-screen x that Show started it from.
		float clientNewLocalX = screenWidth / 2.0f + (GetClientStuffWidth() / 2.0f);
		iTween.MoveTo(clientStuff.gameObject, iTween.Hash("x", clientNewLocalX, "easeType", iTween.EaseType.easeOutExpo, "time", 1f, "islocal", false, "ignoretimescale", true));
		state = State.HIDDEN;
	}

    private float ClientTextHeight() {
        if (string.IsNullOrEmpty(clientText.Text)) {
            return 0.0f;
        } else {
            // Text counts as two base line heights tall; empty text takes no space.
            return clientText.BaseHeight * 2;
        }
    }

	private float GetClientStuffWidth()
	{
		// Takes the wider of text and logo, padded by 10% so the off-screen position clears the
		// whole block.
		float maxWidth = Mathf.Max(clientText.TotalWidth, clientLogo.width);
		return maxWidth * 1.1f;
	}

	private void TweenIn_Grey()
	{
		// Drives TweenGrey from 0 to 1 over 0.5 s of real time; TweenOut_Grey runs the same range
		// in reverse.
		Hashtable args = iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "TweenGrey", "time", 0.5f, "easetype", iTween.EaseType.easeOutSine, "ignoretimescale", true);
		iTween.ValueTo(gameObject, args);
	}
	private void TweenOut_Grey()
	{
		Hashtable args = iTween.Hash("from", 1, "to", 0, "onupdatetarget", gameObject, "onupdate", "TweenGrey", "time", 0.5f, "easetype", iTween.EaseType.easeInSine, "ignoretimescale", true);
		iTween.ValueTo(gameObject, args);
	}

	/// <summary>
	/// v is the fade fraction: at 0.5, a stored alpha of 0.6 becomes 0.3. The renderer is switched
	/// off once v is 0.01 or less, so a fully faded overlay is not drawn.
	/// </summary>
	private void TweenGrey(float v)
	{
		Color colorTemp = storedGreyColor;
		grey.material.color = new Color(colorTemp.r, colorTemp.g, colorTemp.b, colorTemp.a * v);
		grey.renderer.enabled = v > 0.01f;
	}

	private void TurnPauseOff()
	{
		paused = false;
	}

	/// <summary>
	/// With start 1 and end 0 this reduces to cos(value * pi/2), giving 0.707 at 0.5 and 0 at 1.
	/// </summary>
	float easeInSine(float start, float end, float value){
		end -= start;
		return -end * Mathf.Cos(value/1f * (Mathf.PI*0.5f)) + end + start;
	}
	/// <summary>
	/// With start 0 and end 1 this is sin(value * pi/2), so 0.5 gives 0.707.
	/// </summary>
	float easeOutSine(float start, float end, float value){
		end -= start;
		return end * Mathf.Sin(value/1f * (Mathf.PI/2)) + start;
	}

	/// <summary>
	/// Endless pulse timed with realtimeSinceStartup. It grows the client block to about 1.07 scale
	/// in about 25 steps of 0.02 s, holds for 1 s, shrinks back in 13 steps, then holds for 2 s.
	/// </summary>
	private IEnumerator Routine_AnimateClientStuff()
	{
		float lastTime = Time.realtimeSinceStartup;
		float deltaTime = 0.02f;
		for( ; ; ) {
			//animate in
			for(float t = 0.0f; t < 0.5f; t += deltaTime) {
				// t runs from 0 to 0.5, so the scale rises from 1.0 to about 1.0707. The shrink
				// phase starts from the same 0.707 value, so there is no jump.
				float normalizedT = easeOutSine(0, 1, t);
				float scaleDiff = 0.1f * normalizedT;
				clientStuff.transform.localScale = new Vector3(1.0f+scaleDiff, 1.0f+scaleDiff, 1.0f);
				// Each step waits at least deltaTime of real time, so frame rate does not change
				// the pace.
				while(Time.realtimeSinceStartup - lastTime < deltaTime) {
					yield return null;
				}
				lastTime = Time.realtimeSinceStartup;
			}
			//wait
			while(Time.realtimeSinceStartup - lastTime < 1.0f) {
				yield return null;
			}
			lastTime = Time.realtimeSinceStartup;
			//animate out
			for(float t = 0.5f; t < 1.0f; t += deltaTime * 2) {
				float normalizedT = easeInSine(1, 0, t);
				float scaleDiff = 0.1f * normalizedT;
				clientStuff.transform.localScale = new Vector3(1.0f+scaleDiff, 1.0f+scaleDiff, 1.0f);
				while(Time.realtimeSinceStartup - lastTime < deltaTime) {
					yield return null;
				}
				lastTime = Time.realtimeSinceStartup;
			}
			//wait
			while(Time.realtimeSinceStartup - lastTime < 2.0f) {
				yield return null;
			}
			lastTime = Time.realtimeSinceStartup;
		}
	}

	private void Awake()
	{
		// Orthographic view width is the aspect times the full view height: 1280x720 with
		// orthographicSize 450 gives 1280 * 900 / 720 = 1600.
		screenWidth = ScreenUtility.GetLandscapeWidth() * pauseCamera.orthographicSize * 2.0f / ScreenUtility.GetLandscapeHeight();
	}

	private void Start()
	{
		// Resets the static flag, which would otherwise carry over from an earlier instance.
		paused = false;
		JSONObject jsonRoot = JSONObject.Parse(paramsFile.text);
		JSONObject jsonPause = jsonRoot.GetObject("pause");
		// Button colour comes from this component's params asset; text colour comes from the
		// shared menu params.
		Color c = GetColor( jsonPause.GetObject("buttonsColor"));
		clientText.Text = jsonPause.GetString("clientText");
		Color textColor = MenuState.GetColor(MenuState.jsonParamsRoot.GetObject("menu").GetObject("textsColor"));
		levelText.SetColor(textColor);
		clientText.SetColor(textColor);
		vibration = GameStateBase.vibration;
		sounds = GameStateBase.sound;
		if (sounds) {
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.volume = 0.0f;
		}
		vibrationButton.SetColor(c);
		soundsButton.SetColor(c);
		playButton.SetColor(c);
		restartButton.SetColor(c);
		goToMenuButton.SetColor(c);
		helpButton.SetColor(c);

		// Stays hidden until Update sees paused.
		pauseStuff.SetActive(false);
		// Must be read before the next line zeroes the material, or TweenGrey would scale an alpha
		// of 0.
		storedGreyColor = grey.material.color;
		grey.material.color = new Color(0f, 0f, 0f, 0f);
		grey.renderer.enabled = false;

		// Places a 4096-unit square collider at local z 1, far larger than the view.
		pauseCollider.collider.transform.localScale = new Vector3(4096, 4096, 1);
		pauseCollider.collider.transform.localPosition = new Vector3(0, 0, 1);

		// The pulse runs for this component's whole lifetime, paused or not.
		StartCoroutine(Routine_AnimateClientStuff());
		AudioSource buttonClick = GameObject.Find("ButtonClick").GetComponent<AudioSource>();
		// All six pause buttons share one click sound. If it is not found, an error is logged and
		// the buttons are left unchanged.
		if (buttonClick)
		{
			if (vibrationButton != null)
				vibrationButton.soundOnClick = buttonClick;
			if (soundsButton != null)
				soundsButton.soundOnClick = buttonClick;
			if (playButton != null)
				playButton.soundOnClick = buttonClick;
			if (restartButton != null)
				restartButton.soundOnClick = buttonClick;
			if (goToMenuButton != null)
				goToMenuButton.soundOnClick = buttonClick;
			if (helpButton != null)
				helpButton.soundOnClick = buttonClick;
		} else
			Debug.LogError("Nie mozna znalezc obiektu ButtonClick zawierajacego komponent AudioSource!");
		PauseConfig.ConfigureButtons();
	}
	
	private void Update()
	{
		// Recomputed every frame, so only one button of each on/off pair shows, and only while
		// paused.
		pauseStuff.SetActive(paused);
		vibrationOnButton.gameObject.SetActive(paused && vibration);
		vibrationOffButton.gameObject.SetActive(paused && !vibration);
		soundsOnButton.gameObject.SetActive(paused && sounds);
		soundsOffButton.gameObject.SetActive(paused && !sounds);
	}

	private void Delegate_ToggleSounds()
	{
		// Mutes through the global listener volume and mirrors the flag into GameStateBase.
		sounds = !sounds;
		if (sounds) {
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.volume = 0.0f;
		}
		GameStateBase.sound = sounds;
	}

	private void Delegate_ToggleVibration()
	{
		// Mirrors the new value into GameStateBase, which Start reads back.
		vibration = !vibration;
		GameStateBase.vibration = vibration;
	}

	private void Delegate_Play()
	{
		// Ignored while not paused; Hide's own state check absorbs taps during the slide-out.
		if(paused) {
			Hide();
		}
	}
	
	private void Delegate_Restart()
	{
		// Locks input through the scene's UIManager before handing off to Game.
		GameObject.Find("UIManager").GetComponent<UIManager>().LockInput();
		Game.Instance.RestartLevel();
	}

	private void Delegate_GoToMenu()
	{
		GameObject.Find("UIManager").GetComponent<UIManager>().LockInput();
		Game.Instance.GoToMenu();
	}

	private void Delegate_ShowHelp()
    {
        Game.Instance.ShowHelp();
	}
	
	private static Color GetColor(JSONObject jsonObject)
	{
		// JSON channels run from 0 to 255: r 255, g 128, b 0, a 255 gives (1, 0.502, 0, 1).
		return new Color((float)jsonObject.GetNumber("r") / 255f, 
		                 (float)jsonObject.GetNumber("g") / 255f, 
		                 (float)jsonObject.GetNumber("b") / 255f, 
		                 (float)jsonObject.GetNumber("a") / 255f);
	}

	private void OnTapOnLogo()
	{
		string url = "market://search?q=pub:publisher.example";
		// Logs the click and the URL open before opening the URL.
		Razor.Instance.OnAdClickEvent();
		GoogleAnalytics.Instance.LogOpenURL(url);
		Application.OpenURL(url);
	}

}
