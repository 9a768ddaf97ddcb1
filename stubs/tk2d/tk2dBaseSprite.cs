// Stand-in for 2D Toolkit's tk2dBaseSprite: the base of the tk2d sprites. Nothing is drawn; the
// sprite keeps its colour and the name of the sprite it shows (SpriteName, an extra member for the
// host and tests: the name last given to SetSprite, null until then).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	private Color _color = Color.white;
	private string _spriteName;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	// Not a tk2d member: what the sprite shows, for the host's screen and the tests.
	public string SpriteName
	{
		get { return _spriteName; }
	}

	public void SetSprite(string spriteName)
	{
		_spriteName = spriteName;
	}
}
