using System;
using UnityEngine;

/// <summary>
/// Bit flags meant to be combined, so Appearance | Text is 5. All sets the low 16 bits, which
/// covers every defined flag.
/// </summary>
[Flags]
public enum ControlCopyFlags
{
	Appearance = 1,		// copy general appearance, such as text, sprites, etc.
	Sound = 2,
	Text = 4,			// change the alignment, font, etc. [aFieldSet]
	Data = 8,			// change the value [vFieldSet]
	State = 16,			// change the highlight, selection, etc. - like being disabled [aFieldSet]
	Transitions = 32,
	Invocation = 64,	// for buttons and things like that
	Settings = 128,
	DragDrop = 256,


	All = 0xFFFF
}
