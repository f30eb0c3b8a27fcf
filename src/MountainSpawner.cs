/*
 * Picks a random x coordinate between the left and right marker transforms.
 */
using UnityEngine;

public class MountainSpawner : MonoBehaviour {

	public Transform leftLoc;
	public Transform rightLoc;

	public float getRandomXPos() {
		return leftLoc.position.x + (Random.value * (rightLoc.position.x - leftLoc.position.x));
	}

}
