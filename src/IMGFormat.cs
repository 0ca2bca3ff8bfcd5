/*
 * Image file formats, with Tga as 0 and Jpg as 1.
 */
using UnityEngine;

public enum IMGFormat
{
	Tga = 0,
	Jpg = 1
}
