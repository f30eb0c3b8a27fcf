/*
 * Emitter that returns the plane spawner as a dynamic mountain prefab. It fires when the mountain
 * count is a multiple of emitEveryPoints above minPoints, e.g. 10 and 15 with the defaults but not
 * 5.
 */
using UnityEngine;

public class PlaneSpecialEmiter : SpecialObstacleEmiter{
	public DynamicPlaneSpawner planeSpawner;
	public int emitEveryPoints = 5;
	public int minPoints = 5;
	
	public override bool shouldUseObstacleEmitter (int points, int mountains, float playTime)
	{
		return mountains % emitEveryPoints == 0 && mountains > minPoints;
	}
	
	public override bool useAsDynamicMountain ()
	{
		return true;
	}
	
	public override void emittObstacle ()
	{
	}
	
	public override DynamicMountain getDynamicMountainPrefab ()
	{
		Debug.Log("RETURNIGN SPECIAL PREFAB!");
		return planeSpawner;
	}
}
