// Stand-in for 2D Toolkit's tk2dAnimatedSprite: a sprite that plays named clips. Nothing is drawn.
// Play(name) starts the clip; the sprite goes on showing the clip's name (ClipName, an extra member
// for the host and tests) after it ends. The clips themselves are not here, so every clip plays for
// the same length of game time, 0.5 s, counted in Update with Time.deltaTime while the sprite is
// active; then IsPlaying is false.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	// How long every clip plays, in seconds of game time.
	const float ClipLength = 0.5f;

	private string _clipName;
	private float _clipTime;
	private bool _playing;

	// Not a tk2d member: the clip last played (kept after it ends), null until the first Play.
	public string ClipName
	{
		get { return _clipName; }
	}

	public void Play(string name)
	{
		_clipName = name;
		_clipTime = 0;
		_playing = true;
	}

	public bool IsPlaying(string name)
	{
		return _playing && _clipName == name;
	}

	void Update()
	{
		if (_playing)
		{
			_clipTime += Time.deltaTime;
			if (_clipTime >= ClipLength)
				_playing = false;
		}
	}
}
