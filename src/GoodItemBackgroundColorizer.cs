using UnityEngine;


public class GoodItemBackgroundColorizer : MonoBehaviour {
	// Use this for initialization
	void Start () {
		var uiButton = GetComponent<UIButton>();
		// Tints this button with the shared colour used for helpful items.
		uiButton.SetColor(Game.GOOD_ITEM_COLOR);
	}
}
