using UnityEngine;

/// <summary>
/// Shows and plays, or stops and hides, a sprite's animation (the sparkles round a selected booster)
/// </summary>
public class AnimatedSpriteController : MonoBehaviour
{
	public void Play()
	{
		renderer.enabled = true;
		animation.Play();
	}

	public void Stop()
	{
		animation.Stop();
		renderer.enabled = false;
	}
}
