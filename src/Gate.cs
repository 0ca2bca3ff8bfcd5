/*
 * Data holder giving each gate an id and an isLast flag.
 */
using UnityEngine;


public class Gate : MonoBehaviour {
	public int id = 0;
	public bool isLast = false;
}
