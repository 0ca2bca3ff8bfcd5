/*
 * Delegates that map an asset path to a GUID and an asset to its path.
 */
using System;
using UnityEngine;

public delegate string GUIDFromPathDelegate( string path );
public delegate string GetAssetPathDelegate( UnityEngine.Object asset );
