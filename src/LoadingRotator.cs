/*
 * Spins the object 100 whole degrees per scaled-time second.
 */
using UnityEngine;

public class LoadingRotator : MonoBehaviour {

    void Update () {
        int angle = (int) (Time.time * 100);
        transform.localRotation = Quaternion.AngleAxis(angle, Vector3.back);
	}
}
