/*
 * Turns a traffic car from a trigger that follows the loft into a free physics body when it hits
 * another obstacle or the player's car, and Initialize undoes this. Awake and Initialize set up
 * the riding state: the collider is a trigger, track collisions are ignored, the path walker runs
 * and the intact model shows (Initialize also switches gravity off). OnTriggerEnter reverses these
 * steps, sums both speeds into a launch force and swaps in the crashed model. The crashed flag
 * blocks a second hit from repeating all this until Initialize clears it.
 */
using UnityEngine;
using System.Collections;


public class ObstacleCollisionDetector : MonoBehaviour {
	public GameObject track;
	public Game game;
	public CarState carState;
	public GameObject carNormalObject;
	public GameObject carCrashedObject;
	bool crashed = false;


	void SetCarObject(bool crashed) {
		carNormalObject.SetActive(!crashed);
		carCrashedObject.SetActive(crashed);
	}
	
	
	/// <summary>
	/// Over 15 steps about 0.005 s apart, slides the car 0.1 units along its right axis per step
	/// (1.5 units in all) and twists it; direction and side set the signs.
	/// </summary>
	IEnumerator PushObstacleAside(float direction, float side) {
		const int ITERATIONS = 15;
		for (int i = 0; i < ITERATIONS; i++) {
			yield return new WaitForSeconds(0.005f);
			rigidbody.AddTorque(direction * side * 300.0f * transform.up);
			transform.position += direction * transform.right * 0.1f;
		}
	}


	// Use this for initialization
	void Awake () {
		Physics.IgnoreCollision(collider, track.collider);
		crashed = false;
		SetCarObject(false);
	}


	void OnTriggerEnter(Collider other) {
		// Proximity sensors only adjust speed and must not count as a crash.
		if (crashed || other.gameObject.GetComponent<ProximitySensor>()) {
			return;
		}
		collider.isTrigger = false;
		Physics.IgnoreCollision(collider, track.collider, false);
		GetComponent<MegaWalkLoftSmooth>().enabled = false;
		float speed;
		float otherSpeed = 0.0f;
		var obstacleController = GetComponent<ObstacleController>();
		speed = obstacleController.speed;
		var otherObstacleController = other.GetComponent<ObstacleController>();
		CarController otherCarController = null;
		if (otherObstacleController) {
			otherSpeed = otherObstacleController.speed;
		}
		else {
			var carCollisionDetector = other.GetComponent<CarCollisionDetector>();
			if (carCollisionDetector) {
				otherCarController = carCollisionDetector.carController;
				otherSpeed = otherCarController.GetSpeed();
			}
			else {
				Debug.LogError("Unknown collider object hit: " + other.gameObject.name);
			}
		}
		// Once carState reports no hp left, the other body's speed is not added, so the launch
		// uses this car's speed alone.
		if (carState.GetHp() > 0.0f) {
			speed += otherSpeed;
		}
		if (rigidbody) {
			// player car hit an invulnerable car
			if (otherCarController && carState.GetInvulnerabilityTimer() > 0.0f) {
				var pos = rigidbody.position - otherCarController.transform.position;
				pos.Normalize();
				pos *= 2.0f;
				rigidbody.AddForceAtPosition(10000.0f * transform.up, rigidbody.position + pos);
			}
			else {
				rigidbody.useGravity = true;
				rigidbody.AddForce(Game.COLLISION_FORWARD_SPEED_MULTIPLIER * speed * transform.forward);
				rigidbody.AddForce(Game.COLLISION_UP_SPEED_MULTIPLIER * Mathf.Abs(speed) * transform.up);
				rigidbody.AddTorque(UnityEngine.Random.Range(-1.0f, 1.0f) * 10.0f * transform.up);
			}
		}
		
		obstacleController.crashed = true;
		crashed = true;
		SetCarObject(true);
	}


	void FixedUpdate() {
		// Rescales to a 30-unit speed cap and keeps the direction: 45 becomes 45 * 30 / 45 = 30.
		if (rigidbody.velocity.magnitude > 30.0f) {
			rigidbody.velocity *= 30.0f / rigidbody.velocity.magnitude;
		}
	}


	public void Initialize() {
		collider.isTrigger = true;
		Physics.IgnoreCollision(collider, track.collider);
		GetComponent<MegaWalkLoftSmooth>().enabled = true;
		rigidbody.useGravity = false;
		crashed = false;
		SetCarObject(false);
	}
}
