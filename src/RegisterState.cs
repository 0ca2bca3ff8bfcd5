/*
 * Backs the registration form that PopupState polls. OnPopupStart resets state to NONE and lays
 * out the terms line. Register sets REGISTERED and sends nick, mail and password through
 * Communication, and Cancel sets CANCELED.
 */
using UnityEngine;
using System.Collections;

public class RegisterState : MonoBehaviour
{
	public enum State
	{
		NONE,
		REGISTERED,
		CANCELED
	};

	public PopupState popupState;
	public UITextField nickText;
	public UITextField mailText;
	public UITextField passwordText;
	public SpriteText youAccept;
	public SpriteText termsOfUse;
	public UIButton termsOfUseButton;
	public State state;

	public void OnPopupStart()
	{
		state = State.NONE;
		StartCoroutine(Routine_SetText());
	}

	private IEnumerator Routine_SetText()
	{
		yield return new WaitForEndOfFrame();
		
		// w is the scaled width of both texts joined by a space. youAccept goes to -w/2,
		// termsOfUse to +w/2, and the button's right edge to +w/2; with w 300 and button width
		// 100, the button is centred at 100.
		float youAcceptTermsOfUseWidth = youAccept.GetWidth(youAccept.Text + " " + termsOfUse.Text) * youAccept.transform.localScale.x;
		Vector3 p = youAccept.transform.localPosition;
		youAccept.transform.localPosition = new Vector3(-youAcceptTermsOfUseWidth / 2, p.y, p.z);
		p = termsOfUse.transform.localPosition;
		termsOfUse.transform.localPosition = new Vector3(youAcceptTermsOfUseWidth / 2, p.y, p.z);
		termsOfUseButton.width = termsOfUse.GetWidth(termsOfUse.Text) * termsOfUse.transform.localScale.x;
		p = termsOfUseButton.transform.localPosition;
		termsOfUseButton.transform.localPosition = new Vector3(youAcceptTermsOfUseWidth / 2 - termsOfUseButton.width / 2, p.y, p.z);
	}

	private void Start()
	{
		mailText.Text = EmailAccess.GetUserEmail();
	}
	
	private void Register()
	{
		state = State.REGISTERED;
		Communication.Instance.Register(nickText.Text, mailText.Text, passwordText.Text);
	}

	private void Cancel()
	{
		state = State.CANCELED;
	}
}
