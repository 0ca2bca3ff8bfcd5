using UnityEngine;


public class BadItemBackgroundColorizer : MonoBehaviour {
	// Use this for initialization
	void Start () {
		var uiButton = GetComponent<UIButton>();
		// Tints this button with the shared colour used for harmful items.
		uiButton.SetColor(Game.BAD_ITEM_COLOR);
	}
}
