/*
 * Turns a particle effect on or off through the switcher hook. Switching on plays an optional
 * sound and enables an optional collider only after colliderTimeout seconds; switching off cancels
 * that delay and disables the collider.
 */
using UnityEngine;
using System.Collections;

public class ParticleSwitcher : ObjectSwitcher {
	
	public ParticleSystem particleSystem;
	public AudioClip particleAudio;
	public GameObject colliderObject;
	public float colliderTimeout = 0.5f;
	
	override protected void switchObject(bool flag){
		particleSystem.enableEmission = flag;
		
		if(flag){
			particleSystem.gameObject.SetActive(flag);
			particleSystem.Play();
			
			if(audio != null && particleAudio != null){
						audio.clip = particleAudio;
						audio.Play();
				}
			
			if(colliderObject != null) StartCoroutine(scheduledSwitchCollider());
		}else{
			particleSystem.Stop();
			// The collider goes off at once when the effect stops, and a pending switch-on is
			// cancelled.
			StopAllCoroutines();
			if(colliderObject != null) colliderObject.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Waits colliderTimeout seconds, then activates the collider, unless StopAllCoroutines ends it
	/// first on switch-off.
	/// </summary>
	IEnumerator scheduledSwitchCollider(){
		yield return new WaitForSeconds(colliderTimeout);
		
		colliderObject.SetActive(true);
	}
}
