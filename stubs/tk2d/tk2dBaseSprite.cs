// Stand-in for 2D Toolkit's tk2dBaseSprite: the base of the tk2d sprites. Nothing is drawn; the
// sprite keeps its colour.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	private Color _color = Color.white;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	// Shows another sprite of the collection; nothing is drawn, and nothing reads which one it shows.
	public void SetSprite(string spriteName)
	{
	}
}
