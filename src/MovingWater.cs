/*
 * Raises the water each frame at a speed eased towards the target speed. When the next step would
 * still leave it below the tracked chopper, it is first pulled towards the chopper's height.
 */
using UnityEngine;

public class MovingWater : CameraMoving
{
	protected override void handleMove()
	{
		currentMoveSpeed = Mathf.Lerp(currentMoveSpeed, currentDestSpeed, Time.deltaTime*speedChangeSpeed);
		Vector3 changeMove = Vector3.up * Time.deltaTime * currentMoveSpeed;

		if ((transform.position + changeMove).y < trackedChopper.position.y)
		{
			transform.position = Vector3.Lerp(transform.position, new Vector3(initialPos.x, trackedChopper.position.y, initialPos.z), Time.deltaTime * followSpeed);
		}

		transform.position = transform.position + changeMove;
	}


}
