/*
 * Callback that receives the IKeyFocusable control being committed.
 */
using UnityEngine;

public delegate void EZKeyboardCommitDelegate( IKeyFocusable control );
