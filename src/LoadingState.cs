/*
 * Loads the scene named by the static levelToLoad in the background and shows its progress on a
 * slider. levelToLoad must be set before this scene starts.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadingState : MonoBehaviour
{
	public static string levelToLoad;
	public UISlider slider;
	public SpriteText text;
	
	// Use this for initialization
	void Start ()
	{
		text.Text = MenuState.jsonParamsRoot.GetString("loadingText");
		StartCoroutine(LoadLevelWithProgress());
	}
	
	IEnumerator LoadLevelWithProgress()
	{
		// Frees unused assets and runs garbage collection before the next scene loads.
		yield return Resources.UnloadUnusedAssets();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		AsyncOperation async = Application.LoadLevelAsync(levelToLoad );     
		
		while(!async.isDone)
		{
			// Progress runs from 0 to 1 and updates once per fixed step.
			slider.Value = async.progress;
			yield return new WaitForFixedUpdate();
		}
	}
}
