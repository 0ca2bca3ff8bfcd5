/*
 * Floats a SpriteText popup 150 units up over 0.75 s and destroys it, fading alpha out in the last
 * 0.25 s.
 */
using UnityEngine;

public class FadePopupOut : MonoBehaviour
{
	private SpriteText spriteText;

		// Use this for initialization
	void Start()
	{
		LeanTween.value(gameObject, ChangeAlpha, 1.0f, 0.0f, 0.25f).setDelay(0.5f).setUseEstimatedTime(true);
		LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y + 150.0f, 0.75f ).setOnComplete(DestroyMe).setEase(LeanTweenType.linear).setUseEstimatedTime(true);

		// Set after the tweens start; ChangeAlpha first runs after the 0.5 s delay.
		spriteText = GetComponent<SpriteText>();
	}

	private void ChangeAlpha(float alpha)
	{
		Color color = spriteText.Color;

		spriteText.SetColor(new Color(color.r, color.g, color.b, alpha));
	}

	private void DestroyMe()
	{
		Destroy(gameObject);
	}
}
