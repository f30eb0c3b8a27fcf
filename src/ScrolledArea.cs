/*
 * Drag-to-scroll panel that moves scrolledObject vertically within minLocalY and maxLocalY, but
 * only while shown. Input sets destPosition, and every frame the object eases toward it. focusOn
 * jumps the view to a point and syncs destPosition. Subclasses extend init, which runs in Awake.
 */
using UnityEngine;

public class ScrolledArea : MonoBehaviour {

	protected Vector3 startPressPos;
	protected Vector3 startTransformPos;
	protected float scrollFactor = 2;
	protected float scrollSpeed = 5;
	protected Vector3 destPosition;
	public Transform scrolledObject;
	public float minLocalY;
	public float maxLocalY;

	protected bool shown;

	protected UIPanel panel;
	protected Vector3 initialPos;

	void Awake() {
		init ();

	}
	
	protected void handleScrollig() {
		//move only when mouse pressed
		if (Input.GetMouseButtonDown(0)) {
			// The drag applies relative to the position at press time, measured in world units
			// from the press point.
			startPressPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			startTransformPos = scrolledObject.localPosition;
		} else if (Input.GetMouseButton(0)) {
			var diffMouseMove = Camera.main.ScreenToWorldPoint(Input.mousePosition).y - startPressPos.y;
			var moveDelta = diffMouseMove * scrollFactor;
			// Clamped to the limits. The lower bound is checked last, so it wins if the limits
			// cross.
			if (startTransformPos.y + moveDelta > maxLocalY) {
				moveDelta = maxLocalY - startTransformPos.y;
			}
			if (startTransformPos.y + moveDelta < minLocalY) {
				moveDelta = minLocalY - startTransformPos.y;
			}
			destPosition = startTransformPos + new Vector3(0, moveDelta, 0);
			
		}
		//move locally
		scrolledObject.localPosition = Vector3.Lerp(scrolledObject.localPosition, destPosition, Time.deltaTime * scrollSpeed);
	}

	public void focusOn(Vector3 localPos) {
		Debug.Log("Initial pos: " + initialPos + " loc " + localPos.y);

		// A point at local y 2 with scale 1 gives an offset of 2 from initialPos, and y 10 gives
		// -6. The same limits as dragging then apply.
		var newLocY = 4 - localPos.y * scrolledObject.transform.localScale.y;
		if (initialPos.y + newLocY > maxLocalY) {
			newLocY = maxLocalY - initialPos.y;
		}
		if (initialPos.y + newLocY < minLocalY) {
			newLocY = minLocalY - initialPos.y;
		}
		
		scrolledObject.localPosition = new Vector3(scrolledObject.localPosition.x, initialPos.y + newLocY, scrolledObject.localPosition.z);
		// Syncing destPosition stops the easing from pulling the view back.
		destPosition = scrolledObject.localPosition;
	}
	
	protected virtual void init() {
		panel = GetComponent<UIPanel>();
		initialPos = scrolledObject.localPosition;
		destPosition = initialPos;

	}

	public void show() {
		shown = true;
		panel.BringIn();
	}

	public void setVisible(bool flag) {
		shown = flag;
	}

	public void hide() {
		shown = false;
		panel.Dismiss();
	}

	public UIPanel getPanel() {
		return panel;
	}
	
	protected virtual void Update() {
		if (shown) {
			handleScrollig();
		}
	}

}
