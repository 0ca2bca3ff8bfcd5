using UnityEngine;


public class GateCollisionDetector : MonoBehaviour {
	public Game game;
	[HideInInspector]
	public GameObject track;
	bool gateHit = false;


	// Use this for initialization
	void Start () {
		track = game.track.gameObject;
		Physics.IgnoreCollision(collider, track.collider);
		gateHit = false;
	}


	/// <summary>
	/// A passed gate first reports a hit, then the player may still touch its MissedCollider; the
	/// flag swallows that one miss.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if (other.name == "HitCollider") {
			Gate gate = other.transform.parent.GetComponent<Gate>();
			// Reports the hit with the gate's id, last-gate flag and name.
			game.GatePassed(true, gate.id, gate.isLast, other.transform.parent.name);
			gateHit = true;
		}
		else if (other.name == "MissedCollider") {
			if (!gateHit) {
				// avoid double counting (usually where the player hits more than one collider of the same gate)
				Gate gate = other.transform.parent.GetComponent<Gate>();
				game.GatePassed(false, gate.id, gate.isLast, other.transform.parent.name);
			} else {
				// Reset so the next gate's miss collider counts again.
				gateHit = false;
			}
		}
		else {
			Debug.LogError("Unknown collider object hit: " + other.gameObject.name);
		}
	}
}
