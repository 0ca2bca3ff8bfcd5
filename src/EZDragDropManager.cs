/*
 * Drag-and-drop callback taking EZDragDropParams, plus the drag-drop event kinds numbered 0 to 6.
 */
using System;
using UnityEngine;

#region Event Structures and Delegate
public delegate void EZDragDropDelegate( EZDragDropParams parms );

public enum EZDragDropEvent
{
	Begin			= 0,
	Update			= 1,
	DragEnter		= 2,
	DragExit		= 3,
	Cancelled		= 4,
	CancelDone		= 5,
	Dropped			= 6
}

#endregion
