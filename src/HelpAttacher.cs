/*
 * On Start, moves this object under the "HelpScrollable" object and adds its list item container
 * to that scroll list.
 */
using UnityEngine;

public class HelpAttacher : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GameObject scrollList = GameObject.Find("HelpScrollable");
		transform.parent = scrollList.transform;
		transform.localPosition = new Vector3(0, 0, 0);
		scrollList.GetComponent<UIScrollList>().AddItem(GetComponent<UIListItemContainer>());
	}
}
