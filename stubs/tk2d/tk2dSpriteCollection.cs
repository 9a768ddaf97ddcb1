// Stand-in for 2D Toolkit's sprite collection types: tk2dSpriteCollectionData (a collection of sprite
// definitions; the game only names the type) and tk2dSpriteCollectionSize (how a collection's pixels
// map to world units; tk2dSprite.CreateFromTexture takes one).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public class tk2dSpriteCollectionSize
{
	// The size for a tk2d camera: one world unit per screen pixel.
	public static tk2dSpriteCollectionSize ForTk2dCamera()
	{
		return new tk2dSpriteCollectionSize();
	}
}
