/*
 * Tracks a press on a sprite's collider bounds as a small state machine. ProcessInput gets press,
 * hold and release flags plus a ray each frame, moves state between UP and DOWN, and fires the
 * virtual OnStateDown, OnStateHold, OnClicked and OnStateUp hooks that subclasses override.
 */
using UnityEngine;

public class ClickItem : AnimatedSprite {

	protected CLICK_STATE state;

	public bool holdTouch = false;

	protected bool _isIntersectRay;	
	public override void Init() {
		if(!initialized) {
			base.Init();
			Reset();
		}
	}
	
	public virtual void Reset() {
		if(state == CLICK_STATE.DISABLED) {
			Play("disable");
		}
		holdTouch = false;
		_isIntersectRay = false;
	}
	
	public virtual bool disabled {
		get {
			return (state == CLICK_STATE.DISABLED);
		}
		set {
			state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
		}
	}
	
	protected virtual void OnStateUp() {}
	protected virtual void OnStateDown() {}
	protected virtual void OnClicked() {}
	protected virtual void OnStateHold() {}

	public bool IntersectRay(Ray ray) {
		return sprite.collider.bounds.IntersectRay(ray);
	}

	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if(sprite != null) {
			if ((_isIntersectRay = sprite.collider.bounds.IntersectRay(ray))) {
				if(state == CLICK_STATE.DOWN) {
					if(released) {

						holdTouch = false;
						state = CLICK_STATE.UP;

						// This is the only path that returns true: a release inside the bounds
						// after the item went DOWN.
						OnClicked();
						OnStateUp();
						return true;
					} else {
						OnStateHold();
					}
				} else {
					if((pressed || holdTouch) && state != CLICK_STATE.DISABLED) {
						state = CLICK_STATE.DOWN;
						OnStateDown();	
					}
				}
			} else {
				// Leaving the bounds while DOWN sets holdTouch, so sliding back in with the finger
				// still held re-enters DOWN without a new press.
				if(state == CLICK_STATE.DOWN) {
					holdTouch = true;
					state = CLICK_STATE.UP;
					OnStateUp();
				} else {
					if(released) {
						holdTouch = false;
					}
				}
			}
		}
		return false;
	}

	public bool isClickHold { get { return state == CLICK_STATE.DOWN; } }

	public bool isIntersectRay { get { return _isIntersectRay; } }
}
