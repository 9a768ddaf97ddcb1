// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced sprite whose size is set in pixels.
// Nothing is drawn; the sprite keeps its dimensions (and, as every tk2d sprite, its colour).
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	private Vector2 _dimensions;

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}
