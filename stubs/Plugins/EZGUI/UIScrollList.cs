// Stand-in for EZ GUI's UIScrollList: a vertical list of UIListItemContainer items shown in a
// viewable area centred on the list's object. Items are stacked top down, itemSpacing apart, each
// centred horizontally; ScrollPosition (0 = top, 1 = bottom) moves the content when it is longer
// than the viewable area, and so does a touch that drags inside the viewable area.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea;
	public float itemSpacing;

	private List<UIListItemContainer> items = new List<UIListItemContainer>();
	private float scrollPosition;
	private float contentLength;
	private bool dragging;
	private Vector3 lastTouch;

	public int Count
	{
		get { return items.Count; }
	}

	public float ScrollPosition
	{
		get { return scrollPosition; }
		set
		{
			scrollPosition = Mathf.Clamp01(value);
			RepositionItems();
		}
	}

	public void AddItem( UIListItemContainer item )
	{
		item.transform.parent = transform;
		item.list = this;
		items.Add(item);
		RepositionItems();
	}

	/// <summary>
	/// Adds a copy of the prefab, which holds a UIListItemContainer, and returns that container.
	/// </summary>
	public UIListItemContainer CreateItem( GameObject prefab )
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.SetActive(true);
		UIListItemContainer item = go.GetComponent<UIListItemContainer>();
		AddItem(item);
		return item;
	}

	public void ClearList( bool destroy )
	{
		foreach (UIListItemContainer item in items)
		{
			item.list = null;
			if (destroy)
			{
				Destroy(item.gameObject);
			}
			else
			{
				item.transform.parent = null;
			}
		}
		items.Clear();
		scrollPosition = 0f;
		contentLength = 0f;
	}

	// While mouse button 0 is held inside the viewable area, the content follows the pointer's moves.
	void Update()
	{
		Camera cam = UIManager.CameraFor(gameObject.layer);
		bool inside = cam != null && Input.GetMouseButton(0) && ScreenArea(cam).Contains(Input.mousePosition);
		float range = contentLength - viewableArea.y;
		if (inside && dragging && range > 0f)
		{
			float moved = LocalY(cam, Input.mousePosition) - LocalY(cam, lastTouch);
			ScrollPosition += moved / range;
		}
		dragging = inside;
		lastTouch = Input.mousePosition;
	}

	private float LocalY( Camera cam, Vector3 screenPoint )
	{
		return transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPoint)).y;
	}

	/// <summary>
	/// The viewable area on the screen, seen through the camera.
	/// </summary>
	public Rect ScreenArea( Camera cam )
	{
		Rect area;
		float distance;
		UIManager.ScreenRect(transform, new Vector2(-viewableArea.x / 2f, viewableArea.y / 2f), new Vector2(viewableArea.x / 2f, -viewableArea.y / 2f), cam, out area, out distance);
		return area;
	}

	// Nothing is drawn here, so there is no clipping against the camera to update.
	public void UpdateCamera()
	{
	}

	public void ScrollListTo( float pos )
	{
		ScrollPosition = pos;
	}

	/// <summary>
	/// Scrolls so that the item's top is at the top of the viewable area, as far as the content
	/// allows. The scroll is immediate whatever scrollTime says.
	/// </summary>
	public void ScrollToItem( int index, float scrollTime )
	{
		RepositionItems();
		float start = 0f;
		for (int i = 0; i < index; i++)
		{
			start += HeightInList(items[i]) + itemSpacing;
		}
		float range = contentLength - viewableArea.y;
		ScrollPosition = range > 0f ? start / range : 0f;
	}

	public void RepositionItems()
	{
		float length = 0f;
		foreach (UIListItemContainer item in items)
		{
			item.FindOuterEdges();
			length += HeightInList(item) + itemSpacing;
		}
		if (items.Count > 0)
		{
			length -= itemSpacing;
		}
		contentLength = length;
		float top = viewableArea.y / 2f + scrollPosition * Mathf.Max(0f, length - viewableArea.y);
		foreach (UIListItemContainer item in items)
		{
			Vector3 p = item.transform.localPosition;
			Vector3 s = item.transform.localScale;
			float x = -(item.TopLeftEdge.x + item.BottomRightEdge.x) / 2f * s.x;
			item.transform.localPosition = new Vector3(x, top - item.TopLeftEdge.y * s.y, p.z);
			top -= HeightInList(item) + itemSpacing;
		}
	}

	// The item's height in the list's units, with the item's own scale.
	private static float HeightInList( UIListItemContainer item )
	{
		return item.ItemHeight * item.transform.localScale.y;
	}
}
