/*
 * On Start, creates the watermark prefab when the game JSON's watermark flag is true and no object
 * tagged Watermark exists yet. Logs an error if the key is missing.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class WatermarkCreator : MonoBehaviour
{
	// Public
	public Watermark watermark;

	// Handle Start
	void Start ()
	{
		JSONObject game = MenuState.jsonGameRoot;
		if(game.GetValue("watermark") != null){
			if(GameObject.FindGameObjectWithTag("Watermark") == null && game.GetBoolean("watermark")){
				Instantiate(watermark);
			}
		} else {
			Debug.LogError("Can not found watermark in Game.txt");
		}

	}
}
