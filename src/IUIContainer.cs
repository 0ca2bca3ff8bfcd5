/*
 * Drag-droppable UI object that adds or removes child and subject GameObjects.
 */
using UnityEngine;

public interface IUIContainer : IEZDragDrop, IUIObject
{
	// change parent
	void AddChild( GameObject go );
	void RemoveChild( GameObject go );

	// change subscriber
	void AddSubject( GameObject go );
	void RemoveSubject( GameObject go );
}
