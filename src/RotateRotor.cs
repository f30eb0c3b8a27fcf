/*
 * Spins around z at speed times speedFactor degrees per second, 720 by default, while moving.
 */
using UnityEngine;

public class RotateRotor : MonoBehaviour {

	public float speed = 8 * 90;
	public bool moving = true;

	/// <summary>
	/// Set by Chopper to its clamped pitch.
	/// </summary>
	protected float speedFactor = 1f;

	void Start () {
	
	}

	public void setSpeedFactor (float fact) {
		speedFactor = fact;
	}

	public void setMoving (bool flag) {
		moving = flag;
	}
	
	// Update is called once per frame
	void Update () {
		if (moving)
			transform.Rotate(new Vector3(0,0, Time.deltaTime * speed * speedFactor));
	}
}
