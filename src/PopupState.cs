/*
 * Drives a modal popup flow. Each public entry point raises a dark curtain and activates the popup
 * parent. A coroutine then switches between child tabs and waits on a FailedState or RegisterState
 * result or on a Communication request state. One tab in tabs is active at a time, chosen by the
 * index constants. Flows that need an account first run Routine_Register, which loops until
 * Session reports a login or the user cancels. Every flow ends with HidePopup, which also
 * deactivates the full-screen collider built in SetupObjects.
 */
using UnityEngine;
using System.Collections;

public class PopupState : MonoBehaviour
{
	public RegisterState registerState;
	public RegisteringState registeringState;
	/// <summary>
	/// Each FailedState backs its own tab; the coroutines poll its state until OK is pressed.
	/// </summary>
	public FailedState failedState;
	public FailedState sendScoreFailedState;
	public FailedState offlineState;
	public FailedState zeroPointsState;
	public FailedState mailFailedState;
	public SpriteText codeText;
	public SpriteText descriptionText;
	public GameObject quadPrefab;
	public Material curtainMaterial;
	/// <summary>
	/// Indexed by the *_TAB constants below, so the order here must match them.
	/// </summary>
	public GameObject[] tabs;

	public GameObject popupsParent;

	public PrizeState prizeState;
	private GameObject transitionCurtain;
	private int currentTab;
	/// <summary>
	/// The curtain is always black; only its alpha changes, 0 when hidden and 0.8 when shown.
	/// </summary>
	private Color CURTAIN_COLOR = new Color(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Positions in tabs. ShowTab with an index beyond the array leaves every tab inactive.
    /// </summary>
    private const int REGISTER_TAB = 0;
    private const int REGISTERING_TAB = 1;
    private const int REGISTERING_FAILED_TAB = 2;
    private const int REGISTERING_SUCCESS_TAB = 3;
    private const int SENDING_SCORE_TAB = 4;
    private const int SENDING_SCORE_FAILED_TAB = 5;
    private const int SENDING_SCORE_SUCCESS_TAB = 6;
    private const int OFFLINE_FAILED_TAB = 7;
    private const int ZERO_POINTS_TAB = 8;
    private const int GETTING_MESSAGES_TAB = 9;
    private const int SHOW_PRIZE_TAB = 10;
    private const int MAIL_FAILED_TAB = 11;
    private const int GETTING_PRIZE_TAB = 12;

	/// <summary>
	/// Registration error texts, loaded from the menu params in SetupObjects.
	/// </summary>
	private string STRING_BAD_MAIL;
    private string STRING_BAD_NICK_LENGTH;
    private string STRING_BAD_NICK_LETTERS;
    private string STRING_BAD_PASSWORD;
    private string STRING_NICK_OR_MAIL_NOT_UNIQUE;
    private string STRING_UNKNOWN_REGISTER_ERROR;

	private static PopupState instance;
 
	public static PopupState Instance 
	{
		get
		{
			if( instance == null)
			{
                GameObject popupStateObject = GameObject.Find("PopupState");
				// Falls back to a new bare GameObject with PopupState added when no object named
				// PopupState exists.
				if (popupStateObject == null) {
					popupStateObject = new GameObject();
					popupStateObject.AddComponent("PopupState");
				}
				instance = popupStateObject.GetComponent<PopupState>();
			} 
			return instance;
		}
	}

	private void SetupObjects()
	{
		// Reads the path menu.popup.tabs.registeringFailed.texts from the shared params.
		Boomlagoon.JSON.JSONObject jsonStrings = MenuState.jsonParamsRoot.GetObject("menu").GetObject("popup").GetObject("tabs").GetObject("registeringFailed").GetObject("texts");
        STRING_BAD_MAIL = jsonStrings.GetString("badMail");
        STRING_BAD_NICK_LENGTH = jsonStrings.GetString("badNickLength");
        STRING_BAD_NICK_LETTERS = jsonStrings.GetString("badNickLetters");
        STRING_BAD_PASSWORD = jsonStrings.GetString("badPassword");
        STRING_NICK_OR_MAIL_NOT_UNIQUE = jsonStrings.GetString("nickOrMailNotUnique");
        STRING_UNKNOWN_REGISTER_ERROR = jsonStrings.GetString("unknownRegisterError");
        //Fix for weird other aspect ratio
        float r = (float) ScreenUtility.GetLandscapeWidth() / ScreenUtility.GetLandscapeHeight();
        // Full view size from aspect and orthographic size: 16:9 with size 5 gives 17.78 by 10.
        Vector2 wholeScreenSize = new Vector2(r * Camera.main.orthographicSize, Camera.main.orthographicSize) * 2;
		transitionCurtain = (GameObject) Instantiate(quadPrefab);
        transitionCurtain.transform.parent = transform.parent;
        // The curtain is 10% oversize so it overlaps every screen edge; z 100 is the same depth as
        // the popup collider.
        transitionCurtain.transform.localScale = new Vector3(wholeScreenSize.x * 1.1f, wholeScreenSize.y * 1.1f, 1.0f);
		transitionCurtain.transform.localPosition = new Vector3(0.0f, 0.0f, 100.0f);
		transitionCurtain.renderer.material = curtainMaterial;
		Color c = CURTAIN_COLOR;
		c.a = 0.0f;
		// Starts transparent; ShowPopup and HidePopup only change this alpha.
		transitionCurtain.renderer.material.color = c;

		// A full-screen box collider parented under popupsParent, so it is active only while the
		// popup parent is.
		GameObject popupCollider = new GameObject();
		popupCollider.AddComponent("BoxCollider");
		popupCollider.collider.transform.localScale = new Vector3(wholeScreenSize.x, wholeScreenSize.y, 1);
		popupCollider.transform.parent = popupsParent.transform;
		popupCollider.collider.transform.localPosition = new Vector3(0, 0, 100);//curtain z
		popupCollider.layer = LayerMask.NameToLayer("ImmovableGUI");

        // The register tab is the default until a flow picks another.
        ShowTab(REGISTER_TAB);
	}

	private void ShowTab(int tab)
	{
		currentTab = tab;
		// Activates only the matching index and deactivates all the others.
		for( int i = 0; i < tabs.Length; ++i) {
			tabs[i].SetActive(i == currentTab);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// SetupObjects must run first, because HidePopup uses the curtain it creates.
		SetupObjects();

		HidePopup();
	}

	private void ShowPopup()
	{
		Color c = CURTAIN_COLOR;
		c.a = 0.8f;
		transitionCurtain.renderer.material.color = c;
        popupsParent.SetActive(true);
	}

	public void HidePopup()
	{
		Color c = CURTAIN_COLOR;
		c.a = 0.0f;
		transitionCurtain.renderer.material.color = c;
        popupsParent.SetActive(false);
	}

	public void ShowRegisterPopup()
	{
		ShowPopup();
		// StartCoroutine runs the routine up to its first yield at once, so the right tab is
		// active before this returns.
		StartCoroutine(Routine_TryToRegister());
	}

	public void ShowPrizePopup(string code, string description)
	{
		ShowPopup();
		codeText.Text = code;
		descriptionText.Text = description;
        ShowTab(SHOW_PRIZE_TAB);
	}

	public void OnSendScore()
	{
		ShowPopup();
		StartCoroutine(Routine_SendScore());
	}

    public void OnGetMessages()
    {
        ShowPopup();
        StartCoroutine(Routine_GetMessages());
	}

    public void OnMailFailed() {
        ShowPopup();
        StartCoroutine(Routine_MailFailed());
    }

	public void OnClaimPrize()
	{
		ShowPopup();
		StartCoroutine(Routine_ClaimPrize());
	}

	private IEnumerator Routine_Register()
	{
		// Repeats the form until Session reports a login; a failed or still-unlogged attempt comes
		// back here.
		while(!Session.IsLoggedIn()) {
			ShowTab(REGISTER_TAB);
			registerState.OnPopupStart();
			// RegisterState leaves NONE when its Register sends the request or Cancel is chosen.
			while(registerState.state == RegisterState.State.NONE) {
				yield return new WaitForEndOfFrame();
			}
			if(registerState.state == RegisterState.State.CANCELED) {
				// Cancel hides the popup here; callers that check Session afterwards then stop.
				HidePopup();
				yield break;
			}

			ShowTab(REGISTERING_TAB);
			registeringState.OnPopupStart();
			// Holds the registering tab for at least one second, even if the reply is already in.
			yield return new WaitForSeconds(1.0f);
			while(Communication.Instance.GetRegisterState() == Communication.RequestState.PENDING) {
				yield return new WaitForEndOfFrame();
			}
			if(Communication.Instance.GetRegisterResponse() == Communication.RegisterResponse.OK) {
				ShowTab(REGISTERING_SUCCESS_TAB);
				// The success tab stays for two seconds, then the loop condition is checked again.
				yield return new WaitForSeconds(2.0f);
				//success
			} else {
				Debug.LogError(Communication.Instance.GetRegisterResponse().ToString());
				// Responses not matched below keep the unknown-error text.
				string errorString = STRING_UNKNOWN_REGISTER_ERROR;						
				switch(Communication.Instance.GetRegisterResponse()) {
				case Communication.RegisterResponse.BAD_MAIL:
					errorString = STRING_BAD_MAIL;
					break;
				case Communication.RegisterResponse.BAD_NICK_LENGTH:
					errorString = STRING_BAD_NICK_LENGTH;
					break;
				case Communication.RegisterResponse.BAD_NICK_LETTERS:
					errorString = STRING_BAD_NICK_LETTERS;
					break;
				case Communication.RegisterResponse.BAD_PASSWORD:
					errorString = STRING_BAD_PASSWORD;
					break;
				case Communication.RegisterResponse.NICK_OR_MAIL_NOT_UNIQUE:
					errorString = STRING_NICK_OR_MAIL_NOT_UNIQUE;
					break;
				}
				ShowTab(REGISTERING_FAILED_TAB);
				failedState.OnPopupStart(errorString);
				// Waits for FailedState.OK, then loops back to the form.
				while(failedState.state == FailedState.State.NONE) {
					yield return new WaitForEndOfFrame();				
				}
			}
		}
	}

	private IEnumerator Routine_TryToRegister()
	{
		// A non-OK highscores response is treated as offline, and the flow ends after the user
		// acknowledges it.
		if(Communication.Instance.GetHighscoresData().response != Communication.HighscoreResponse.OK) {
			Debug.LogWarning(Communication.Instance.GetHighscoresData().response.ToString());
			ShowTab(OFFLINE_FAILED_TAB);
			offlineState.OnPopupStart();
			while(offlineState.state == FailedState.State.NONE) {
				yield return new WaitForEndOfFrame();				
			}
            HidePopup();
            yield break;
        } else {
            // Runs registration to completion. On cancel the popup is already hidden, and
            // HidePopup only sets the same alpha and inactive parent again.
            yield return StartCoroutine(Routine_Register());
            HidePopup();
        }
    }

	private IEnumerator Routine_SendScore()
	{
		if(Communication.Instance.GetHighscoresData().response != Communication.HighscoreResponse.OK) {
			Debug.LogWarning(Communication.Instance.GetHighscoresData().response.ToString());
			ShowTab(OFFLINE_FAILED_TAB);
			offlineState.OnPopupStart();
			while(offlineState.state == FailedState.State.NONE) {
				yield return new WaitForEndOfFrame();				
			}
			HidePopup();
            yield break;
		} else if (GameStateBase.GetTotalScore() == 0) {
			ShowTab(ZERO_POINTS_TAB);
			zeroPointsState.OnPopupStart();
			while(zeroPointsState.state == FailedState.State.NONE) {
				yield return new WaitForEndOfFrame();				
			}
			HidePopup();
            yield break;
        } else {
            yield return StartCoroutine(Routine_Register());
            // Registration was cancelled, and Routine_Register has already hidden the popup.
            if (!Session.IsLoggedIn()) {
                yield break;
            }

            ShowTab(SENDING_SCORE_TAB);
            Communication.Instance.SendScore(GameStateBase.GetGameID(), 0, GameStateBase.GetTotalScore());
            yield return new WaitForSeconds(1.0f);
            while (Communication.Instance.GetSendScoreState() == Communication.RequestState.PENDING) {
                yield return new WaitForEndOfFrame();
            }
            if (Communication.Instance.GetSendScoreResponse() == Communication.SendScoreResponse.OK) {
                ShowTab(SENDING_SCORE_SUCCESS_TAB);
                // The leaderboard is refreshed only after a successful send.
                LeaderboardState.Instance.RefreshLeaderboard();
                yield return new WaitForSeconds(2.0f);
                //success
            } else {
                ShowTab(SENDING_SCORE_FAILED_TAB);
                sendScoreFailedState.OnPopupStart();
                while (sendScoreFailedState.state == FailedState.State.NONE) {
                    yield return new WaitForEndOfFrame();
                }
            }
            HidePopup();
        }
    }

    private IEnumerator Routine_GetMessages()
    {
        // No offline check here. The tab shows for at least one second, then until the messages
        // request is no longer pending.
        ShowTab(GETTING_MESSAGES_TAB);
        MessagesManager.Instance.RefreshMessages();
        yield return new WaitForSeconds(1.0f);
        while (Communication.Instance.GetPlayerMessagesState() == Communication.RequestState.PENDING) {
            yield return new WaitForEndOfFrame();
        }
        HidePopup();
	}

	private IEnumerator Routine_ClaimPrize()
	{
		// Skips the form when the user is already logged in.
		if(!Session.IsLoggedIn()) {
			yield return StartCoroutine(Routine_Register());
		}
		if(!Session.IsLoggedIn()) {
			yield break;
		}
		ShowTab(GETTING_PRIZE_TAB);
		Communication.Instance.GetPrize(GameStateBase.GetGameID());
		yield return new WaitForSeconds(1.0f);
		while(Communication.Instance.GetGetPrizeState() == Communication.RequestState.PENDING) {
			yield return new WaitForEndOfFrame();
		}
		// The popup is hidden before prizeState is told, whatever the prize request returned.
		HidePopup();
		prizeState.OnPrizeReceived();
	}

    private IEnumerator Routine_MailFailed()
    {
        ShowTab(MAIL_FAILED_TAB);
        mailFailedState.OnPopupStart();
        while (mailFailedState.state == FailedState.State.NONE) {
            yield return new WaitForEndOfFrame();
        }
        HidePopup();
        yield break;
    }
}
