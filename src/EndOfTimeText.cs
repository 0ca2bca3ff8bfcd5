/*
 * Pops a SpriteText in from zero scale, keeps it fully opaque for three seconds, then fades it out
 * while doubling its size and deactivates the object.
 */
using UnityEngine;

public class EndOfTimeText : MonoBehaviour
{
	private Vector3 fullScale;
	
	/// <summary>
	/// Keeps the scale the text is shown at, since FadeOut leaves it doubled.
	/// </summary>
	void Awake()
	{
		fullScale = gameObject.transform.localScale;
	}
	
	public void StartAnimation()
	{
		// Starting from zero lets the easeOutBack tween grow the text to fullScale with a small
		// overshoot.
		gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
		
		LeanTween.scale(gameObject, fullScale, 0.5f).setEase(LeanTweenType.easeOutBack).setUseEstimatedTime(true);
		// Tweening alpha from 1 to 1 only acts as a 3-second timer before FadeOut; estimated time
		// keeps both tweens running when Time.timeScale is zero.
		LeanTween.value(gameObject, UpdateAlpha, 1f, 1f, 3f).setEase(LeanTweenType.easeOutSine).setOnComplete(FadeOut).setUseEstimatedTime(true);
	}
	
	private void FadeOut()
	{
		LeanTween.value(gameObject, UpdateAlpha, 1f, 0f, 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(KillMe).setUseEstimatedTime(true);
		Vector3 newScale = gameObject.transform.localScale * 2.0f;
		LeanTween.scale(gameObject, newScale, 0.25f).setEase(LeanTweenType.easeOutSine).setUseEstimatedTime(true);
	}
	
	private void KillMe()
	{
		gameObject.SetActive(false);
	}
	
	private void UpdateAlpha(float a)
	{
		Color oldColor = GetComponent<SpriteText>().color;
		GetComponent<SpriteText>().SetColor(new Color(oldColor.r, oldColor.g, oldColor.b, a));
	}
}
