using UnityEngine;

/// <summary>
/// A piece of an effect (half of a sliced fruit, a shard of ice) that jumps off and falls under gravity
/// </summary>
public class Falling : MonoBehaviour
{
	private const float GRAVITY = 1500f;
	private const float JUMP_SPEED = 300f;
	private const float SIDE_SPEED = 150f;

	private Vector3 startPosition;
	private Vector3 velocity;

	void Awake()
	{
		startPosition = transform.localPosition;
	}

	/// <summary>
	/// Starts the fall again from the piece's place in the effect
	/// </summary>
	public void reset()
	{
		transform.localPosition = startPosition;
		velocity = new Vector3(Random.Range(-SIDE_SPEED, SIDE_SPEED), JUMP_SPEED, 0);
	}

	void Update()
	{
		velocity.y -= GRAVITY * Time.deltaTime;
		transform.localPosition += velocity * Time.deltaTime;
	}
}
