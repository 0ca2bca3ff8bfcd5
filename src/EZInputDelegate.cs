/*
 * Input callback that receives a POINTER_INFO by reference.
 */
using UnityEngine;

public delegate void EZInputDelegate( ref POINTER_INFO ptr );
