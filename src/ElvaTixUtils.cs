/*
 * Sets a GameObject's layer, then recurses so every descendant gets it.
 */
using UnityEngine;

public class ElvaTixUtils
{
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		for (int i = 0; i < go.transform.GetChildCount(); ++i)
		{
			SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
		}
	}
}
