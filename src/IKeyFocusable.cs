using UnityEngine;

public interface IKeyFocusable
{
	void LostFocus();
	/// <summary>
	/// insertPt is passed by ref, so the control can move the insertion point.
	/// </summary>
	string SetInputText( string inputText, ref int insertPt );
	string GetInputText( ref KEYBOARD_INFO info );
	void Commit();
	void SetCommitDelegate( EZKeyboardCommitDelegate del );

	string Content { get; }
	bool Password { get; }

	// move cursor up and down in the control
	// if the control can't move, it should just grab focus to
	// the next control
	void GoUp();
	void GoDown();
}
