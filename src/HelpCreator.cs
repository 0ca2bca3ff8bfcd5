/*
 * Loads the "Help" scene additively on Awake.
 */
using UnityEngine;

public class HelpCreator : MonoBehaviour
{
	private void Awake()
	{
		Application.LoadLevelAdditive("Help");
	}
}
