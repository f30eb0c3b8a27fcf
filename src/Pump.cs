/*
 * Swings toRotateTransform about z between minZRot and maxZRot at rotateSpeed degrees per second.
 * At each limit it snaps to the limit, reverses and waits waitTimeout seconds. initialTimeout
 * delays the first swing.
 */
using UnityEngine;


public class Pump : MonoBehaviour {

	public Transform toRotateTransform;
	public float minZRot;
	public float maxZRot;
	public float rotateSpeed = 90;
	public bool rotateUp;

	protected GameEngine gameEngine;
	protected Vector3 initialRotation;
	public float waitTimeout = 1;

	protected bool waiting;
	protected float waitingStart;
	public float initialTimeout;

	// Use this for initialization
	void Start () {
		gameEngine = GameEngine.getInstance();
		initialRotation = transform.eulerAngles;
		if (initialTimeout > 0) {
			// Backdated so the first wait ends at initialTimeout: with 3 and 1, waitingStart is 2,
			// and the wait ends once Time.time passes 3.
			waitingStart = initialTimeout - waitTimeout;
			waiting = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (waiting) {
			if (Time.time - waitingStart > waitTimeout) {
				waiting = false;
			}
			return;
		}
		var rotateValue = rotateSpeed * Time.deltaTime;
		if (!rotateUp) {
			rotateValue = -rotateValue;
		}
		toRotateTransform.Rotate(new Vector3(0, 0, rotateValue));
		if (rotateUp) {
			// Angles of 180 or more are read as negative, so 350 becomes -10 and limits can
			// straddle zero.
			var euler = toRotateTransform.eulerAngles.z >= 180 ? toRotateTransform.eulerAngles.z - 360 : toRotateTransform.eulerAngles.z;
			if (euler >= maxZRot) {
				toRotateTransform.eulerAngles = new Vector3(initialRotation.x, initialRotation.y, maxZRot);
				waitingStart = Time.time;
				waiting = true;
				rotateUp = false;
			}
		} else {
			var euler = toRotateTransform.eulerAngles.z >= 180 ? toRotateTransform.eulerAngles.z - 360 : toRotateTransform.eulerAngles.z;
			if (euler <= minZRot) {
				toRotateTransform.eulerAngles = new Vector3(initialRotation.x, initialRotation.y, minZRot);
				waitingStart = Time.time;
				waiting = true;
				rotateUp = true;
			}
		}

	}
}
