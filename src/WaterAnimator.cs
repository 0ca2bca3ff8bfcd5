using UnityEngine;


public class WaterAnimator : MonoBehaviour {
	public float scaleX = 0.1f;
	public float scaleY = 0.1f;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Scrolls the texture by real time, so water moves even while the game's time scale is
		// zero.
		renderer.material.SetTextureOffset("_MainTex", new Vector2(Time.realtimeSinceStartup * scaleX, Time.realtimeSinceStartup * scaleY));
	}
}
