/*
 * Item with typed prev and next links for a doubly linked list.
 */
using UnityEngine;

public interface IEZLinkedListItem<T>
{
	T prev { get; set; }
	T next { get; set; }
}
