using UnityEngine;

public class RegisteringState : MonoBehaviour
{
	public PopupState popupState;

	// Use this for initialization
	void Start ()
	{
	}

	public void OnPopupStart()
	{
    }
}
