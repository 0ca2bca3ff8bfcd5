/*
 * Holds a popup's answer: OnPopupStart resets it to NONE, optionally setting the message, and OK
 * marks it acknowledged.
 */
using UnityEngine;

public class FailedState : MonoBehaviour
{
	public enum State
	{
		NONE,
		OK
	};

	public SpriteText errorText;
	public State state;

	public void OnPopupStart(string message)
	{
		OnPopupStart();
		errorText.Text = message;
	}

	public void OnPopupStart()
	{
		state = State.NONE;
	}

	public void OK()
	{
		state = State.OK;
	}
}
