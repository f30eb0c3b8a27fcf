/*
 * Landing spot with a spawn point, an active flag set by showHiglight and a fixed highlight offset
 * of 0.7 units up.
 */
using UnityEngine;

public class Landing : MonoBehaviour {

	protected bool activeLanding;
	public Transform chopperSpawnPoint;
	protected Vector3 higlightDiff = new Vector3(0, 0.7f, 0);

	public bool isActive() {
		return activeLanding;
	}

	public Vector3 getHiglightDiff() {
		return higlightDiff;
	}

	public void showHiglight(bool flag) {
		activeLanding = flag;
	}

}
