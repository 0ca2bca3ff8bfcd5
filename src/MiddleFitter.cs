/*
 * Sets a button's width once, in Awake, to the race camera's visible width plus two units.
 */
using UnityEngine;

public class MiddleFitter : MonoBehaviour {
	public Camera raceCamera;
	
	public BTButton button;
	
	// Use this for initialization
	void Awake () {
		// orthographicSize is half the view height, so size times aspect times 2 gives the full
		// width.
		float wdt = raceCamera.orthographicSize * raceCamera.aspect * 2.0f;
		
		button.width = wdt + 2.0f;
	}
}
