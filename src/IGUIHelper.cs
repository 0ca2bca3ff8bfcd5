/*
 * Labeled fields for enums, colors, vectors, floats, text and objects, each given a label and the
 * current value and returning a value of the same kind.
 */
using System;
using UnityEngine;

public interface IGUIHelper
{
	System.Enum EnumField( string label, System.Enum selected );
	Color		ColorField( string label, Color color );
	Vector3		Vector3Field( string label, Vector3 val );
	float		FloatField( string label, float val );
	string		TextField( string label, string val );
	UnityEngine.Object ObjectField( string label, Type type, UnityEngine.Object obj );
}
