/*
 * Colours the terms text 1.3 times brighter per channel than the menu text colour, and opens the
 * terms page when asked.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class TermsOfUse : MonoBehaviour {
	public SpriteText text;
// Use this for initialization
	void Start () {
		Color c = MenuState.GetColor(MenuState.jsonParamsRoot.GetObject("menu").GetObject("textsColor"));
		c.r *= 1.3f;
		c.g *= 1.3f;
		c.b *= 1.3f;
		text.SetColor(c);
    }

    public void ShowTermsOfUse()
    {
        Application.OpenURL("http://mobile.publisher.example/files/terms-of-use-mobile/");
    }
}
