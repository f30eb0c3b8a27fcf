/*
 * Moves the object in a straight line to a local target and mirrors it on x to face left or right.
 * flyTo captures the start, resets progress and sets the facing. Update advances progress by
 * flySpeed per second, so every flight takes 1/flySpeed seconds whatever the distance.
 */
using UnityEngine;

public class MoveLocal : MonoBehaviour {

	protected Vector3 localDest;
	protected Vector3 localStart;
	public float flySpeed = 1;
	protected bool flying;
	protected float flyTime;

	void Start () {
	}
	
	public void setWatchLeft(bool left) {
		Debug.Log("Watch left: " + left);
		if (!left) {
			transform.localScale = new Vector3(1, 1, 1);
		} else {
			transform.localScale = new Vector3(-1, 1, 1);
		}
	}

	public void flyTo(Vector3 pos) {
		localDest = pos;
		flyTime = 0;
		localStart = transform.localPosition;
		flying = true;

		if (pos.x > transform.localPosition.x) {
			transform.localScale = new Vector3(1, 1, 1);
		} else {
			transform.localScale = new Vector3(-1, 1, 1);
		}

	}

	void Update () {
		if (flying) {
			// Progress can pass 1 on the last step. Vector3.Lerp clamps, so the object lands
			// exactly on localDest and flying clears on the next frame.
			if (flyTime < 1) {
				flyTime += Time.deltaTime * flySpeed;
				transform.localPosition = Vector3.Lerp(localStart, localDest, flyTime);
			}
			else {
				flying = false;
			}
		}
	}
}
