// Stand-in for the small shared types of the EZ GUI plug-in: the pointer event passed to input
// delegates, the IUIObject interface of every control, and the types that only appear in the
// signatures of EZ GUI's interfaces and delegates kept in src/ (IKeyFocusable, IUIContainer,
// ISpriteAggregator, ISpritePackable, EZDragDropDelegate).
using UnityEngine;

/// <summary>
/// A pointer event on a control. Taps from the player arrive as INPUT_EVENT.TAP.
/// </summary>
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		TAP
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

/// <summary>
/// Every control: its object and whether it takes input.
/// </summary>
public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	GameObject gameObject { get; }
}

// Named by IUIContainer; the scripts do no dragging.
public interface IEZDragDrop
{
}

// Named by EZDragDropDelegate; the scripts do no dragging.
public struct EZDragDropParams
{
	public EZDragDropEvent evt;
}

// Named by IKeyFocusable; no control here takes keyboard focus.
public struct KEYBOARD_INFO
{
}

// Named by ISpriteAggregator and ISpritePackable; nothing packs sprite atlases here.
public class CSpriteFrame
{
}

public class TextureAnim
{
}

public delegate string PathFromGUIDDelegate( string guid );
