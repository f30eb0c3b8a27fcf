/*
 * Reads two configurable keyboard keys through Unity's Input class, for the current frame.
 */
using UnityEngine;

public class KeysInputHandler : InputHandler {

	public KeyCode leftKey = KeyCode.LeftArrow;
	public KeyCode rightKey = KeyCode.RightArrow;

	
	public override bool directionHold(Direction dir)
	{
		if (dir == Direction.LEFT) {
			return Input.GetKey(leftKey);
		}
		// Any direction other than LEFT is read from rightKey.
		return Input.GetKey(rightKey);
	}

	public override bool directionPressed(Direction dir)
	{
		if (dir == Direction.LEFT) {
			return Input.GetKeyDown(leftKey);
		}
		return Input.GetKeyDown(rightKey);
	}
	
	public override bool directionReleased(Direction dir)
	{
		if (dir == Direction.LEFT) {
			return Input.GetKeyUp(leftKey);
		}
		return Input.GetKeyUp(rightKey);
	}
}
