using UnityEngine;

/// <summary>
/// Keeps the offset to a transform (the camera) it had when set, so it stays in view.
/// </summary>
public class MovingInsideCameraObject : MonoBehaviour {

	protected Transform relativeObject;
	protected Vector3 offset;

	public void setRelativeObject(Transform relative) {
		relativeObject = relative;
		offset = transform.position - relative.position;
	}

	void Update() {
		if (relativeObject != null) {
			transform.position = relativeObject.position + offset;
		}
	}
}
