/*
 * Base for per-player input, where subclasses report the pressed, held and released state per
 * direction. By default, input counts as any left or right press this frame.
 */
using UnityEngine;

public abstract class InputHandler : MonoBehaviour {

	public int playerId;


	public virtual bool anythingPressed() {
		return directionPressed(Direction.LEFT) || directionPressed(Direction.RIGHT);
	}

	public abstract bool directionPressed(Direction dir);
	public abstract bool directionHold(Direction dir);
	public abstract bool directionReleased(Direction dir);

}
