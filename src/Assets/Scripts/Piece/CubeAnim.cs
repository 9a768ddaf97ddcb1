/*
 * Drives the looping sprite animation and facing of one pooled game piece. An outside caller sets
 * the mode through SetAnimState, which records it and starts the matching clip in RandomAnim. Each
 * frame, Update either turns the sprite toward the mouse, holds a frozen frame, waits for a
 * one-shot clip to end, or in idle plays an occasional random clip. Despawn returns the object to
 * its SpawnPool, waiting first for either of its first two AudioSources to finish; the despawning
 * flag blocks further state changes until OnSpawned clears it.
 */
using UnityEngine;
using System.Collections;

public class CubeAnim : MonoBehaviour
{
	/// <summary>
	/// Seconds range for the random idle delay between optional clips.
	/// </summary>
	private const float MAX_ANIM_TIME = 5.0f;
	private const float MIN_ANIM_TIME = 0.1f;
	/// <summary>
	/// Chance out of 100 that an expired idle delay plays a clip.
	/// </summary>
	private const float ANIM_PLAY_PERCENT = 25.0f;

	private GameObject character;
    private AudioSource[] audioSource;
    private float nextAnimTime;
	private ANIM_STATE _animState;
	private ANIM_STATE _pendingState;
	private float flipTimer;

	public SpawnPool pool;
	public SpawnPool fxPool;
	public Transform fxPrefab;

	public bool despawning;
	private bool _playWiggle;

	void Awake()
	{
		character = transform.FindChild("Sprite").gameObject;
		character.animation.Stop();
		audioSource = GetComponents<AudioSource>();
    }

	void Start()
	{
		_animState = _pendingState = ANIM_STATE.IDLE;
		nextAnimTime = Random.Range(MIN_ANIM_TIME, MAX_ANIM_TIME);
	}
	
	void Update()
	{
        // Mirrors the sprite once the mouse is more than 30 units to either side, so small moves
        // near the centre don't make it flip back and forth. Example: mouse x 100 and position 50
        // give offset 50, so a sprite with negative scale.x is flipped to positive.
        if (_animState == ANIM_STATE.ACTIVE_DRAW || _animState == ANIM_STATE.WIGGLE_MORE)
        {
			float mouseOffsetX = Input.mousePosition.x - transform.position.x;
			if(mouseOffsetX > 30)
			{
				if(transform.localScale.x < 0)
				{
					FlipX();
				}
			}
			else if(mouseOffsetX < -30)
			{
				if(transform.localScale.x > 0)
				{
					FlipX();
				}
			}
        }
        else if (_animState == ANIM_STATE.ACTIVE_NODRAW)
        {
	        // Pins the clip to its first frame each frame; RandomAnim also set its speed to 0 for
	        // this state.
	        character.animation["wiggling"].time = 0;
        }
        else if (_animState == ANIM_STATE.BOUNCE)
        {
            // Falls back to idle as soon as the one-shot drop clip stops.
            if (!character.animation.isPlaying)
            {
                SetAnimState(ANIM_STATE.IDLE, false);
            }
        }
        else if (_animState == ANIM_STATE.IDLE)
        {
			nextAnimTime -= Time.deltaTime;
			
			if(nextAnimTime <= 0)
			{									
				nextAnimTime = Random.Range(MIN_ANIM_TIME,MAX_ANIM_TIME);
				
				// Range(0,101) yields an integer from 0 to 100, so 26 of 101 values pass, about a
				// 26% chance.
				if(Random.Range(0,101) <= ANIM_PLAY_PERCENT)
				{
					character.animation.wrapMode = WrapMode.Once;
					// Range(0,2) yields 0 or 1, so each clip has even odds.
					if(Random.Range(0,2) == 0)
					{
						character.animation.Play("leftright");
					}
					else
					{
						character.animation.Play("wiggling");
					}
					return;
				}
			}
		}
	}

	void OnSpawned()
	{
		// Scale is reset to one before the random flip, so a pooled object's earlier facing
		// doesn't carry over.
		transform.localScale = Vector3.one;

		if(Random.Range(0,2) > 0)
		{
			FlipX();
		}

		despawning = false;

		character.animation.Play("wiggling");
		// Starting at a random point in the clip keeps several spawned pieces from wiggling in
		// step.
		character.animation["wiggling"].time = Random.Range(0, character.animation["wiggling"].length);
    }

	public void Despawn()
	{
		Reset();
        // Indexes the first two AudioSource components, so the object needs at least two. While a
        // sound plays, despawning is set and the pool return is deferred to the coroutine.
        if (audioSource[0].isPlaying || audioSource[1].isPlaying)
        {
            despawning = true;
            StartCoroutine(DespawnWhenReady());
        }
        else
        {
		    pool.Despawn(gameObject.transform);
        }
    }

    private IEnumerator DespawnWhenReady()
    {
        // Moves the piece to z 1000 while it waits, keeping its x and y.
        transform.position = new Vector3(transform.position.x, transform.position.y, 1000f);
        while (audioSource[0].isPlaying || audioSource[1].isPlaying)
        {
            // Yielding 0 resumes on the next frame, so the sources are polled once per frame.
            yield return 0;
        }

        StopCoroutine("PlayPathCompleteFxWhenReady");
        pool.Despawn(gameObject.transform);
    }

	public void FlipX()
	{
		Vector3 scale = transform.localScale;
		// Negating x mirrors the sprite; Update reads the sign of scale.x as the current facing.
		scale.x = -scale.x;
		transform.localScale = scale;
	}
	
	public void Reset()
	{
		// Clears state only; the playing clip and the despawning flag are left alone.
		_animState = _pendingState = ANIM_STATE.IDLE;
		nextAnimTime = Random.Range(MIN_ANIM_TIME,MAX_ANIM_TIME);
		_playWiggle = false;
	}
	
	private void RandomAnim()
	{
		// Returns without touching the animation while the piece waits to despawn.
		if(despawning)
		{
			return;
		}

		if(_animState == ANIM_STATE.HINT)
		{
			character.animation.Play("jump");
			character.animation.wrapMode = WrapMode.Loop;
			return;
		}
		if(_animState == ANIM_STATE.ACTIVE_NODRAW)
		{
			// Play, rewind, then speed 0 leaves the clip frozen on its first frame.
			character.animation.Play("wiggling");
			character.animation["wiggling"].time = 0;
			character.animation.wrapMode = WrapMode.Once;
			character.animation.Rewind();
			character.animation["wiggling"].speed = 0;
			return;
		}
		if(_animState == ANIM_STATE.WIGGLE_MORE)
		{
			character.animation.Play("wigglingSpeed");
			character.animation.wrapMode = WrapMode.Loop;
			return;
		}
		if(_animState == ANIM_STATE.ACTIVE_DRAW)
		{
			character.animation.Play("wiggling");
			character.animation.wrapMode = WrapMode.Loop;
			character.animation["wiggling"].time = 0;
			character.animation["wiggling"].speed = 1;
			return;
		}
		if(_animState == ANIM_STATE.BOUNCE)
		{
			character.animation.Play("DropHit");
			character.animation.wrapMode = WrapMode.Once;
			return;
		}
		if(_animState == ANIM_STATE.IDLE)
		{
			nextAnimTime = Random.Range(MIN_ANIM_TIME,MAX_ANIM_TIME);

			character.animation.Play("wiggling");
			character.animation.wrapMode = WrapMode.Once;
			// Jumping to the clip's end with Once makes it rest on its final pose rather than
			// play.
			character.animation["wiggling"].time =character.animation["wiggling"].length;
		}
	}

	public void SetAnimState(ANIM_STATE anim, bool playSound)
	{
		if(despawning)
		{
			return;
		}
		// Setting the same state again is ignored, so a running clip isn't restarted.
		if(_animState != anim)
		{
            if (playSound)
            {
                PlayCubeSfx(_animState, anim);
            }
            _playWiggle = anim == ANIM_STATE.ACTIVE_DRAW;
			// Must be assigned before RandomAnim, which picks the clip from _animState.
			_animState = _pendingState = anim;
			nextAnimTime = 0;
			RandomAnim();	
		}
	}

	public ANIM_STATE animState
	{
		get
		{
			// Both fields are assigned together everywhere in this class, so this equals the
			// current state.
			return _pendingState;
		}
	}

	private void PlayCubeSfx(ANIM_STATE currentState, ANIM_STATE newState)
    {
	    if(despawning)
	    {
		    return;
	    }

		switch(newState)
		{
			case ANIM_STATE.ACTIVE_DRAW:
			break;

			case ANIM_STATE.IDLE:
			case ANIM_STATE.HINT:
				if(currentState == ANIM_STATE.IDLE)
					break;
            break;
		}
	}
	
}
