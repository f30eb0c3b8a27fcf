/*
 * Emits particles on showShoot, then after 0.2 seconds stops emission, detaches from its parent
 * and returns the object to the pool.
 */
using UnityEngine;
using System.Collections;

public class GunMark : MonoBehaviour {

	public ParticleEmitter emitter;

	protected float despawnTimeout = 0.2f;

	public void showShoot() {

		emitter.Emit();

		StartCoroutine (scheduledDespawn(despawnTimeout));

	}

	IEnumerator scheduledDespawn (float timeout) {

		yield return new WaitForSeconds (timeout);

		emitter.emit = false;
		

		transform.parent = null;

		
		PoolManager.Despawn (gameObject);

	}

	void Start () {
	
	}
	

	void Update () {
	
	}
}
