// Stand-in for EZ GUI's UIListItemContainer: an item of a UIScrollList made of the sprites and
// texts below it. Its extents are those of its active sprites and texts, in its own local units.
using System;
using UnityEngine;

public class UIListItemContainer : AutoSpriteControlBase, IUIContainer
{
	private Vector2 topLeftEdge;
	private Vector2 bottomRightEdge;

	internal UIScrollList list;

	public Vector2 TopLeftEdge
	{
		get { return topLeftEdge; }
	}

	public Vector2 BottomRightEdge
	{
		get { return bottomRightEdge; }
	}

	public float ItemHeight
	{
		get { return topLeftEdge.y - bottomRightEdge.y; }
	}

	/// <summary>
	/// Measures the item again from its children; the list it is in lays its items out again.
	/// </summary>
	public void ScanChildren()
	{
		FindOuterEdges();
		if (list != null)
		{
			list.RepositionItems();
		}
	}

	internal void FindOuterEdges()
	{
		bool any = false;
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		foreach (SpriteRoot s in GetComponentsInChildren<SpriteRoot>())
		{
			if (s != this)
			{
				Include(s.transform, s.TopLeft, s.BottomRight, ref any, ref min, ref max);
			}
		}
		foreach (SpriteText t in GetComponentsInChildren<SpriteText>())
		{
			Include(t.transform, t.TopLeft, t.BottomRight, ref any, ref min, ref max);
		}
		topLeftEdge = new Vector2(min.x, max.y);
		bottomRightEdge = new Vector2(max.x, min.y);
	}

	private void Include( Transform child, Vector2 topLeft, Vector2 bottomRight, ref bool any, ref Vector2 min, ref Vector2 max )
	{
		Vector3 a = transform.InverseTransformPoint(child.TransformPoint(new Vector3(topLeft.x, topLeft.y, 0f)));
		Vector3 b = transform.InverseTransformPoint(child.TransformPoint(new Vector3(bottomRight.x, bottomRight.y, 0f)));
		if (!any)
		{
			min = new Vector2(a.x, a.y);
			max = min;
			any = true;
		}
		min = new Vector2(Mathf.Min(min.x, Mathf.Min(a.x, b.x)), Mathf.Min(min.y, Mathf.Min(a.y, b.y)));
		max = new Vector2(Mathf.Max(max.x, Mathf.Max(a.x, b.x)), Mathf.Max(max.y, Mathf.Max(a.y, b.y)));
	}

	/// <summary>
	/// Makes the object part of this item: it is moved below the item unless it already is.
	/// </summary>
	public void AddChild( GameObject go )
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (t == transform)
			{
				return;
			}
		}
		go.transform.parent = transform;
	}

	public void RemoveChild( GameObject go )
	{
		throw new NotImplementedException("UIListItemContainer.RemoveChild: not called by the scripts");
	}

	public void AddSubject( GameObject go )
	{
		throw new NotImplementedException("UIListItemContainer.AddSubject: not called by the scripts");
	}

	public void RemoveSubject( GameObject go )
	{
		throw new NotImplementedException("UIListItemContainer.RemoveSubject: not called by the scripts");
	}
}
