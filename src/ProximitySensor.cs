/*
 * Makes a car take on the speed of a slower car entering its sensor. Magnitudes are compared, so
 * negative speeds work too.
 */
using UnityEngine;


public class ProximitySensor : MonoBehaviour {
	ObstacleController obstacleController;


	void Awake() {
		obstacleController = transform.parent.GetComponent<ObstacleController>();
	}


	void OnTriggerEnter(Collider other) {
		
		var otherObstacleController = other.GetComponent<ObstacleController>();
		if (otherObstacleController) {
			if (Mathf.Abs(obstacleController.speed) > Mathf.Abs(otherObstacleController.speed)) {
				obstacleController.speed = otherObstacleController.speed;
			}
		}

	}
}
