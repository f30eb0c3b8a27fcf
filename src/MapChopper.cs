/*
 * Bobs the object up and down between maxDelta above and below its starting local position, at
 * flySpeed units per second.
 */
using UnityEngine;

public class MapChopper : MonoBehaviour {

	public float maxDelta = 0.2f;

	protected Vector3 maxLocalPos;
	protected Vector3 minLocalPos;
	public float flySpeed = 0.5f;
	protected bool flyUp = true;
	protected bool flying = true;

	void Start () {
		maxLocalPos = transform.localPosition + new Vector3(0, maxDelta, 0);
		minLocalPos = transform.localPosition - new Vector3(0, maxDelta, 0);
	}

	void Update () {
		if (flying) {
			if (flyUp) {
				// A step can overshoot the limit by one frame's movement; the direction flips on
				// the next frame.
				if (transform.localPosition.y < maxLocalPos.y) {
					transform.localPosition += Vector3.up * Time.deltaTime * flySpeed;
				} else {
					flyUp = false;
				}
			} else {
				if (transform.localPosition.y > minLocalPos.y) {
					transform.localPosition -= Vector3.up * Time.deltaTime * flySpeed;
				} else {
					flyUp = true;
				}
			}
		}

	}
}
