/*
 * A dynamic mountain that also holds a reference to a landing.
 */
using UnityEngine;

public class DynamicLandingMountain : DynamicMountain {

	public Landing landing;

}
