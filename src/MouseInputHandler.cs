/*
 * Turns screen touches or the left mouse button into left and right direction input, split at the
 * screen's horizontal midpoint. Each Update recomputes the touch flags when multitouch is enabled.
 * Once that has happened, the hold and press queries read those flags instead of the mouse. The
 * release query reads only the mouse button.
 */
using UnityEngine;

public class MouseInputHandler : InputHandler {

	protected int currentFingerId = -1;

	protected int widthHalf;
	protected bool multitouch;

	protected bool leftHold;
	protected bool rightHold;
	protected bool leftPressed;
	protected bool rightPressed;

	protected enum State {
			LEFT_PRESSED,
			RIGHT_PRESSED,
			LEFT_HOLD,
			RIGHT_HOLD,
			NONE
	}

	protected State currentState;
	
	private void Start() {
		// Read once at start. For example, a width of 1080 gives 540, so x 539 counts as left and
		// x 540 as right.
		widthHalf = Screen.width / 2;
	}

	private void Update() {
		handleMultitouch();
	}

	protected bool onLeft(float pos) {
		return pos < widthHalf;
	}

	protected void handleMultitouch() {
		if (Input.multiTouchEnabled) {
			multitouch = true;
			// The flags are cleared every frame, so only touches seen in this frame count.
			leftHold = rightHold = leftPressed = rightPressed = false;
			if (Input.touchCount == 0) {
				currentState = State.NONE;
			}
			else {
				for (int i = 0; i < Input.touchCount; i++) {
					if (Input.touches[i].phase == TouchPhase.Began) {
						currentFingerId = Input.touches[i].fingerId;
						if (onLeft(Input.touches[i].position.x) ) {
							leftPressed = true;
						}
						else {
							rightPressed = true;
						}
					} 
					else if (Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved) {
						if (onLeft(Input.touches[i].position.x) ) {
							leftHold = true;
						}
						else {
							rightHold = true;
						}
					}
				}
			}
		}
	}

	public override bool directionHold(Direction dir) {
		if (multitouch) {
			return (leftHold && dir == Direction.LEFT) || (dir == Direction.RIGHT && rightHold);
		}
		if (Input.GetMouseButton(0)) {
			if (dir == Direction.LEFT) {
				return onLeft(Input.mousePosition.x);
			}
			else if (dir == Direction.RIGHT) {
				return !onLeft(Input.mousePosition.x);
			}
		}
		return false;
	}

	public override bool directionPressed(Direction dir) {
		if (multitouch) {
			// A side that is newly touched while another finger is held on that same side does not
			// count as pressed.
			return (leftPressed && !leftHold && dir == Direction.LEFT) || (dir == Direction.RIGHT && rightPressed && !rightHold);
		}
		if (Input.GetMouseButtonDown(0)) {
			if (dir == Direction.LEFT) {
				return onLeft(Input.mousePosition.x);
			}
			else if (dir == Direction.RIGHT) {
				return !onLeft(Input.mousePosition.x);
			}
		}
		return false;
	}

	public override bool directionReleased(Direction dir) {
		if (Input.GetMouseButtonUp(0)) {
			if (dir == Direction.LEFT) {
				return onLeft(Input.mousePosition.x);
			}
			else if (dir == Direction.RIGHT) {
				return !onLeft(Input.mousePosition.x);
			}
		}
		return false;
	}
}
