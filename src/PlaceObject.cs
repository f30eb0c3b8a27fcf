using UnityEngine;

/// <summary>
/// Copies relativeTransform's world position every frame; relativeTransform must be assigned.
/// </summary>
public class PlaceObject : MonoBehaviour {
	public Transform relativeTransform;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log(gameObject.name);
		transform.position = relativeTransform.position;
	}
}
