// Stand-in for EZ GUI's UIPanelManager: its direct children are the panels. Bringing one in
// activates it and dismisses (deactivates) the others; transitions finish at once.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public void BringIn( string panelName )
	{
		BringInImmediate(panelName);
	}

	public void BringInImmediate( string panelName )
	{
		Transform panel = transform.Find(panelName);
		if (panel == null)
		{
			Debug.LogWarning("UIPanelManager " + name + ": no panel named " + panelName);
			return;
		}
		foreach (Transform child in transform)
		{
			if (child != panel)
			{
				child.gameObject.SetActive(false);
			}
		}
		panel.gameObject.SetActive(true);
	}
}
