/*
 * Rocket emitter that drives its own spawner instead of replacing a mountain. Preparation counts
 * down mountainsToBorderNumber generated mountains. The preparing flag clears at zero, and the
 * emitter asks to be removed at -2 once no rockets are moving.
 */
using UnityEngine;

public class RocketSpawner : SpecialObstacleEmiter {
	
	public DynamicSpawner spawner;
	public int rocketMountainsNumber = 11;
	public int mountainsToBorderNumber = 6;
	protected int currentMountainsToBorderNumber;
	
	protected bool emitted;
	
	public override void emittObstacle ()
	{
		// Spawns at most one rocket per preparation; startPreparation resets the flag.
		if(!emitted){
			Debug.Log("EMITING ROCKET! " +Time.time);
			spawner.spawnNewItem();
			emitted = true;
		}
	}
	
	public override bool useAsDynamicMountain(){
		return false;
	}
	
	protected float getDifficultyFactor(int points){
		return 1f+points/100f;
	}
	
	public override bool shouldUseObstacleEmitter (int points, int mountainsGenerated, float playTime)
	{
		// Fires on every rocketMountainsNumber-th mountain, e.g. 11 and 22, and primes the spawner
		// as a side effect; at 22 the factor passed is 1.22.
		if(mountainsGenerated % rocketMountainsNumber == 0 && mountainsGenerated > 0){
			spawner.init(getDifficultyFactor(mountainsGenerated));
			return true;
		}else{
			return false;
		}
	}
	
	public bool shouldSpawnMountainOnBorder(){
		return currentMountainsToBorderNumber >= 2;
	}
	
	public override void clear(){
		base.clear();
		spawner.clear();
	}
	
	 public override bool shouldBeRemoved(){
		return currentMountainsToBorderNumber <= -2 && spawner.getMovingObjectsNumber() == 0;
	}
	
	 public override void handleEmitter(){
		spawner.handleSpawner();
	}
	
	 public override void handleMountainGenerated(){
		currentMountainsToBorderNumber --;
		if(currentMountainsToBorderNumber <= 0){
			preparing = false;
		}
	}
	
	 public override DynamicMountain getDynamicMountainPrefab(){
		return null;
	}
	
   public override void startPreparation ()
	{
		base.startPreparation ();
		emitted = false;
		currentMountainsToBorderNumber = mountainsToBorderNumber;
	}
	
	
}
