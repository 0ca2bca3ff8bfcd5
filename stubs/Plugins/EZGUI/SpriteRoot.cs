// Stand-in for EZ GUI's SpriteRoot: the base of every sprite, holding its size, anchor, colour and
// visibility. Nothing is drawn; the size and anchor give the sprite's extents in local units.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	public float width;
	public float height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public Color color = Color.white;

	[SerializeField]
	private bool hidden;

	// A sprite always has a mesh renderer, which the scripts switch on and off.
	protected virtual void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void SetColor( Color c )
	{
		color = c;
	}

	public void SetSize( float w, float h )
	{
		width = w;
		height = h;
	}

	// Sizes live in width and height and the extents are worked out when asked for, so there is
	// nothing to recalculate (no pixel-perfect texture sizing here).
	public void CalcSize()
	{
	}

	public void Hide( bool tf )
	{
		hidden = tf;
		if (renderer != null)
		{
			renderer.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// Upper-left corner in local units, from the anchor: the pivot sits at the anchor point.
	public Vector2 TopLeft
	{
		get { return AnchorCorner(width, height, (int)anchor, true); }
	}

	public Vector2 BottomRight
	{
		get { return AnchorCorner(width, height, (int)anchor, false); }
	}

	// Anchors are numbered row by row (upper, middle, lower; left, centre, right); any other
	// value counts as the centre.
	internal static Vector2 AnchorCorner( float w, float h, int anchorIndex, bool topLeft )
	{
		if (anchorIndex > 8)
		{
			anchorIndex = 4;
		}
		float left = (anchorIndex % 3) * 0.5f * w;
		float above = (anchorIndex / 3) * 0.5f * h;
		return topLeft ? new Vector2(-left, above) : new Vector2(w - left, above - h);
	}
}
