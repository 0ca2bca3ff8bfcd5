/*
 * Radio button that exposes its boolean value and its name.
 */
using UnityEngine;

public interface IRadioButton
{
	bool Value { get; set; }
	string name { get; set; }
}
