// Stand-in for 2D Toolkit's tk2dTextMesh: a text on screen. Nothing is drawn. Setting `text` (or
// `color`) changes nothing on screen until Commit(), as in tk2d; Commit() makes `text` what the screen
// shows: ShownText, an extra member for the host and tests ("" until the first Commit).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	private string _text = "";
	private Color _color = Color.white;
	private string _shownText = "";

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	// Not a tk2d member: the text the screen shows (the text at the last Commit).
	public string ShownText
	{
		get { return _shownText; }
	}

	public void Commit()
	{
		_shownText = _text;
	}
}
