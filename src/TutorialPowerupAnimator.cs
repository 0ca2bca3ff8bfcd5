/*
 * Spins the object about its up axis at 180 degrees per real-time second.
 */
using UnityEngine;

public class TutorialPowerupAnimator : MonoBehaviour
{
	private void Update()
	{
		transform.localRotation = Quaternion.AngleAxis(Time.realtimeSinceStartup * 180, Vector3.up);
	}
}
