using UnityEngine;

/// <summary>
/// Keeps the local z fixed at its Start value each frame, whatever moves the parent.
/// </summary>
public class ConstantLocalZ : MonoBehaviour {

	protected float localZ;

	void Start () {
		localZ = transform.localPosition.z;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, localZ);
	}
}
