/*
 * Controls one helicopter, player-driven or AI-driven, in a 2D level. fly and handleFall are
 * called each frame from outside; they move it diagonally up or down, speed grows while airborne,
 * and boost doubles it. Obstacle and water collisions cost lives, knock it back, start a blinking
 * respawn or kill it. A "landing"-tagged collision grounds it and asks ChopperLevel whether the
 * level is complete. Direction and state changes go to the ChopperLevel passed to init, so init
 * must run before flying or colliding. Update runs the respawn and hit timers and the water
 * sinking animation, and eases AI ghosts toward targets given by setMoveTo.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class Chopper : MonoBehaviour {

	/// <summary>
	/// Decremented on each obstacle hit outside the hit cooldown, and the chopper dies when it
	/// reaches zero; while it equals 1, smoke is emitted in flight.
	/// </summary>
	public int lives = 1;
	protected float flySpeed = 1f;
	/// <summary>
	/// Speed gained per second while fly is called; speedChangeDeltaFall is the same for
	/// handleFall.
	/// </summary>
	public float speedChangeDelta = 1f;
	public float speedChangeDeltaFall = 1.1f;
	public float initialSpeed = 1f;
	public int price = 100;
	public int capacity = 3;
	public bool canHaveBoost = true;
	public PlayerColor playerColor;
	public int chopperId;

	public float basicPitch = 1f;

	protected float leftScale;
	protected float rightScale;
	public Transform model;
	protected float currentSpeed;
	/// <summary>
	/// Makes handleFall reset currentSpeed to flySpeed only on its first frame after each watch
	/// call, which clears this flag.
	/// </summary>
	protected bool speedZeroed;
	protected bool grounded = true;

	public AudioClip chopperClip;
	public GameObject[] explosionPrefab;

	protected Quaternion defaultRotation = Quaternion.Euler(0,0,0);
	/// <summary>
	/// Diagonal steps, so movement covers about 1.41 times speed per second. handleFall subtracts
	/// the opposite vector: facing left, it subtracts (1,1,0) and drifts down-left.
	/// </summary>
	protected Vector3 flyLeftVector = new Vector3(-1,1,0);
	protected Vector3 flyRightVector = new Vector3(1,1,0);
	protected float smoothSpeed = 5;

	protected Direction currentDir = Direction.RIGHT;

	protected ChopperState currentState = ChopperState.LANDED_RIGHT;
	protected ChopperState prevState = ChopperState.LANDED_RIGHT;

	protected bool died = false;

	protected ChopperLevel level;

	// FINISH VARS START
	protected bool finished = false;
	// FINISH VARS END

	public RotorScale[] rotorsScale;
	public RotateRotor[] rotorsRotate;

	// SOUND START
	public AudioClip boostClip;
	public AudioSource boostSource;

	/// <summary>
	/// Last frame's boost input, so the boost sound and notification fire only on the frame boost
	/// turns on.
	/// </summary>
	protected bool prevBoost;
	protected bool enginesStarted;
	// SOUND END

	protected bool isAIMoved = false;
	protected Vector3 destMovePosition;

	/// <summary>
	/// When set, obstacle and water collisions start a respawn instead of costing a life.
	/// </summary>
	protected bool notDieFromHit = false;
	protected bool respawning = false;
	/// <summary>
	/// Shared start time for both the respawn blink period and the shorter hit cooldown.
	/// </summary>
	protected float respawnStartTime = 0;
	protected float respawnDistance = 2f;
	protected float respawnTime = 2f;
	protected float lastBlinkTime = 0;
	protected float blinkTimeout = 0.5f;

	public AudioClip[] dieClip;
	
	/// <summary>
	/// Offset added to the explosion position, indexed like explosionPrefab and dieClip: 0 for
	/// obstacle crashes, 1 for water.
	/// </summary>
	protected Vector3[] explosionDelta = new Vector3[] {new Vector3(0, 0f, -5f), new Vector3(0, -0.3f, 0.1f)};

	protected int lastConsumedVictimObstacleIndex = -1;
	protected bool hasBoost = false;
	protected bool skipUpdate = false;
	protected Vector3 prevPosition;

	protected float startShiftTime = 0;
	protected float shiftFactor = 0;

	public UIPanel higlightUp;
	public UIPanel higlightDown;

	protected float higlightTime = 2f;

	protected bool sinking;
	
	protected float sinkSpeed = 3;
	protected float sign;
	protected float sinkRotateSpeed = 90;
	protected float sinkingTime = 5;
	protected float sinkElapsedTime;
	
	public ParticleSystem smokeEmitter;

	protected GameManager gameManager;

	/// <summary>
	/// True during the hitTime cooldown after a non-fatal hit; obstacle contacts are ignored until
	/// it clears.
	/// </summary>
	protected bool hitted;

	protected float hitStrength = 500f;
	protected float hitTime = 0.5f;
	/// <summary>
	/// Knock-back multiplier applied in handleHit.
	/// </summary>
	protected float hitDistance = 1.5f;

	/// <summary>
	/// Water crash animation: sinks and spins for sinkingTime seconds, then stops where it is.
	/// </summary>
	protected void handleSinking () {
		if (sinking) {
			sinkElapsedTime +=Time.deltaTime;
			transform.position -= Vector3.up * Time.deltaTime * sinkSpeed;
			transform.Rotate(0,0, Time.deltaTime * sinkRotateSpeed * sign);
			// With sinkSpeed 3 and sinkingTime 5, the chopper drops 15 units and then stays where
			// it is.
			if (sinkElapsedTime >= sinkingTime) {
				sinking = false;
			}

		}
	}

	/// <summary>
	/// Compares first, so per-frame calls from fly do not restart the particle system every frame.
	/// </summary>
	protected void switchSmoke (bool flag) {
		if (smokeEmitter != null && smokeEmitter.enableEmission != flag) {
			smokeEmitter.enableEmission = flag;
			if (flag) {
				smokeEmitter.Play();
			}
		}
	}

	public bool Dead () {
		return died;
	}

	/// <summary>
	/// Coroutine used by showUp and showDown to hide the same panel after time seconds.
	/// </summary>
	public IEnumerator scheduledHiglightForTime (UIPanel high, float time, bool show) {
		yield return new WaitForSeconds(time);
		showHighlight(high, show);
	}

	/// <summary>
	/// Shows the upward hint and dismisses it after higlightTime, 2 s by default.
	/// </summary>
	public void showUp () {
		showHighlight(higlightUp, true);
		StartCoroutine(scheduledHiglightForTime(higlightUp, higlightTime, false));
	}

	public void showDown () {
		showHighlight(higlightDown, true);
		StartCoroutine(scheduledHiglightForTime(higlightDown, higlightTime, false));
	}

	protected void showHighlight (UIPanel high, bool show) {
		if (high == null) {
			return;
		}

		if (show) {
			high.gameObject.SetActive(true);
			high.BringIn();
		}
		else {
			high.Dismiss();
		}
	}

	/// <summary>
	/// flySpeed is taken from initialSpeed here, so the inspector value applies from spawn.
	/// </summary>
	void Awake () {
		leftScale = -1;
		rightScale = 1;
		currentSpeed = 1;
		flySpeed = initialSpeed;
		switchSmoke(false);
	}

	/// <summary>
	/// The gameManager lookup must come before startEngines, since playEngines stays silent while
	/// gameManager is null.
	/// </summary>
	void Start () {
		gameManager = GameManager.getGameManager();
		startEngines(true, false);
		
	}

	public bool canMove () {
		return !died && !finished && !respawning;
	}

	public void setNotDieFromHit (bool flag) {
		notDieFromHit = flag;
	}

	public void setPosition (Vector3 pos) {
		transform.position = pos;
		destMovePosition =  transform.position;
	}

	public virtual void startEngines (bool flag, bool forced = false) {
		Debug.Log("ENGINES " + Time.time);
		// The guard stops repeated calls from restarting the engine loop. forced is passed on so
		// rotor scaling runs regardless of GameEngine.shouldAnimate.
		if (enginesStarted != flag) {
			foreach (RotorScale rs in rotorsScale) {
				rs.setMoving(flag, forced);
			}

			foreach (RotateRotor rr in rotorsRotate) {
				rr.setMoving(flag);
			}

			if (flag) {
				playEngines();
			}
			else {
				audio.Stop();
			}

			enginesStarted = flag;
		}
	}

	/// <summary>
	/// Reasserts clip, pitch and loop because makeExplosion and playClip reuse the same AudioSource
	/// for one-shot clips.
	/// </summary>
	protected void playEngines () {
		if (gameManager != null && gameManager.isPlayingSound()) {
			audio.clip = chopperClip;
			audio.pitch = basicPitch;
			audio.loop = true;
			audio.Play();
		}
	}

	protected void playBoost () {
		if (gameManager.isPlayingSound()) {
			boostSource.clip = boostClip;
			boostSource.Play();
		}
	}

	public float getCurrentFlySpeed () {
		return flySpeed;
	}

	public void setCurrentFlySpeed (float val) {
		flySpeed = val;
	}

	public void init (ChopperLevel lev) {
		level = lev;
		if (level == null) {
			Debug.Log("Null gameEngine.....");
		}
		else {
			Debug.Log("Inited!.");
		}
	}

	/// <summary>
	/// Non-fatal hit: an explosion plays at the contact point while the model stays visible, boost
	/// is cleared, and the chopper is pushed away from the contact by hitDistance times the offset.
	/// Example: chopper at (0,0), contact at (1,0), offset (-1,0), new position (-1.5,0). The
	/// engine loop resumes after hitTime via handleRespawningAndBlinking.
	/// </summary>
	protected void handleHit (Vector2 hitPoint) {
		Debug.Log("Handle hit!");
		makeExplosion(0, new Vector3 (hitPoint.x, hitPoint.y, transform.position.z), false);
		hasBoost = false;
		currentSpeed = initialSpeed;
		Vector3 diff = transform.position - new Vector3 (hitPoint.x, hitPoint.y, transform.position.z);
		transform.position = transform.position + diff * hitDistance;
		hitted = true;
		respawnStartTime = Time.time;
	}

	/// <summary>
	/// Respawn hit: same push, but by respawnDistance, with the model hidden and engines stopped,
	/// then blinking for respawnTime; canMove is false meanwhile.
	/// </summary>
	protected void handleHitAndRespawn (Vector2 hitPoint) {
		startEngines(false, false);
		makeExplosion(0, transform.position, true);
		hasBoost = false;
		currentSpeed = initialSpeed;
		respawning = true;
		respawnStartTime = Time.time;
		Vector3 diff = transform.position - new Vector3 (hitPoint.x, hitPoint.y, transform.position.z);
		transform.position = transform.position + diff * respawnDistance;
		model.gameObject.SetActive(false);
		lastBlinkTime =  Time.time;
		currentState = ChopperState.RESPAWNING;
		if (!isAIMoved) {
			level.notifyChopperStateChanged(this, currentState, currentSpeed);
		}
	}

	/// <summary>
	/// Runs every frame. During respawn the model toggles every blinkTimeout; with 2 s and 0.5 s it
	/// flips about four times, then reappears with engines restarted. Separately, once hitTime has
	/// passed since a non-fatal hit, the engine loop restarts.
	/// </summary>
	protected void handleRespawningAndBlinking () {
		if (respawning) {
			if (Time.time - respawnStartTime > respawnTime) {
				respawning = false;
				model.gameObject.SetActive(true);
				startEngines(true, false);
			}
			else if (Time.time - lastBlinkTime > blinkTimeout) {
				lastBlinkTime =  Time.time;
				if (model.gameObject.activeInHierarchy) {
					model.gameObject.SetActive(false);
				}
				else {
					model.gameObject.SetActive(true);
				}
			}
		}
		if (hitted && Time.time - respawnStartTime > hitTime) {
			hitted = false;
			playEngines();
		}
	}
	
	/// <summary>
	/// Turns off looping and resets pitch because the die clip replaces the engine clip on the same
	/// AudioSource. Index 0 hides the model when blink is set. Index 1 starts sinking with a random
	/// spin sign of magnitude 0.5 to 1.5 in either direction and disables the first Collider2D
	/// found under the model.
	/// </summary>
	protected void makeExplosion (int index, Vector3 pos, bool blink = true) {
		audio.pitch = 1;
		audio.loop = false;

		playClip(dieClip[index]);
		GameObject ex = (GameObject) Instantiate(explosionPrefab[index]);
		ex.transform.position = pos + explosionDelta[index];
		if (index == 0 && blink) {
			model.gameObject.SetActive(false);
		}
		else if (index == 1) {
			sign = (Random.value > 0.5f) ? (0.5f + Random.value) : (-0.5f - Random.value);
			sinkElapsedTime = 0;
			sinking = true;

			Collider2D col = model.GetComponentInChildren<Collider2D>();
			col.enabled = false;
		}

	}

	/// <summary>
	/// The smoke emitter is unparented and destroyed after 3 s on its own. With an explosion the
	/// chopper is destroyed one second later; without one, only the engines stop. notifyEngine
	/// false skips telling the level.
	/// </summary>
	public void handleDied (bool showExplosion, int explosionIndex, bool notifyEngine = true) {
		switchSmoke(false);
		if (smokeEmitter != null) {
			smokeEmitter.transform.parent = null;
			Destroy(smokeEmitter.gameObject, 3);
		}

		showHighlight(higlightDown, false);
		showHighlight(higlightUp, false);

		
		hasBoost = false;
		died = true;

		Debug.Log("CALLING DIED " + Time.time);

		if (notifyEngine) {
			level.onPlayerDied(this);
		}

		if (showExplosion) {
			makeExplosion(explosionIndex, transform.position, true);
			Destroy(gameObject, 1);
		}
		else {
			handleFinalLanded();
		}
	
	}

	/// <summary>
	/// Boost doubles the speed, matching the doubled step in fly.
	/// </summary>
	public float getCurrentMoveSpeed () {
		return ((hasBoost) ? (currentSpeed * 2) : currentSpeed);
	}

	/// <summary>
	/// Prepares for take-off: restores flySpeed, clears grounded and speedZeroed, detaches from any
	/// landing parent and resets local scale to one.
	/// </summary>
	public void watch (Direction dir) {
		currentSpeed = flySpeed;
		speedZeroed = false;
		grounded = false;
		switchSmoke(lives == 1);
		transform.parent = null;
		transform.localScale = new Vector3(1, 1, 1);
		setModelScale(dir);
	}

	/// <summary>
	/// Mirrors the model by x scale, -1 for left, and sets a landed state; wasParented forces this
	/// even when the direction is unchanged. The level is notified only for non-AI choppers and
	/// only when the state actually changes.
	/// </summary>
	public void setModelScale (Direction dir, bool wasParented = false) {
		if (dir != currentDir || wasParented) {
			prevState = currentState;
			currentDir = dir;
			if (currentDir == Direction.LEFT) {
				model.localScale = new Vector3 (leftScale, 1,1);
				currentState = ChopperState.LANDED_LEFT;
			}
			else {
				model.localScale = new Vector3 (rightScale, 1,1);
				currentState = ChopperState.LANDED_RIGHT;
			}
			if (prevState != currentState) {
				if (level == null) {
					Debug.Log("Null gameEngine");
				}
				
				if (!isAIMoved)
				level.notifyChopperStateChanged(this, currentState, currentSpeed);
			}
		}
	}

	/// <summary>
	/// Called each frame while climbing. Example: currentSpeed 1 and speedChangeDelta 1 reach 1.5
	/// after 0.5 s of flight; with boost the step uses 3. The level hears of a new direction or of
	/// boost turning on, and receives the boosted speed.
	/// </summary>
	public void fly (Direction dir, bool boost) {
		if (!canMove()) {
			return;
		}
		grounded = false;
		switchSmoke(lives == 1);
		setModelScale(dir);
		float speed = currentSpeed;
		bool changedBoost = false;
		if (boost && canHaveBoost) {
			hasBoost = true;
			speed = 2 * speed;
			if (boost != prevBoost) {
				changedBoost = true;
				playBoost();
			}
		}
		else {
			hasBoost = false;
		}
		prevBoost = boost; 
		prevState = currentState;
		if (dir == Direction.LEFT) {
			transform.position += flyLeftVector * speed * Time.deltaTime;
			currentState = ChopperState.FLY_LEFT;
			
		}
		else {
			transform.position += flyRightVector * speed * Time.deltaTime;
			
			currentState = ChopperState.FLY_RIGHT;
		}
		// Acceleration applies after the move, so each frame moves at the previous frame's speed.
		currentSpeed += Time.deltaTime * speedChangeDelta;

		applyPitch();

		if (prevState != currentState || changedBoost) {
			level.notifyChopperStateChanged(this, currentState, speed);
		}
	}

	/// <summary>
	/// Pitch follows speed but is clamped: with basicPitch 1, a speed of 2.5 gives 2 and 0.5 gives
	/// 0.9. Rotor animation speeds use the same value.
	/// </summary>
	protected void applyPitch () {
		float perform = Mathf.Clamp(currentSpeed, 0.9f * basicPitch, 2 * basicPitch);
		audio.pitch = perform;
		foreach (RotorScale rs in rotorsScale) {
			rs.setSpeedFactor(perform);
		}
		foreach (RotateRotor rr in rotorsRotate) {
			rr.setSpeedFactor(perform);
		}
	}

	/// <summary>
	/// AI-moved choppers pass through collectables without collecting them.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other) {
		if (other.gameObject.tag == "collectable") {
			if (!isAIMoved)
				handleCollected(other.gameObject);
		}
	}

	/// <summary>
	/// Ignored after death or finishing. AI-moved choppers skip obstacle and water handling but can
	/// still land.
	/// </summary>
	void OnCollisionEnter2D (Collision2D colis) {
		if (!Dead() && !finished) {
			int layer = colis.collider.gameObject.layer;


			
			if (layer == GameEngine.OBSTACLE_LAYER || layer == GameEngine.WATER_LAYER) {
				if (!isAIMoved) {
					// Respawn mode handles both layers without costing a life; contacts during a
					// respawn are ignored.
					if (notDieFromHit) {
						if (!respawning) {
							handleHitAndRespawn(colis.contacts[0].point);
						}
					}
					else if (layer == GameEngine.OBSTACLE_LAYER) {
						// hitted acts as a cooldown, so one crash costs one life.
						if (!hitted) {
							lives--;
							if (lives > 0) {
								handleHit(colis.contacts[0].point);
							}
							else {
								handleDied(true, (layer == GameEngine.OBSTACLE_LAYER) ?0 : 1);
							}
						}
					}
					else {
						// Water outside respawn mode kills immediately, using explosion index 1
						// (sinking).
						handleDied(true, (layer == GameEngine.OBSTACLE_LAYER) ?0 : 1);
					}
				}
			}
			else if (colis.collider.gameObject.tag == "landing") {
				// Landing resets speed to 1 and parents the chopper to the landing so it moves
				// with it. If the level says this landing completes it, the engines stop.
				grounded = true;
				switchSmoke(false);
				currentSpeed = 1;
				if (level != null) {
					transform.parent = colis.collider.gameObject.transform;
					if (level.handleLanded(colis.collider.gameObject.GetComponent<Landing>())) {
						handleFinalLanded();
					}
				}
				setLandedState();
				applyPitch();
			}
		}

	}

	/// <summary>
	/// Target and state for AI ghosts; Update eases toward the target. Relies on ChopperState
	/// order: states declared before FLY_RIGHT face left.
	/// </summary>
	public void setMoveTo (float posX, float posY, float speed, ChopperState state) {
		destMovePosition = new Vector3 (posX, posY, transform.position.z);
		currentSpeed = speed;
		currentState = state;
		if (currentState < ChopperState.FLY_RIGHT) {
			setModelScale(Direction.LEFT);
		}
		else {
			setModelScale(Direction.RIGHT);
		}
	}

	public void setAIMoved (bool flag) {
		isAIMoved = flag;

		if (isAIMoved) {
			makeGhost();
		}
	}

	/// <summary>
	/// Gives every PackedSprite under the model alpha 0.5.
	/// </summary>
	protected void makeGhost () {
		PackedSprite[] arr = model.GetComponentsInChildren<PackedSprite>();
		for (int i =0; i < arr.Length; i++) {
			Color col = arr[i].color;
			Color newCol = new Color(col.r, col.g, col.b, 0.5f);
			arr[i].SetColor(newCol);
		}
	}

	void Update () {
		if (isAIMoved && !Dead() && !finished) {
			// Lerp factor deltaTime*5 covers a fraction of the remaining gap each frame, about 8
			// percent at 60 fps.
			transform.position = Vector3.Lerp(transform.position, destMovePosition, Time.deltaTime * smoothSpeed);
		}
		handleRespawningAndBlinking();
		handleSinking();
	}

	public ChopperState getCurrentState () {
		return currentState;
	}

	protected void setLandedState () {
		if (currentDir == Direction.LEFT) {
			
				currentState = ChopperState.LANDED_LEFT;
		}
		else {
			
				currentState = ChopperState.LANDED_RIGHT;
		}
	}

	/// <summary>
	/// Halts the chopper outside a normal landing: stops engines and blocks movement.
	/// </summary>
	public void setStopped () {
		handleFinalLanded();
		setFinished();
	}

	protected void handleFinalLanded () {

		audio.Stop();
		startEngines (false);
	}

	public void setNotFinished () {
		finished = false;
	}

	public void setFinished () {
		finished = true;
	}

	/// <summary>
	/// Points and the mountain notification go through the level only when the victim accepts this
	/// chopper.
	/// </summary>
	protected void handleCollected (GameObject obj) {
		Victim v = obj.GetComponent<Victim> ();
		if (v != null && v.canBeCollected(this)) {
			v.setCollected(this);
			if (v.getMountain() != null) {
				level.notifyCollectedFromMountain(this, v.getMountain());
			}
			level.changePoints(this, v.points);

		}
	}

	/// <summary>
	/// Reuses the engine AudioSource, so this replaces the engine clip until playEngines runs
	/// again.
	/// </summary>
	protected void playClip (AudioClip clp) {
		if (audio != null && clp != null && gameManager.isPlayingSound()) {
			audio.clip = clp;
			audio.Play();
		}
	}

	/// <summary>
	/// Called each frame while not climbing. Speed restarts at flySpeed once after each watch, then
	/// grows by speedChangeDeltaFall per second. applyPitch runs even when grounded or unable to
	/// move.
	/// </summary>
	public void handleFall () {
		if (!grounded && canMove()) {
			hasBoost = false;
			if (!speedZeroed) {
				currentSpeed = flySpeed;
				speedZeroed = true;
			}
			prevState = currentState;
			if (currentDir == Direction.LEFT) {
				transform.position -= flyRightVector * currentSpeed * Time.deltaTime;
				currentState = ChopperState.FALL_LEFT;
			}
			else {
				transform.position -= flyLeftVector * currentSpeed * Time.deltaTime;
				currentState = ChopperState.FALL_RIGHT;
			}
			currentSpeed += Time.deltaTime * speedChangeDeltaFall;
			if (prevState != currentState) {
				level.notifyChopperStateChanged(this, currentState, currentSpeed);
			}
		}
		applyPitch();
	}
}
