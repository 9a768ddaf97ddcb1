/*
 * Builds drag tracking on the click state machine. OnStateDown records the first touch, or the
 * mouse in the editor, as the start point. OnStateHold measures the offset from that point each
 * frame, and OnStateUp clears the dragging flag.
 */
using UnityEngine;

public class DragItem : ClickItem {

	public  bool isDragging = false;

	Vector2 startPos = Vector2.zero;

	Vector2 _diff = Vector2.zero;
	public  Vector2 diff = Vector2.zero;

	const float START_DRAG_THRESHOLD = 18;
	static float START_DRAG_THRESHOLD_SQR = START_DRAG_THRESHOLD * START_DRAG_THRESHOLD;

	public override void Init() {
		base.Init();
		isDragging = false;
	}

	protected override void OnStateDown() {
		if(!Application.isEditor) {
			if(Input.touches.Length > 0) {
				startPos.x = Input.touches[0].position.x;
				startPos.y = Input.touches[0].position.y;
			}
		} else {
			startPos.x = Input.mousePosition.x;
			startPos.y = Input.mousePosition.y;
		}
		Reset();
	}

	protected override void OnStateHold() {
		Vector2 currentPos;
		if(!Application.isEditor) {
			if(Input.touches.Length > 0) {
				currentPos.x = Input.touches[0].position.x;
				currentPos.y = Input.touches[0].position.y;
			} else {
				currentPos = startPos;
			}
		} else {
			currentPos.x = Input.mousePosition.x;
			currentPos.y = Input.mousePosition.y;
		}

		_diff = currentPos - startPos;

		// Dragging starts only once the offset exceeds 18 pixels. For example, an offset of (12,
		// 14) has a squared length of 340, which is above 324, so dragging begins.
		if(!isDragging && _diff.sqrMagnitude > START_DRAG_THRESHOLD_SQR) {
			isDragging = true;
		}

		if(isDragging) {
			diff = _diff;
		}
	}

	protected override void OnStateUp() {
		isDragging = false;
	}

	public void ResetDragDiff() {
		bool lastDragging = isDragging;
		// Moves the start point to the current position but keeps the dragging flag, which the
		// Reset call inside OnStateDown would otherwise clear.
		OnStateDown();
		isDragging = lastDragging;
	}

	public override void Reset() {
		_diff = diff = Vector2.zero;
		isDragging = false;
	}

	public void FullReset() {
		Reset();
		base.Reset();
	}
}
