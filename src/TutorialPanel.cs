using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a looping tutorial animation: hand images toggle at set times while a path-moving object
/// replays its route. showTutorial brings the panel in and starts the motion after 0.5 s.
/// hideTutorial stops both.
/// </summary>
public class TutorialPanel : MonoBehaviour {

	public TwoStateImage leftHand;
	public TwoStateImage rightHand;

	protected int currentLeftIndex;
	protected int currentRightIndex;
	protected float[] leftHandStateSwitch = new float[] {1, 2};
	protected float[] rightHandStateSwitch = new float[] {0f, 1, 2.9f, 3.1f};

	protected float cycleStartTime;


	public float cycleTime = 4;
	public PathMovingObject movingObject;

	public UIPanel panel;
	protected bool animating;
	protected bool shown;

	

	public void showTutorial() {
		panel.BringIn();
		shown = true;
		StartCoroutine(scheduledStartMove(0.5f));
	}

	IEnumerator scheduledStartMove(float time) {
		yield return new WaitForSeconds(time);
		movingObject.reset();
		movingObject.setNewMove();
		startCycle();
		movingObject.automatic = true;
		animating = true;
	}

	public bool isShown() {
		return shown;
	}

	public void hideTutorial() {
		movingObject.automatic = false;
		animating = false;
		shown = false;
		panel.Dismiss();
	}

	protected void handleHandsSwitch() {
		// In each cycle, the left hand toggles at 1 and 2 s, and the right hand at 0, 1, 2.9 and
		// 3.1 s.
		if (currentLeftIndex < leftHandStateSwitch.Length && (Time.time - cycleStartTime) > leftHandStateSwitch[currentLeftIndex]) {
			currentLeftIndex++;
			leftHand.switchImage();
		}
		if (currentRightIndex < rightHandStateSwitch.Length && (Time.time - cycleStartTime) > rightHandStateSwitch[currentRightIndex]) {
			currentRightIndex++;
			rightHand.switchImage();
		}
		// After cycleTime, the indexes restart and both hands are forced back to enabled.
		if (Time.time - cycleStartTime > cycleTime) {
			startCycle();
		}

	}

	void startCycle() {
		cycleStartTime = Time.time;
		currentLeftIndex = 0;
		currentRightIndex = 0;
		leftHand.setEnabled(true);
		rightHand.setEnabled(true);
		
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (animating) {
			handleHandsSwitch();
		}
	}
}
