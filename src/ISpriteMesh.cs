/*
 * Mesh behind a SpriteRoot. It exposes texture, material, vertices and UVs, with updates for
 * vertices, UVs and colors, and hiding.
 */
using UnityEngine;

public interface ISpriteMesh
{
	// instance data
	SpriteRoot sprite { get; set; }

	Texture texture { get; }
	Material material { get; }
	Vector3[] vertices { get; }
	Vector2[] uvs { get; }
	Vector2[] uvs2 { get; }
	bool UseUV2 { get; set; }

	// methods
	void Init();
	void UpdateVerts();
	void UpdateUVs();
	void UpdateColors( Color color );
	void Hide( bool tf );
	bool IsHidden();
}
