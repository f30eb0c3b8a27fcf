using UnityEngine;

/// <summary>
/// class for dynamic obstacle which is not mountain, but can be
/// used as a spawner.
/// </summary>
public class DynamicMovingObstacle : DynamicMountain
{

	public MovingObject mobject;

	public override void init(ChopperLevel l, MountainContainer cont)
	{
		base.init(l, cont);
	}

	/// <summary>
	/// The move has no spawner, so remove() will not try to unregister it.
	/// </summary>
	public void startItem(Vector3 startPos, Direction dir, Vector3 destPos)
	{
		mobject.placeItem(startPos, dir, destPos, null);
		mobject.setMoving( true);
	}
}
