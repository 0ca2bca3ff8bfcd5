/*
 * Fills the {Coins} placeholder in help text from tutorial parameters.
 */
using UnityEngine;


public class ReplaceHelpStrings : MonoBehaviour {
	public HelpLayout helpLayout;

	void Awake() {
		helpLayout.ReplaceString("{Coins}", MenuState.jsonParamsRoot.GetObject("tutorial").GetString("coin"));
	}
}
