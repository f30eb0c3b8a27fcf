/*
 * Keeps the object at its starting offset from relativeTransform, in the editor as well. x can
 * stay fixed at its start value, and z always stays fixed.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PumpLine : MonoBehaviour {

	protected Vector3 initial;
	protected Vector3 initialLoc;
	public Transform relativeTransform;
	protected Vector3 posDelta;
	public bool fixX = true;

	// Use this for initialization
	void Start () {
		initial = transform.position;
		initialLoc = transform.localPosition;
		posDelta = transform.position - relativeTransform.position;
		
	}
	
	// Update is called once per frame
	void Update () {

		var newPos = relativeTransform.position + posDelta;
		transform.position = new Vector3(fixX ? initial.x : newPos.x, newPos.y, initial.z);

	}
}
