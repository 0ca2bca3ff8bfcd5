/*
 * Lays out the main menu relative to the orthographic camera's size and runs its icon panel, sound
 * and vibration toggles. Start chooses a wide or narrow background, pins the arrow toggle and the
 * bottom button row to the screen edges, and parks the icon panel off screen. ToggleIcons slides
 * the panel in or out with LeanTween, and the info, sound and vibration buttons stay disabled
 * while it is hidden. Escape quits the application.
 */
using UnityEngine;
using System.Collections;

public class MainMenuState : MonoBehaviour
{
	private const float MARGIN = 120f;
	private const float PANEL_MOVE_TIME = 0.7f;
	private const float OFFSET = 128f;
	private const float HIDE_DISTANCE = 480;
	
	/// <summary>
	/// The hidden depth is 10 plus 480·tan(1°), about 18.38, against a shown depth of 10.
	/// </summary>
	private float Z_DISTANCE = 10f + HIDE_DISTANCE*Mathf.Tan(1f*Mathf.Deg2Rad);
	
	public GameObject iconPanel;
    public GameObject arrowToggle;
    public GameObject moreButton;
    public GameObject lessButton;
    public GameObject highscoreButton;
    public GameObject prizeButton;
    public GameObject messageButton;
	public GameObject bgWide;
	public GameObject bgNarrow;
    public GameObject plate;
    public UIButton infoButton;
    public UIButton soundToggle;
    public UIButton vibrationToggle;
    public GameObject SoundStickerOn;
    public GameObject SoundStickerOff;
    public GameObject VibrationStickerOn;
    public GameObject VibrationStickerOff;
    
    public TrophyReminder trophyReminder;
    
    public UIPanelManager panelManager;
 
	private bool hidden;
	private Vector2 arrowTogglePos;
	
	private void GoToClientWebPage()
	{
		// Logs the event and then opens a fixed market search URL.
		string clientWebURL = "market://search?q=pub:publisher.example";
        Razor.Instance.OnAdClickEvent();
        GoogleAnalytics.Instance.LogOpenURL(clientWebURL);
		Application.OpenURL(clientWebURL);
	}
	
	private void SetButtonsActive()
	{
		infoButton.controlIsEnabled = !hidden;
		soundToggle.controlIsEnabled = !hidden;
		vibrationToggle.controlIsEnabled = !hidden;
	}
	
	private void ToggleIcons()
	{	
		hidden = !hidden;
		
		if (hidden) 
		{
			SetButtonsActive();
			// Cancelling first stops a tween still running from a previous toggle, so two moves
			// never overlap.
			LeanTween.cancel(iconPanel);
			Hashtable hiddenArgs = new Hashtable();
			hiddenArgs.Add("ease", LeanTweenType.easeInQuad);
			LeanTween.move(iconPanel.gameObject, new Vector3(arrowTogglePos.x, arrowTogglePos.y-HIDE_DISTANCE, Z_DISTANCE), PANEL_MOVE_TIME, hiddenArgs);
		}
		else
		{
			LeanTween.cancel(iconPanel);
			Hashtable shownArgs = new Hashtable();
			shownArgs.Add("ease", LeanTweenType.easeOutQuad);
			// LeanTween calls this back by method name on this object, so renaming
			// SetButtonsActive breaks showing the panel.
			shownArgs.Add("onComplete", "SetButtonsActive");
			shownArgs.Add("onCompleteTarget", gameObject);
			LeanTween.move(iconPanel.gameObject, new Vector3(arrowTogglePos.x, arrowTogglePos.y, 10), PANEL_MOVE_TIME, shownArgs);
		}
		
		moreButton.SetActive(hidden);
		lessButton.SetActive(!hidden);
	}

    private void ToggleSound()
    {
        GameStateBase.sound = !GameStateBase.sound;
        // Sound is switched off by muting the global listener, not by stopping sources.
        AudioListener.volume = GameStateBase.sound ? 1 : 0;
        SoundStickerOn.SetActive(GameStateBase.sound);
        SoundStickerOff.SetActive(!GameStateBase.sound);
    }

    private void ToggleVibration()
    {
        GameStateBase.vibration = !GameStateBase.vibration;
        VibrationStickerOn.SetActive(GameStateBase.vibration);
        VibrationStickerOff.SetActive(!GameStateBase.vibration);
    }
		
	void Start () 
	{
		GoogleAnalytics.Instance.LogScreen("Main Menu");
		float orthoAspect = (float)ScreenUtility.GetLandscapeWidth() / (float)ScreenUtility.GetLandscapeHeight();
		// Half the visible width and height in world units. The backgrounds are scaled to twice
		// these values to fill the screen.
		Vector2 scale = new Vector2(orthoAspect*Camera.main.orthographicSize, Camera.main.orthographicSize);
		// Aspect ratios wider than 1.5 use the wide background; the other background is
		// deactivated.
		if(orthoAspect>1.5f)
		{
			bgWide.transform.localScale = new Vector3(scale.x*2, scale.y*2, 1);
			bgNarrow.SetActive(false);
		}
		else 
		{
			bgNarrow.transform.localScale = new Vector3((scale.x*2), scale.y*2, 1);
			bgWide.SetActive(false);
		}
		// Bottom-right corner, inset 120 units on each side.
		arrowToggle.transform.localPosition = new Vector3(scale.x - MARGIN, - scale.y + MARGIN, 0);
		arrowTogglePos = arrowToggle.transform.localPosition;
		iconPanel.transform.localPosition = new Vector3(arrowTogglePos.x, arrowTogglePos.y-HIDE_DISTANCE, Z_DISTANCE);
        
        // With prizes, three buttons sit at -128, 0 and 128. Without them, two sit at ±64 and the
        // prize button is hidden.
        if (MenuState.prizeEnabled)
        {
            highscoreButton.transform.localPosition = new Vector3(-OFFSET, - scale.y + MARGIN, 0);
            prizeButton.transform.localPosition = new Vector3(0, - scale.y + MARGIN, 0);
            messageButton.transform.localPosition = new Vector3(OFFSET, - scale.y + MARGIN, 0);
        }
        else
        {
            highscoreButton.transform.localPosition = new Vector3(-(OFFSET/2), - scale.y + MARGIN, 0);
            messageButton.transform.localPosition = new Vector3((OFFSET/2), - scale.y + MARGIN, 0);
            prizeButton.SetActive(false);
        }
        
        plate.transform.localPosition = new Vector3(-scale.x, -scale.y, 0);
        
        // The icon panel starts hidden, matching its off-screen position set above.
        hidden = true;
        
        moreButton.SetActive(hidden);
        lessButton.SetActive(!hidden);
        
        SoundStickerOn.SetActive(GameStateBase.sound);
        SoundStickerOff.SetActive(!GameStateBase.sound);
        VibrationStickerOn.SetActive(GameStateBase.vibration);
        VibrationStickerOff.SetActive(!GameStateBase.vibration);
        
        SetButtonsActive();
        	
		// Called only after the buttons have their final positions.
		trophyReminder.OnMainMenuButtonsPositioned();
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
