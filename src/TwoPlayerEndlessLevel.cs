/*
 * Two-player variant of the endless level, with an opponent chopper starting from the landing
 * opposite the player. setPlayerOnLeft must run before init, because init repositions the
 * opponent. Mountains spawn only until victimsToCollect victims exist, and reaching the
 * destination points finishes the level.
 */
using UnityEngine;

public class TwoPlayerEndlessLevel : EndlessChopperLevel {
	
	protected Chopper opponentChopper;

	protected bool playerOnLeft;
	
	protected int prevCollectedMountainIndex = -1;
	
	public void setPlayerOnLeft(bool flag, Chopper chop, GameEngine engine){
		playerOnLeft = flag;
		// Chooses the landings first, because destLanding is read below to place the opponent.
		initLandings();
		gameEngine = engine;
		
		leftOriented = !playerOnLeft;
		
		opponentChopper = chop;
		opponentChopper.init(this);
		opponentChopper.setPosition(destLanding.chopperSpawnPoint.position);
		
		if(!leftOriented){
			opponentChopper.setModelScale(Direction.LEFT, false);
		}
		
	}
	
	 public override void notifyCollectedFromMountain (Chopper chop, DynamicMountain mount){
		// Records pickups by the local chopper only; an unknown mountain keeps the previous index,
		// which starts at -1.
		if(chop == currentChopper){
			int idx = dynamicMountains.IndexOf(mount);
			if(idx != -1){
				prevCollectedMountainIndex = idx;
			}
		}
	}
	
	public int getPrevMountainCollectedIndex(){
		return prevCollectedMountainIndex;
	}
	
	protected override void spawnInitialMountains ()
	{
		// Loops until victimGenerated reaches victimsToCollect, so every victim is placed up
		// front.
		while(victimGenerated < victimsToCollect){
			spawnNewMountain ();
		}
	}
	protected override bool shouldSpawnNewMountain ()
	{
		if(dynamicMountains.Count > 0){
			// Spawns when the newest mountain sits less than yDiffToSpawn above the camera, e.g.
			// mountain y 12, camera y 5 and limit 10 give 7 and spawn; with no mountains nothing
			// spawns.
			float diff = dynamicMountains[dynamicMountains.Count -1].transform.position.y - gameEngine.cameraMoving.transform.position.y;
			if(diff < yDiffToSpawn){
				if(victimGenerated < victimsToCollect){
					return true;
				}
			}
		}
		return false;
	}
	
	 protected override void setChopperSpeed (float helicopterSpeed){
		base.setChopperSpeed(helicopterSpeed);
		
		opponentChopper.setCurrentFlySpeed(helicopterSpeed);
	}
	
	protected override void handleDestPointsAchieved (){
		handleFinishedLevel();
	}
	
	
	protected override bool shouldPlaceOnCenter ()
	{
		return obstaclesGenerated == 0;
	}
	
	
	 public override void init (GameEngine main,Chopper chop){
		
		currentMountainSpawnerIndex = (int)(Random.value*2);
		 
		base.init(main, chop);
		chop.setNotDieFromHit(true);
		opponentChopper.setNotDieFromHit(true);
		opponentChopper.setPosition(destLanding.chopperSpawnPoint.position);
	}
	
	 protected override void showInitialHiglight(){
		Vector3 higlightPos = currentChopper.transform.position + 2f*higlightDelta;
		gameEngine.showHiglightForTime(higlightPos,currentChopper.transform,1.0f);
		// Needs at least one mountain with a victim location; the first victim is highlighted
		// after the chopper.
		StartCoroutine(gameEngine.scheduledHiglightForTime(dynamicMountains[0].victimLocations[0].position + 2f*higlightDelta,dynamicMountains[0].victimLocations[0],1.5f,true));
		StartCoroutine(gameEngine.scheduledHiglightForTime(dynamicMountains[0].victimLocations[0].position + 2f*higlightDelta,null,3.5f,false));
	}
	
	protected override void initLandings ()
	{
		
		initialLanding = landings[playerOnLeft ? 0 : 1];
		destLanding = landings[playerOnLeft ? 1 : 0];
	}
}
