/*
 * Base for actions that fire only when the score equals pointsForAction, leaving the effect to
 * subclasses.
 */
using UnityEngine;

public abstract class CollectedAction : MonoBehaviour {

	public int pointsForAction;

	public void checkPerformAction(int score, ChopperLevel lev) {
		if (score == pointsForAction) {
			doneAction(lev);
		}
	}
	protected abstract void doneAction(ChopperLevel lev);
}
