/*
 * Eases the camera vertically toward a target height set by follow. It returns to its start
 * position whenever the target is not more than followYDiff above that start.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

	public float followSpeed = 0.7f;
	protected Vector3 initialPosition;
	protected Vector3 currentFollowPos;
	public float followYDiff = 1.0f;

	public void follow(Vector3 pos, float maxY) {

		if (pos.y > initialPosition.y + followYDiff) {

			// A maxY of -1 means no upper limit; at or above maxY, the last follow position is
			// kept.
			if (pos.y < maxY || maxY == -1.0f) {

				currentFollowPos = new Vector3 (initialPosition.x, pos.y, initialPosition.z);

			}

		} else {
		
			currentFollowPos = initialPosition;

		}

	}

	public void setFollowDefaultPosition() {

		currentFollowPos = initialPosition;

	}

	void Start () {

		initialPosition = transform.position;

		setFollowDefaultPosition ();
	}
	
	// Update is called once per frame
	void Update () {
	
		transform.position = Vector3.Lerp (transform.position, currentFollowPos, Time.deltaTime * followSpeed);

	}
}
