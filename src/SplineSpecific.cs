/*
 * Shows only the billboard posts for the current level's driving direction; a negative level index
 * falls back to level 0.
 */
using UnityEngine;

public class SplineSpecific : MonoBehaviour {
	public float ccw;
	public float cw;

	public GameObject[] billboardPostsCCW;
	public GameObject[] billboardPostsCW;

	// Use this for initialization
	void Start () {
		var direction = GameStateBase.levels[GameStateBase.currentLevel < 0 ? 0 : GameStateBase.currentLevel].specific.direction;
		var ccw = (direction == GameState.Direction.CCW);
		foreach (var post in billboardPostsCCW) {
			post.SetActive(ccw);
		}
		foreach (var post in billboardPostsCW) {
			post.SetActive(!ccw);
		}
	}
}
