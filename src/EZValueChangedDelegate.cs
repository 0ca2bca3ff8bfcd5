/*
 * Callback that receives the IUIObject whose value changed.
 */
using UnityEngine;

public delegate void EZValueChangedDelegate( IUIObject obj );
