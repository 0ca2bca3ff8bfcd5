/*
 * Delegate that loads an asset from a path as a given type.
 */
using System;
using UnityEngine;

public delegate UnityEngine.Object LoadAssetDelegate( string path, System.Type type );
