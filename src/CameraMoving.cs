/*
 * Moves the camera upward once startMove supplies a transform to track, but only while tracking is
 * on and the camera is less than yFollowDiff above it. When the tracked height has risen since the
 * last frame, the camera lerps toward it. Otherwise it climbs at a speed eased toward the value
 * from setSpeed. stop and resetCamera halt this movement.
 */
using UnityEngine;

public class CameraMoving : MonoBehaviour {

	protected float currentMoveSpeed;
	protected float currentDestSpeed;

	protected bool moving;

	public float initialSpeed = 0.5f;
	protected float speedChangeSpeed = 1.0f;
	protected Vector3 initialPos;

	protected Transform trackedChopper;
	public bool tracking = true;
	public float yFollowDiff;

	protected Vector3 currentFollowPos;
	protected Vector3 prevFollowPos;
	public float followSpeed = 1.0f;

	void Start () {
	
		initialPos = transform.position;
		currentMoveSpeed = 0.0f;
		
		currentDestSpeed = initialSpeed;

	}

	
	public void resetCamera() {
		
		transform.position = initialPos;

		moving = false;

	}
	
	public void stop() {

		moving = false;

	}

	public void startMove(Transform chop) {
		
		trackedChopper = chop;
		moving = true;
		
	}

	public void setSpeed(float val) {

		currentDestSpeed = val;

	}

	// Update is called once per frame
	void Update () {
	
		if (moving) {
		
			handleMove();
		}

	}

	protected bool shouldFollow() {

		return tracking && transform.position.y - trackedChopper.position.y < yFollowDiff;

	}

	protected virtual void handleFollow() {

		currentFollowPos = new Vector3 (initialPos.x, trackedChopper.position.y, initialPos.z);

		if (currentFollowPos.y > prevFollowPos.y) {

			transform.position = Vector3.Lerp (transform.position, currentFollowPos, Time.deltaTime * followSpeed);

		} else {
		
			handleMoveUp();

		}

		// Stored so the next frame can tell whether the tracked height has risen.
		prevFollowPos = currentFollowPos;

	}

	protected virtual void handleMove() {

		if (shouldFollow()) {

			handleFollow();

		} else {


		}
	}

	protected void handleMoveUp() {

		// Eases speed from its start of 0 toward the target, so climbing begins gradually rather
		// than at full speed.
		currentMoveSpeed = Mathf.Lerp (currentMoveSpeed, currentDestSpeed, Time.deltaTime * speedChangeSpeed);
		
		Vector3 movement = Vector3.up * Time.deltaTime * currentMoveSpeed;
		transform.position += movement;

	}
}
