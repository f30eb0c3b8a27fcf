/*
 * Moves an object along one axis on each handleMove call and despawns it once it passes its
 * destination by getRemoveMargin. placeItem must be called first to set the direction, destination
 * and owning spawner. When the destination is given as a Transform, it is re-read on every check,
 * so it can move. remove tells the spawner to drop the object, resets its state and returns it to
 * the pool.
 */
using UnityEngine;

public abstract class MovingObject : MonoBehaviour
{

	public Direction currentDirection;
	protected Vector3 maxPos;

	public float initialSpeed = 1.5f;
	protected float speed;
	public  bool moving;

	protected DynamicSpawner spawner;

	protected Vector3 currentMoveChange = new Vector3(1.0f, 0.0f, 0.0f);

	public void setCurrentSpeed(float val)
	{
		speed = val;
	}

	public void placeItem(Vector3 initialPos, Direction dir, Transform maxP, DynamicSpawner spawn, bool modifInitialPos = true)
	{
		destTransform = maxP;
		placeItem(initialPos, dir, maxP.position, spawn, modifInitialPos);
	}

	public void placeItem(Vector3 initialPos, Direction dir, Vector3 maxP, DynamicSpawner spawn, bool modifInitialPos = true)
	{
		currentDirection = dir;
		spawner = spawn;

		if (dir == Direction.LEFT)
		{
			currentMoveChange = new Vector3(-1.0f, 0.0f, 0.0f);
		}
		else if (dir == Direction.RIGHT)
		{
			currentMoveChange = new Vector3(1.0f, 0.0f, 0.0f);
		}
		else if (dir == Direction.UP)
		{
			currentMoveChange = new Vector3(0.0f, 1.0f, 0.0f);
		}
		else
		{
			// Any direction other than LEFT, RIGHT or UP moves downward.
			currentMoveChange = new Vector3(0.0f, -1.0f, 0.0f);
		}

		setWatchInDir(currentDirection);

		maxPos = maxP;

		transform.position = initialPos;
		if (modifInitialPos)
		{
			// Example: moving RIGHT with a spawn margin of 2 from x 0 starts the object at x -2.
			transform.position -= currentMoveChange * getSpawnMargin();
		}
	}

	protected virtual void clear()
	{
		// Speed returns to initialSpeed, so a reused pooled object starts from its base speed
		// until setCurrentSpeed is called.
		speed = initialSpeed;
		moving = false;
		spawner = null;
	}

	public void setMoving(bool flag)
	{
		moving = flag;
	}

	protected Transform destTransform;

	public abstract float getSpawnMargin();
	public abstract float getRemoveMargin();

	protected abstract void setWatchInDir(Direction dir);

	public void remove()
	{
		if (spawner != null)
		{
			spawner.remove(this);
		}
		clear();
		transform.parent = null;
		PoolManager.Despawn(gameObject);
	}

	public bool isMoving()
	{
		return moving;
	}

	protected void checkRemove()
	{
		if (destTransform != null)
		{
			maxPos = destTransform.position;
		}

		if (currentDirection == Direction.LEFT)
		{
			if (transform.position.x < maxPos.x - getRemoveMargin())
			{
				remove();
			}
		}
		else if (currentDirection == Direction.RIGHT)
		{
			if (transform.position.x > maxPos.x + getRemoveMargin())
			{
				remove();
			}
		}
		else if (currentDirection == Direction.UP)
		{
			if (transform.position.y > maxPos.y + getRemoveMargin())
			{
				remove();
			}
		}
		else if (currentDirection == Direction.DOWN)
		{
			if (transform.position.y < maxPos.y - getRemoveMargin())
			{
				remove();
			}
		}
	}

	public void handleMove()
	{
		if (moving)
		{
			// Movement is scaled by Time.deltaTime, so speed is in units per second.
			transform.position = transform.position + currentMoveChange * speed * Time.deltaTime;
			checkRemove();
		}
	}
}
