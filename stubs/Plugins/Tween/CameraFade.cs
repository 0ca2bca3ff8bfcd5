// Stand-in for the CameraFade script: a full-screen colour overlay whose alpha fades over game time.
// Nothing is drawn; the overlay colour is kept (Current) so a run can see it. Like the original it
// lives in the scene, so a scene load clears the overlay.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	private static CameraFade instance;

	private Color color = new Color(0, 0, 0, 0);
	private float fromAlpha;
	private float toAlpha;
	private float duration;
	private float delay;
	private float elapsed;
	private bool fading;
	private Action onFadeFinish;

	/// <summary>
	/// The overlay colour now; alpha 0 is a clear screen.
	/// </summary>
	public static Color Current
	{
		get { return instance == null ? new Color(0, 0, 0, 0) : instance.color; }
	}

	/// <summary>
	/// Fades in (from the colour to clear) or out (from clear to the colour) over time seconds after
	/// delay seconds, then calls onFadeFinish. A new fade replaces a running one.
	/// </summary>
	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float time, float delay, Action onFadeFinish)
	{
		if (instance == null)
		{
			instance = new GameObject("CameraFade").AddComponent<CameraFade>();
		}
		instance.fromAlpha = isFadeIn ? newScreenOverlayColor.a : 0f;
		instance.toAlpha = isFadeIn ? 0f : newScreenOverlayColor.a;
		instance.color = new Color(newScreenOverlayColor.r, newScreenOverlayColor.g, newScreenOverlayColor.b, instance.fromAlpha);
		instance.duration = time;
		instance.delay = delay;
		instance.elapsed = 0f;
		instance.fading = true;
		instance.onFadeFinish = onFadeFinish;
	}

	private void Update()
	{
		if (!fading)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp((elapsed - delay) / duration, 0f, 1f) : 1f;
		color.a = fromAlpha + (toAlpha - fromAlpha) * t;
		if (elapsed >= delay + duration)
		{
			fading = false;
			if (onFadeFinish != null)
			{
				onFadeFinish();
			}
		}
	}
}
