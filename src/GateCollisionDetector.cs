using UnityEngine;


public class GateCollisionDetector : MonoBehaviour {
	public Game game;
	[HideInInspector]
	public GameObject track;
	Transform hitGate = null;


	// Use this for initialization
	void Start () {
		track = game.track.gameObject;
		Physics.IgnoreCollision(collider, track.collider);
		hitGate = null;
	}


	/// <summary>
	/// A passed gate first reports a hit, then the player may still touch its MissedCollider; the
	/// remembered gate swallows that miss of its own, and a miss of any other gate still counts.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if (other.name == "HitCollider") {
			Gate gate = other.transform.parent.GetComponent<Gate>();
			// Reports the hit with the gate's id, last-gate flag and name.
			game.GatePassed(true, gate.id, gate.isLast, other.transform.parent.name);
			hitGate = other.transform.parent;
		}
		else if (other.name == "MissedCollider") {
			if (hitGate != other.transform.parent) {
				// avoid double counting (usually where the player hits more than one collider of the same gate)
				Gate gate = other.transform.parent.GetComponent<Gate>();
				game.GatePassed(false, gate.id, gate.isLast, other.transform.parent.name);
			} else {
				// Reset so the next gate's miss collider counts again.
				hitGate = null;
			}
		}
		else {
			Debug.LogError("Unknown collider object hit: " + other.gameObject.name);
		}
	}
}
