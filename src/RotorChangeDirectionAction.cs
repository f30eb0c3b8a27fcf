/*
 * Reverses the rotor's spin by negating its speed when the action fires.
 */
using UnityEngine;

public class RotorChangeDirectionAction : CollectedAction {

	public RotateRotor rotor;

	protected override void doneAction(ChopperLevel lev) {
		rotor.speed = -rotor.speed;
	}
}
