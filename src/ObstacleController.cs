/*
 * Moves a traffic car along the track loft each physics step at a signed speed, and while it has
 * not crashed spins its wheels to match. Distance becomes the walker's alpha by dividing by the
 * path length. Movement stops while the game is paused, after the end animation or during the
 * tutorial.
 */
using UnityEngine;


public class ObstacleController : MonoBehaviour {
	public Track track;
	public Game game;
	public RaceGUI raceGui;
	public GameObject proximitySensor;
	public Transform[] wheels;
	[HideInInspector]
	public float speed;
	[HideInInspector]
	public MegaWalkLoftSmooth walkLoft;
	[HideInInspector]
	public bool crashed = false;


	// Use this for initialization
	void Awake () {
		walkLoft = GetComponent<MegaWalkLoftSmooth>();
	}
	
	void FixedUpdate () {
		if (PauseGame.IsPaused() || game.IsAnimOver() || raceGui.ShowingTutorial()) {
			return;
		}
		// Alpha grows by distance over path length: a speed of 10 on a 500-unit path adds 0.02 per
		// second.
		walkLoft.alpha += (speed / track.pathLength) * Time.deltaTime;
		if (!crashed) {
			// one wheel revolution per wheel circumference travelled
			float wheelRotationSpeed = Time.deltaTime * 360.0f * Mathf.Abs(speed) / 1.8535396f;
			foreach (Transform wheel in wheels) {
				wheel.localRotation *= Quaternion.Euler(wheelRotationSpeed, 0.0f, 0.0f);
			}
		}
	}


	public void Initialize(float _speed, float position, int lane) {
		walkLoft = GetComponent<MegaWalkLoftSmooth>();
		speed = _speed;
		walkLoft.alpha = position / track.pathLength;
		walkLoft.crossalpha = track.lanes[lane];
		crashed = false;
	}
	
	public float GetPosition() {
		return walkLoft.alpha * track.pathLength;
	}


	public int GetLane() {
		return track.GetLaneNumber(walkLoft.crossalpha);
	}
}
