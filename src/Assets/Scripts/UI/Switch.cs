/*
 * Slider toggle built on Button, where the knob sits at local x 42 for on and -42 for off and
 * follows the pointer while held. On release it either settles by which side the knob is on or,
 * for a plain tap, flips state; both paths save through GameSetting.SetSwitch under kind. Update
 * then slides the knob to its side at moveSpeed per frame and sets finishedChanging, and new
 * presses on the knob are ignored until then. A tap that both starts and ends on the background
 * also toggles. AddVar sets kind and the starting side.
 */
using UnityEngine;

public class Switch : Button {
	// state
	protected SWITCH_STATE switchState;
	/// <summary>
	/// Becomes true once the knob is dragged inside ±35, so the release is treated as a drag and
	/// not a tap.
	/// </summary>
	private bool outYet = true;

	// sprite
	tk2dSprite spriteBG;
	private bool bgTouch;
	private float offsetX;
	private float scale;
	private string kind;

	/// <summary>
	/// Cleared on release and set again by Update when the knob reaches ±42.
	/// </summary>
	private bool finishedChanging = true;
	private float moveSpeed = 5f;

	public override void Init() {
		sprite = transform.GetComponent<tk2dSprite>();
		spriteBG = transform.FindChild("SlideTap").GetComponent<tk2dSprite>();
		// Grandparent scale is used in OnStateHold to turn pointer pixels into local units.
		scale = transform.parent.parent.localScale.x;
		initialized = true;

		// The starting state is taken from whichever side the knob is placed on.
		switchState = transform.localPosition.x > 0 ? SWITCH_STATE.ON : SWITCH_STATE.OFF;
	}

	public void AddVar(string kind, bool val)
	{
		this.kind = kind;

		if(val)
		{
			switchState = SWITCH_STATE.ON;
			transform.localPosition = new Vector3(42, 0, -1);
		}
		else
		{
			switchState = SWITCH_STATE.OFF;
			transform.localPosition = new Vector3(-42, 0, -1);
		}
	}
	
	public override bool disabled { 
		get {
			return state == CLICK_STATE.DISABLED;
		}
		set {
			state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
			// Enabling picks the up animation that matches the current state.
			Play(value ? "disable" : switchState == SWITCH_STATE.ON ? "on up" : "off up");
		}
	}
	
	
	protected override void OnStateUp() {
		// A knob at exactly x 0 counts as off.
		if(transform.localPosition.x > 0)
			switchState = SWITCH_STATE.ON;
		else
			switchState = SWITCH_STATE.OFF;

		GameSetting.SetSwitch(kind, switchState == SWITCH_STATE.ON);
	}
	protected override void OnStateDown() {

	}
	protected override void OnStateHold() {
		// The offset captured at press keeps the knob from jumping to the pointer; for example,
		// with scale 1 and APP_SCALE 2, a pointer 100 pixels right gives 50, which is clamped to
		// 42.
		float posX = Input.mousePosition.x - offsetX - transform.parent.position.x;
		posX /= scale * Main.APP_SCALE;

		if(posX > 0) {
			if(posX > 42)
				posX = 42;
		}
		else if(posX < -42) {
			posX = -42;
		}

		if(Mathf.Abs(posX) < 35)
			outYet = true;

		transform.localPosition = new Vector3(posX, 0, -1);
	}
	protected override void OnClicked() {
		// A tap flips state no matter where the knob is, and Update then slides the knob to match.
		switchState = switchState == SWITCH_STATE.OFF ? SWITCH_STATE.ON : SWITCH_STATE.OFF;
		GameSetting.SetSwitch(kind, switchState == SWITCH_STATE.ON);
	}

	private void On() {
		switchState = SWITCH_STATE.ON;
		transform.localPosition = new Vector3(42, 0, -1);
		// OnStateUp re-derives state from the new position and saves it.
		OnStateUp();
	}
	private void Off() {
		switchState = SWITCH_STATE.OFF;
		transform.localPosition = new Vector3(-42, 0, -1);
		OnStateUp();
	}

	public bool IsOn {
		get {return switchState == SWITCH_STATE.ON;}
		set{
			if(value) On();
			else Off();
		}
	}
	
	public override void Update() {
		if(this.state == CLICK_STATE.UP && finishedChanging == false) {
			if(switchState == SWITCH_STATE.ON) {
				if(transform.localPosition.x < 42) {
					transform.localPosition = new Vector3(transform.localPosition.x + moveSpeed, 0f, -1f);
				}
				else {
					finishedChanging = true;
				}
			}
			else {
				if(transform.localPosition.x > -42) {
					transform.localPosition = new Vector3(transform.localPosition.x - moveSpeed, 0f, -1f);
				}
				else {
					finishedChanging = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only for the release that ends a press that began on the knob.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if(sprite != null) {
			if((_isIntersectRay = sprite.collider.bounds.IntersectRay(ray))) {
				if(state != CLICK_STATE.DOWN) {
					if((pressed || holdTouch) && state != CLICK_STATE.DISABLED) {
						if(finishedChanging) {
						state = CLICK_STATE.DOWN;
						OnStateDown();
						outYet = false;
						offsetX = Input.mousePosition.x - transform.position.x;	// 여기서 오프셋 구해서 이동시키는데, 이동시킬때 부모스케일 같이 반영..
						}
					}
				}
				else {
					if(released) {

						holdTouch = false;
						state = CLICK_STATE.UP;
						if(finishedChanging) {

						if(outYet) OnStateUp();
						else OnClicked();

						finishedChanging = false;
						}

						return true;
					}
					else {
						OnStateHold();
					}
				}
			}
			else if(state == CLICK_STATE.DOWN) {// 손을 때지는 않았으나 영역밖으로 나간애들
				// Leaving the knob forces a release to settle by knob position.
				outYet = true;
				if(released) {
					holdTouch = false;
					state = CLICK_STATE.UP;
					if(outYet) OnStateUp();
					else OnClicked();

					finishedChanging = false;

					return true;
				}
				else {
					OnStateHold();
				}
			}
			else if(released) {	// 슬라이드용
				holdTouch = false;
				outYet = false;

				if(spriteBG != null && bgTouch) {
					if((_isIntersectRay = spriteBG.collider.bounds.IntersectRay(ray))) {
							if(finishedChanging) {
						finishedChanging = false;
						OnClicked();
							}
					}
				}
				bgTouch = false;
			}
			else if(pressed && spriteBG != null) {	// 슬라이드용
				if((_isIntersectRay = spriteBG.collider.bounds.IntersectRay(ray))) {
					bgTouch = true;
				}
			}
		}
		
		return false;
	}
}
