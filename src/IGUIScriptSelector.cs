using UnityEngine;

/// <summary>
/// method is passed by ref, so the selection can change it.
/// </summary>
public interface IGUIScriptSelector
{
	// returns selected behaviour
	// in string method returns selected script method name
	MonoBehaviour DrawScriptSelection( MonoBehaviour script, ref string method );
}
