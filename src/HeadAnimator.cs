using UnityEngine;

/// <summary>
/// The lose figure of the summary panel: its head shakes sadly from side to side. Runs on real
/// time, like the panel's other animations.
/// </summary>
public class HeadAnimator : MonoBehaviour
{
	private const float SHAKE_ANGLE = 15f;
	private const float SHAKES_PER_SECOND = 0.75f;

	public Transform head;

	private float startTime;

	/// <summary>
	/// Starts the shake from the upright head.
	/// </summary>
	public void Init()
	{
		startTime = Time.realtimeSinceStartup;
		head.localRotation = Quaternion.identity;
	}

	void Update()
	{
		float t = Time.realtimeSinceStartup - startTime;
		head.localRotation = Quaternion.AngleAxis(SHAKE_ANGLE * Mathf.Sin(t * SHAKES_PER_SECOND * 2f * Mathf.PI), Vector3.forward);
	}
}
