/*
 * Places an item on the track's loft by turning a distance and lane index into the walker's alpha
 * and crossalpha, and reads them back the same way; while rotating is set, the spin angle follows
 * total playing time at 180 degrees per second.
 */
using UnityEngine;


public class ItemController : MonoBehaviour {
	private const float ROTATION_SPEED = 180.0f;
	public Track track;
	public Game game;
	public bool rotating;
	[HideInInspector]
	public MegaWalkLoftSmooth walkLoft;
	public bool countedAsMissed = false;
	float rotationTimer = 0.0f;


	void Update() {
		if (rotating) {
			transform.localRotation = Quaternion.Euler(0.0f, game.totalPlayingTime * ROTATION_SPEED, 0.0f);
		}
	}


	public void Initialize(float position, int lane) {
		walkLoft = GetComponent<MegaWalkLoftSmooth>();
		walkLoft.alpha = position / track.pathLength;
		walkLoft.crossalpha = track.lanes[lane];
	}

	
	public float GetPosition() {
		return walkLoft.alpha * track.pathLength;
	}


	public int GetLane() {
		return track.GetLaneNumber(walkLoft.crossalpha);
	}
}
