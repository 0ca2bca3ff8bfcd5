/*
 * Sprite source whose textures are aggregated into frames. Aggregate receives path-GUID converters
 * and an asset loader, and the packed material is returned along with an error string.
 */
using UnityEngine;

public interface ISpriteAggregator
{
	void						Aggregate( PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid );
	Texture2D[]					SourceTextures { get; }
	CSpriteFrame[]				SpriteFrames { get; }
	UnityEngine.Material		GetPackedMaterial( out string errString );
	CSpriteFrame				DefaultFrame { get; }
	void						SetUVs( UnityEngine.Rect uvs );
	UnityEngine.GameObject		gameObject { get; }
	bool						DoNotTrimImages { get; }
}
