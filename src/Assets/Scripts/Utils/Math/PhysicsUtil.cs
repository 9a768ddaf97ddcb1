using UnityEngine;

/// <summary>
/// Fall times of the board's cubes
/// </summary>
public static class PhysicsUtil
{
	/// <summary>
	/// Board gravity, in scene units per second squared (a fall of one tile takes about 0.15 s)
	/// </summary>
	private const float GRAVITY = 7000f;

	/// <summary>
	/// The time a cube takes to fall that distance from rest
	/// </summary>
	public static float GetTimeFromDistance(float distance)
	{
		return Mathf.Sqrt(2f * Mathf.Abs(distance) / GRAVITY);
	}
}
