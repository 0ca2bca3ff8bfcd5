// Stand-in for EZ GUI's UIManager: the scene's GUI input hub. A press and release of mouse button 0
// (a touch on the phone) on the same control taps it: the control is the front-most active, shown
// one whose rectangle, seen through the camera that draws its layer, holds the point. It also holds
// the input lock that the scripts set with LockInput before a scene change; the lock ends with the object.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	private static UIManager s_instance;
	private bool inputLocked;
	private AutoSpriteControlBase pressed;

	/// <summary>
	/// The scene's UIManager, or null when there is none.
	/// </summary>
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (UIManager)FindObjectOfType(typeof(UIManager));
			}
			return s_instance;
		}
	}

	public static bool IsInputLocked
	{
		get
		{
			UIManager m = instance;
			return m != null && m.inputLocked;
		}
	}

	public void LockInput()
	{
		inputLocked = true;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pressed = ControlAt(Input.mousePosition);
		}
		if (Input.GetMouseButtonUp(0))
		{
			if (pressed != null && pressed == ControlAt(Input.mousePosition))
			{
				pressed.SimulateTap();
			}
			pressed = null;
		}
	}

	/// <summary>
	/// The front-most control at a screen point: the camera of the highest depth first, then the
	/// nearest to it; of two at the same depth, the one made last (drawn over). Null when none is there.
	/// </summary>
	public static AutoSpriteControlBase ControlAt( Vector3 screenPoint )
	{
		AutoSpriteControlBase front = null;
		float frontDepth = 0f;
		float frontDistance = 0f;
		foreach (AutoSpriteControlBase control in FindObjectsOfType(typeof(AutoSpriteControlBase)))
		{
			Camera cam = CameraFor(control.gameObject.layer);
			Rect rect;
			float distance;
			if (control.IsHidden() || !ScreenRect(control, cam, out rect, out distance) || !rect.Contains(screenPoint) || !InsideLists(control, cam, screenPoint))
			{
				continue;
			}
			if (front == null || cam.depth > frontDepth || (cam.depth == frontDepth && distance < frontDistance + 0.01f))
			{
				front = control;
				frontDepth = cam.depth;
				frontDistance = distance;
			}
		}
		return front;
	}

	/// <summary>
	/// The screen point at the centre of the control, or null when it has no size or no camera draws it.
	/// </summary>
	public static Vector3? ScreenPoint( AutoSpriteControlBase control )
	{
		Rect rect;
		float distance;
		if (!ScreenRect(control, CameraFor(control.gameObject.layer), out rect, out distance))
		{
			return null;
		}
		return new Vector3(rect.center.x, rect.center.y, 0f);
	}

	/// <summary>
	/// The enabled camera of the highest depth whose culling mask holds the layer, or null.
	/// </summary>
	public static Camera CameraFor( int layer )
	{
		Camera found = null;
		foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
		{
			if (cam.enabled && (cam.cullingMask & (1 << layer)) != 0 && (found == null || cam.depth > found.depth))
			{
				found = cam;
			}
		}
		return found;
	}

	/// <summary>
	/// The rectangle that the local corners span on the screen through the camera, and their
	/// distance in front of it; false without a camera or for an empty rectangle.
	/// </summary>
	internal static bool ScreenRect( Transform t, Vector2 topLeft, Vector2 bottomRight, Camera cam, out Rect rect, out float distance )
	{
		rect = new Rect();
		distance = 0f;
		if (cam == null || topLeft.x == bottomRight.x || topLeft.y == bottomRight.y)
		{
			return false;
		}
		Vector3 a = cam.WorldToScreenPoint(t.TransformPoint(new Vector3(topLeft.x, topLeft.y, 0f)));
		Vector3 b = cam.WorldToScreenPoint(t.TransformPoint(new Vector3(bottomRight.x, bottomRight.y, 0f)));
		rect = new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(a.x - b.x), Mathf.Abs(a.y - b.y));
		distance = a.z;
		return true;
	}

	private static bool ScreenRect( AutoSpriteControlBase control, Camera cam, out Rect rect, out float distance )
	{
		return ScreenRect(control.transform, control.TopLeft, control.BottomRight, cam, out rect, out distance);
	}

	// A control in a scroll list is reached only inside the list's viewable area.
	private static bool InsideLists( AutoSpriteControlBase control, Camera cam, Vector3 screenPoint )
	{
		for (Transform t = control.transform.parent; t != null; t = t.parent)
		{
			UIScrollList list = t.GetComponent<UIScrollList>();
			if (list != null && !list.ScreenArea(cam).Contains(screenPoint))
			{
				return false;
			}
		}
		return true;
	}
}
