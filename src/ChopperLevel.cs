/*
 * Runs one level. init wires in GameEngine and swaps the initial landing for a prefab chosen by
 * GameManager. It also parents and positions the chopper and sets up decorations and the death
 * area. Choppers report collected victims through changePoints. When the current chopper's count
 * reaches victimsToCollect, shouldLand is set and a destination landing is highlighted; landing
 * there through handleLanded finishes the level. Chopper state changes, deaths and collections are
 * forwarded to GameEngine. Virtual hooks for money, stars, results and endless mode return fixed
 * values here.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChopperLevel : MonoBehaviour, MountainContainer {

	public AudioClip music;
	public string levelTitle = "EASY TAKE OFF";
	public Landing initialLanding;
	public Landing destLanding;
	public Landing[] landings;

	protected GameEngine gameEngine;

	public ObscuredString levelKey = "sdfs1fsdfsdf";

	/// <summary>
	/// Points collected by the current chopper, stored as a CodeStage AntiCheat ObscuredInt and
	/// cast to int for arithmetic and comparison.
	/// </summary>
	protected ObscuredInt currentPointResult;

	/// <summary>
	/// Set once the point target is reached; handleLanded finishes the level only while it is true.
	/// </summary>
	protected ObscuredBool shouldLand = false;

	public int victimsToCollect;

	protected Chopper currentChopper;
	public bool cameraFollow = true;
	public bool cameraMoving = false;

	public DecorationsGenerator[] decorationGenerators;
	public SpecialObstacleEmiter[] specialsEmitters;
	public Transform removeMountainPosition;

	public bool expertLevel = false;

	protected List <SpecialObstacleEmiter> currentSpecialEmitters;

	public MovingInsideCameraObject[] movingCameraObjects;

	public Transform initialElementToHiglight;
	public Vector3 higlightDelta = new Vector3 (0, 0.3f, 0);
	public float initialHiglightTime = 3;
	public float maxFollowHeight = 10;

	protected List <DynamicMountain> dynamicMountains;

	public DeathArea deathArea;

	public MovingWater water;

	public Transform cameraBottomPoint;

	public string hint = string.Empty;

	public ObscuredString iosLeaderboard = string.Empty;
	public ObscuredString androidLeaderboard = string.Empty;

	protected GameManager gameManager;

	public bool leftOriented;

	public CollectedAction[] actions;

	/// <summary>
	/// Order matters. gameManager must be fetched before initLandings uses it, and initLandings
	/// replaces initialLanding before initChopper parents the chopper to it.
	/// </summary>
	public virtual void init (GameEngine main, Chopper chop) {
		gameEngine = main;
		gameManager = GameManager.getGameManager();

		initLandings();
		
		initChopper(chop);

		for (int i = 0; i < movingCameraObjects.Length; i++) {
			movingCameraObjects[i].setRelativeObject(gameEngine.cameraMoving.transform);
		}

		initDecorations();

		currentSpecialEmitters = new List<SpecialObstacleEmiter>();

		if (deathArea != null) {
			deathArea.initLevel(this);
		}

		dynamicMountains = new List<DynamicMountain>();

		if (initialElementToHiglight != null) {
			gameEngine.showHiglightForTime(initialElementToHiglight.position + higlightDelta, initialElementToHiglight, initialHiglightTime);
		}
	}

	public virtual int getMoneyForStars (int stars) {
		return 10;
	}

	/// <summary>
	/// Indexes beyond the current mountain count are ignored.
	/// </summary>
	public void setVictimCollected (Chopper chop, int mountainIndex) {
		if (dynamicMountains.Count > mountainIndex) {
			dynamicMountains[mountainIndex].setVictimCollected(0, chop);
		}
	}

	public virtual void notifyCollectedFromMountain (Chopper chop, DynamicMountain mount) {
		
	}

	public string getLeaderboardId () {
		return iosLeaderboard;
	}

	public void notifyChopperStateChanged (Chopper chopper, ChopperState st, float speed) {
		gameEngine.notifyChopperStateChanged(chopper, st, speed);
	}

	/// <summary>
	/// The chopper is parented to the landing before init, then placed at its spawn point, which
	/// also resets its AI target.
	/// </summary>
	protected virtual void initChopper (Chopper chop) {
		currentChopper = chop;
		currentChopper.transform.parent = initialLanding.transform;
		currentChopper.init(this);
		
		currentChopper.setPosition(initialLanding.chopperSpawnPoint.position);
		if (leftOriented) {
			currentChopper.setModelScale(Direction.LEFT);
		}
	}

	/// <summary>
	/// Swaps the scene's initial landing for GameManager's prefab at the same position and parent.
	/// destLanding and every landings entry that pointed to the old landing are redirected before
	/// it is destroyed.
	/// </summary>
	protected virtual void initLandings () {
		GameObject obj = (GameObject) Instantiate(gameManager.getCurrentLandingPrefab());
		obj.transform.position = initialLanding.transform.position;
		obj.transform.parent = initialLanding.transform.parent;
		Landing nLan = obj.GetComponent<Landing>();

		if (initialLanding == destLanding) {
			destLanding = nLan;
		}

		for (int i = 0; i < landings.Length; i++) {
			if (landings[i] == initialLanding) {
				landings[i] =nLan;
			}
		}

		Destroy(initialLanding.gameObject);
		initialLanding = nLan;
	}

	public void setScore (int val) {
		currentPointResult = 0;
		shouldLand = false;
	}

	public string getLevelTitle () {
		return levelTitle;
	}

	public void showHiglight (Vector3 position, Transform parent) {
		gameEngine.showHiglight(position, parent);
	}

	public void handleLostVictim () {
		gameEngine.handleLostVictim();
	}

	protected void initDecorations () {
		for (int i =  0; i < decorationGenerators.Length; i++) {
			decorationGenerators[i].init(this);
		}
	}

	protected void spawnDecorations () {
		for (int i =  0; i < decorationGenerators.Length; i++) {
		decorationGenerators[i].handleGenerator();
		}
	}

	/// <summary>
	/// Decorations spawn on every call. Dynamic mountains advance here only while isWaiting is
	/// true; handleLevel advances them alongside special emitters.
	/// </summary>
	public virtual void handleEnvironment (bool isWaiting) {
			spawnDecorations();
		if (isWaiting)
			handleDynamicMountains();
	}

	protected void randomizeLandings () {
	}

	public virtual bool hasTimeResult () {
		return true;
	}

	public virtual bool hasPointResult () {
		return true;
	}

	public int getCurrentPoints () {
		return currentPointResult; 
	}

	public int getDestPoints () {
		return victimsToCollect;
	}
	
	public virtual int getStarsForTime (float time) {
		return 3;
	}


	/// <summary>
	/// Finishes only when points are complete, this is the destination landing and the chopper is
	/// alive. Returning true makes Chopper stop its engines.
	/// </summary>
	public bool handleLanded (Landing land) {
		if (shouldLand && land == destLanding && !currentChopper.Dead()) {
			Debug.Log("finished!");
			gameEngine.hideHglight();
			handleFinishedLevel();
			return true;

		}
		return false;
	}

	protected void handleFinishedLevel () {
		currentChopper.setFinished();
		onLevelFinished();
	}

	protected virtual void onLevelFinished () {
		gameEngine.handleGameFinished();
		if (water != null) {
			water.stop();
		}
	}

	public virtual void onPlayerDied (Chopper player) {
		gameEngine.handlePlayerDied(player);
		if (water != null) {
			water.stop();
		}
	}

	public virtual bool isEndless () {
		return false;
	}

	public virtual void handleLevelStarted () {
		gameEngine.hideHglight();
		if (water != null) {
			water.startMove(cameraBottomPoint);
		}
	}

	protected void handleSpecialEmitters () {
		for (int i = 0; i < currentSpecialEmitters.Count; i++) {
			currentSpecialEmitters[i].handleEmitter();
		}
	}

	public void handleMountainRemoved (DynamicMountain m) {
		dynamicMountains.Remove(m);
	}

	protected void handleDynamicMountains () {
		for (int i = 0; i < dynamicMountains.Count; i++) {
			dynamicMountains[i].handleMountain();
		}
	}

	public virtual void clear () {
		for (int i =  0; i < decorationGenerators.Length; i++) {
			decorationGenerators[i].clear();
		}


		for (int i = 0; i < currentSpecialEmitters.Count; i++) {
			currentSpecialEmitters[i].clear();
		}

		while (dynamicMountains.Count > 0) {
			dynamicMountains[0].clear();
		}

	}

	/// <summary>
	/// If no destination is set, one is picked at random: 3 landings and Random.value 0.7 give
	/// index 2. A direction hint appears when the camera is more than higlightLandingDelta from the
	/// landing; camera y 12 and landing y 4 differ by 8, so showDown.
	/// </summary>
	protected virtual void handleDestPointsAchieved () {
		shouldLand = true;
		if (destLanding == null) {
			destLanding = landings[(int) (Random.value * landings.Length)];
		}
		gameEngine.allVictimsCollected();
		gameEngine.showHiglightForTime(destLanding.transform.position + destLanding.getHiglightDiff(), destLanding.transform, initialHiglightTime);
		destLanding.showHiglight(true);
		if (gameEngine.cameraFollow.transform.position.y - destLanding.transform.position.y > higlightLandingDelta) {
			currentChopper.showDown();
		}
		else if (gameEngine.cameraFollow.transform.position.y - destLanding.transform.position.y < -higlightLandingDelta) {
			currentChopper.showUp();
		}
	}

	/// <summary>
	/// Vertical distance beyond which the chopper shows an up or down hint.
	/// </summary>
	protected float higlightLandingDelta = 5;

	/// <summary>
	/// Only the current chopper adds points, but the engine hears of every collection. The target
	/// check uses equality, so it fires on the call that makes the count equal victimsToCollect.
	/// </summary>
	public virtual void changePoints (Chopper chopper, int val) {
		if (chopper == currentChopper) {
			currentPointResult = (ObscuredInt) ((int) currentPointResult + val);
			checkCollectedActions();
		}
		gameEngine.onVictimCollected(chopper);
		if (chopper == currentChopper && (int) currentPointResult == victimsToCollect) {
			handleDestPointsAchieved();
		}

	}

	protected void checkCollectedActions () {
		for (int i = 0; i < actions.Length; i++) {
			actions[i].checkPerformAction(currentPointResult, this);
		}
	}

	public virtual void handleLevel () {
		handleDynamicMountains();
		handleSpecialEmitters();
	}	

	

}
