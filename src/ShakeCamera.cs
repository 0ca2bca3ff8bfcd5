/*
 * Shake sets intensity 20. Each frame rolls the camera about its local z axis by a random angle
 * within plus or minus half the intensity, which shrinks by 2 times itself per second, with
 * deltaTime divided by timeScale.
 */
using UnityEngine;


public class ShakeCamera : MonoBehaviour {
	float shakeInt = 0;
	bool shaking = false;
	float decrease = 2.0f;
	float magnitude = 0.5f;
	
	
	public void Shake() {
		shakeInt = 20;
		shaking = true;
	}
	
	void Update() {
		if (!shaking) {
			return;
		}
		if (shakeInt < 0) {
			shaking = false;
			shakeInt = 0;
		}
		if (shakeInt != 0) {
			shakeInt -= decrease * shakeInt * Time.deltaTime / Time.timeScale;
		}
		if (shakeInt > 0) {
			transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-magnitude * shakeInt, magnitude * shakeInt));
		}
		else {
			transform.localRotation = Quaternion.identity;
		}
	}
}
