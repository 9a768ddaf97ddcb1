// Stand-in for 2D Toolkit's tk2dSprite: a sprite of a sprite collection (see tk2dBaseSprite).
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	// Makes a new object showing a region of a texture as a sprite. Nothing is drawn, so the texture
	// and region are not kept: the object carries a tk2dSprite and sits at the origin.
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		GameObject go = new GameObject("Sprite");
		go.AddComponent<tk2dSprite>();
		return go;
	}
}
