using UnityEngine;

/// <summary>
/// Collectible with no behaviour beyond Victim.
/// </summary>
public class Fuel : Victim {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
