/*
 * Assembles the game scene in code. Templates go under an inactive Prefabs node, and a tagged main
 * camera gets follow and move components. A GameManager holds the levels, choppers and service
 * components, and a GameEngine holds the clips, input handlers and camera components; GuiScene
 * then adds the GUI. load() resets the engine host and gives it build() to run. Each helper makes
 * one kind of object and returns it, and build() must set prefabs and blasts first, because
 * chopper(), mover() and the level helpers read those static fields.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Builds in code the objects that the game's scene would hold, with blank placeholder shapes: the
/// camera, GameManager with its prefabs and services, GameEngine with its input handlers, the GUI,
/// and the levels (two chapter levels, endless mode and the online race). Prefabs sit under an
/// inactive parent. Obstacles are on layer 8, water on 12.
/// </summary>
public static class Scene
{
	static Transform prefabs;

	/// <summary>A fresh engine with progress kept in prefsPath, and the scene loaded into it.</summary>
	public static GameEngine load(string prefsPath)
	{
		EngineHost.Reset(prefsPath);
		EngineHost.Load(build);
		return GameEngine.getInstance();
	}

	static GameObject make(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// The position is set after parenting, so x and y are local to the parent. A spawn point
		// at (0, 0.3) on a pad at (-6, -3) ends up at (-6, -2.7), measured from the pad's parent.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static T make<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		return make(name, parent, x, y).AddComponent<T>();
	}

	static BoxCollider2D box(GameObject go, float width, float height, int layer = 0, bool trigger = false)
	{
		var collider = go.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(width, height);
		collider.isTrigger = trigger;
		// The layer is set on the object, not on the collider, so it applies to the whole object.
		go.layer = layer;
		return collider;
	}

	static AudioClip clip(string name) { return new AudioClip(name); }

	static void build()
	{
		// This must run first: chopper(), mover() and the level builders parent their objects to
		// this static node.
		prefabs = make("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		// Built before any chopper, because every chopper gets this same array; its order,
		// explosion then splash, matches the order of the crash and splash die clips.
		blasts = new[] { make<ParticleSystem>("Explosion", prefabs).gameObject, make<ParticleSystem>("Splash", prefabs).gameObject };

		GameObject cameraObject = make("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		var follow = cameraObject.AddComponent<CameraFollow>();
		var moving = cameraObject.AddComponent<CameraMoving>();

		GameObject person = make("Person", prefabs);
		person.tag = "collectable";
		person.AddComponent<Fuel>();
		box(person, 0.4f, 0.6f, 0, true);

		var manager = make<GameManager>("GameManager");
		// Both chapter levels share one Person template, tagged collectable and given a trigger
		// box.
		manager.levels = new[] { chapterLevel(1, person), chapterLevel(2, person) };
		manager.endlessLevel = endlessLevel<EndlessChopperLevel>("Endless", person, -1);
		// The race passes a flag as its victim and 3 as toCollect, so endlessLevel builds it as a
		// race; endless mode passes -1.
		manager.multiplayerLevel = endlessLevel<OnlineTwoPlayerMultiplayer>("Online race", flag(), 3);
		// Shop choppers are indexed 0 to 2, with prices 0, 150 and 5000; their count sets how many
		// shop circles GuiScene makes.
		manager.choppers = new[] { chopper("Blue Bird", 0, 1, true), chopper("Tough Nut", 150, 2, true), chopper("Sky King", 5000, 1, true) };
		// Race choppers cannot have boost, and each has a fixed player colour.
		manager.firstPlayerChoppers = new[] { chopper("Red Racer", 0, 1, false, PlayerColor.RED) };
		manager.secondPlayerChoppers = new[] { chopper("Blue Racer", 0, 1, false, PlayerColor.BLUE) };
		manager.landingPrefab = landing("Pad", prefabs).gameObject;
		manager.endlessLeaderboard = "endless_best";
		manager.inAppsManager = manager.gameObject.AddComponent<EigInAppsManager>();
		manager.socialHandler = manager.gameObject.AddComponent<SocialHandler>();
		// The Unity Ads component is made apart from the others so that appId can be set before it
		// joins the networks array.
		var unityAds = manager.gameObject.AddComponent<UnityAdsAdvertisingNetwork>();
		unityAds.appId = "example";
		manager.adNetworks = new AdvertisingNetwork[] { manager.gameObject.AddComponent<iAdNetwork>(), manager.gameObject.AddComponent<ChartboostAdvertisingNetwork>(), unityAds };

		var engine = make<GameEngine>("GameEngine");
		engine.gameObject.AddComponent<AudioSource>();
		engine.inputHandlers = new InputHandler[] { engine.gameObject.AddComponent<KeysInputHandler>(), engine.gameObject.AddComponent<MouseInputHandler>() };
		engine.multiplayerController = engine.gameObject.AddComponent<GeneralMultiplayerController>();
		engine.cameraFollow = follow;
		engine.cameraMoving = moving;
		engine.iosMultiplayerLeaderboard = (ObscuredString)"race_wins";
		engine.pointClip = clip("point");
		engine.collectedAllClip = clip("all collected");
		engine.victoryClip = clip("victory");
		engine.lostClip = clip("lost");
		engine.countingClips = new[] { clip("go"), clip("one"), clip("two"), clip("three") };
		engine.mainMusic = clip("main music");
		engine.lockedClip = clip("locked");
		engine.selectedClip = clip("selected");
		engine.boughtClip = clip("bought");
		engine.coinsPrefab = make("Coins", prefabs);
		engine.mainMenuChopper = make("Menu chopper spot", null, 0, -1).transform;
		// Runs last because it needs the engine and the chopper count; it also sets
		// engine.guiController and other engine fields.
		GuiScene.build(engine, manager.choppers.Length);
	}

	static Landing landing(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject pad = make(name, parent, x, y);
		pad.tag = "landing";
		// A 1.2 by 0.2 box on the default layer; the spawn point sits 0.3 above the pad's pivot.
		box(pad, 1.2f, 0.2f);
		var result = pad.AddComponent<Landing>();
		result.chopperSpawnPoint = make("Spawn point", pad.transform, 0, 0.3f).transform;
		return result;
	}

	static GameObject[] blasts;

	static GameObject chopper(string name, int price, int lives, bool boost, PlayerColor color = PlayerColor.RED)
	{
		var result = make<Chopper>(name, prefabs);
		result.price = price;
		result.lives = lives;
		result.canHaveBoost = boost;
		result.playerColor = color;
		result.gameObject.AddComponent<AudioSource>();
		result.gameObject.AddComponent<Rigidbody2D>();
		GameObject model = make("Model", result.transform);
		box(model, 0.6f, 0.4f);
		model.AddComponent<PackedSprite>();
		result.model = model.transform;
		result.rotorsScale = new[] { make<RotorScale>("Rotor", model.transform, 0, 0.25f) };
		result.rotorsRotate = new[] { make<RotateRotor>("Tail rotor", model.transform, -0.35f, 0.05f) };
		result.boostSource = make<AudioSource>("Boost", result.transform);
		result.smokeEmitter = make<ParticleSystem>("Smoke", result.transform);
		result.explosionPrefab = blasts;
		result.dieClip = new[] { clip("crash"), clip("splash") };
		result.chopperClip = clip("engine");
		result.boostClip = clip("boost");
		// The highlight arrows sit one unit above and one unit below the chopper and start hidden.
		result.higlightUp = make<UIPanel>("Arrow up", result.transform, 0, 1);
		result.higlightDown = make<UIPanel>("Arrow down", result.transform, 0, -1);
		result.higlightUp.gameObject.SetActive(false);
		result.higlightDown.gameObject.SetActive(false);
		return result.gameObject;
	}

	/// <summary>A rock on layer 8 with its people on top, as a DynamicMountain; pivot on the top.</summary>
	static DynamicMountain mountain(string name, Transform parent, float x, float y, GameObject person, float width, int people, float spotX = 0)
	{
		var result = make<DynamicMountain>(name, parent, x, y);
		// Zero width means no rock, as for the Ledge, the Flag post and the Cloud. Otherwise a box
		// of that width and height 1, centred half a unit below the pivot, has its top edge
		// exactly at the pivot: -0.5 + 0.5 = 0.
		if (width > 0)
		{
			box(make("Rock", result.transform, 0, -0.5f), width, 1, GameEngine.OBSTACLE_LAYER);
		}
		result.victimSpawnPoint = make("Top", result.transform).transform;
		// One Bottom transform, one unit below the pivot, serves as both bottomPoint and
		// basePoint.
		result.bottomPoint = result.basePoint = make("Bottom", result.transform, 0, -1).transform;
		result.victimPrefabs = new[] { person };
		// A single spot 0.35 above the pivot, moved sideways by spotX.
		result.victimLocations = new[] { make("Spot", result.transform, spotX, 0.35f).transform };
		result.initialVictimsNumber = people;
		return result;
	}

	/// <summary>Water on layer 12 with the death area that takes fallen people.</summary>
	static T water<T>(Transform parent, ChopperLevel level) where T : Component
	{
		// The water's centre is 5 below the parent's pivot. The death area trigger, also 30 wide,
		// sits 0.2 above that centre and is stored on level as a side effect.
		var result = make<T>("Water", parent, 0, -5);
		box(result.gameObject, 30, 1, GameEngine.WATER_LAYER);
		level.deathArea = make<DeathArea>("Death area", result.transform, 0, 0.2f);
		box(level.deathArea.gameObject, 30, 1, 0, true);
		return result;
	}

	static SpriteMovingObject mover(string name, int layer)
	{
		var result = make<SpriteMovingObject>(name, prefabs);
		result.model = make("Model", result.transform).transform;
		result.sprite = result.model.gameObject.AddComponent<PackedSprite>();
		result.sprite.width = 1;
		result.sprite.height = 0.5f;
		// Only movers that can hit the chopper get a collider: Cloud passes 0, while Plane and
		// Rocket pass the obstacle layer.
		if (layer != 0)
		{
			box(result.model.gameObject, 1, 0.5f, layer);
		}
		return result;
	}

	static DynamicSpawner spawner(string name, Transform parent, float y, GameObject item, Direction direction)
	{
		var result = make<DynamicSpawner>(name, parent, 0, y);
		// Items cross 20 units centred on the spawner: RIGHT starts at x -10 and ends at 10, and
		// any other direction does the reverse.
		result.startPosition = make("Start", result.transform, direction == Direction.RIGHT ? -10 : 10).transform;
		result.destPosition = make("End", result.transform, direction == Direction.RIGHT ? 10 : -10).transform;
		result.itemsDir = direction;
		result.movingObjectPrefabs = new[] { item };
		result.spawnTimeout = 6;
		return result;
	}

	/// <summary>
	/// A chapter level: take off from the left pad, collect the people on the diagonal, land on the
	/// goal pad. Level 1 is the tutorial; level 2 also places the switchers, pump, rotor and path mover.
	/// </summary>
	static GameObject chapterLevel(int number, GameObject person)
	{
		var level = make<StarsLevel>("Level " + number, prefabs);
		Transform t = level.transform;
		// Any number other than 1 gets the second level's texts, but only 2 gets the machinery
		// below.
		level.levelTitle = number == 1 ? "EASY TAKE OFF" : "HIGHER GROUND";
		level.hint = number == 1 ? "HOLD RIGHT TO FLY" : "LAND ON THE FAR PAD";
		level.levelKey = "level" + number;
		level.music = clip("level music");
		level.iosLeaderboard = "level" + number + "_time";
		// Two people to collect, one on each of the two mountains below.
		level.victimsToCollect = 2;
		level.initialLanding = landing("Start pad", t, -6, -3);
		level.destLanding = landing("Goal pad", t, 1, -3);
		level.landings = new[] { level.initialLanding, level.destLanding };
		// Hill has its pivot at (-3.9, -1.7), a rock 0.8 wide and its person 0.6 to the left;
		// Ledge has its pivot at (-3, -0.2) and no rock.
		level.initialDynamicMountains = new[] { mountain("Hill", t, -3.9f, -1.7f, person, 0.8f, 1, -0.6f), mountain("Ledge", t, -3, -0.2f, person, 0, 1) };
		level.initialElementToHiglight = level.initialDynamicMountains[0].transform;
		level.removeMountainPosition = make("Remove below", t, 0, -20).transform;
		// A 1 by 4 obstacle centred at (0.5, 4), spanning x 0 to 1 and y 2 to 6.
		box(make("Cliff", t, 0.5f, 4), 1, 4, GameEngine.OBSTACLE_LAYER);
		water<Transform>(t, level);
		level.dynamicSpawners = new[] { spawner("Clouds", t, 3.5f, mover("Cloud", 0).gameObject, Direction.RIGHT) };
		if (number == 2)
		{
			machinery(level);
		}
		return level.gameObject;
	}

	static MountainSpawner side(string name, Transform parent, float x)
	{
		var result = make<MountainSpawner>(name, parent, x);
		// Both locations are the spawner's own transform, so left and right spawns share one
		// point.
		result.leftLoc = result.rightLoc = result.transform;
		return result;
	}

	static GameObject flag()
	{
		var result = make<Flag>("Flag", prefabs);
		result.tag = "collectable";
		box(result.gameObject, 2, 1, 0, true);
		result.flags = new[] { make<PackedSprite>("Red mark", result.transform), make<PackedSprite>("Blue mark", result.transform) };
		return result.gameObject;
	}

	/// <summary>
	/// Endless mode (toCollect -1), or the online race to toCollect flags between two pads. Mountains
	/// alternate between the two sides as the camera climbs; water rises from below.
	/// </summary>
	static GameObject endlessLevel<T>(string name, GameObject victim, int toCollect) where T : EndlessChopperLevel
	{
		// Any value other than -1 counts as a race, not only 3.
		bool race = toCollect != -1;
		var level = make<T>(name, prefabs);
		Transform t = level.transform;
		level.levelTitle = race ? "RACE" : "ENDLESS";
		level.hint = race ? "FIRST TO 3 FLAGS WINS" : "RESCUE AS MANY AS YOU CAN";
		level.levelKey = name;
		level.music = clip(race ? "race music" : "endless music");
		level.victimsToCollect = toCollect;
		level.cameraFollow = false;
		level.landings = race ? new[] { landing("Left pad", t, -3, -3), landing("Right pad", t, 3, -3) } : new[] { landing("Pad", t, 0, -3) };
		level.initialLanding = level.landings[0];
		// The people stand on the inner side of each rock, toward the middle.
		level.mountainsPrefabs = race ? new[] { mountain("Flag post", prefabs, 0, 0, victim, 0, 0) }
			: new[] { mountain("Left mountain", prefabs, 0, 0, victim, 0.8f, 0, 0.6f), mountain("Right mountain", prefabs, 0, 0, victim, 0.8f, 0, -0.6f) };
		// In endless mode the Left mountain gets {true, false} and the Right mountain gets {false,
		// true}. In a race the single Flag post is both first and last, so both lines set it,
		// ending with {true, true}.
		level.mountainsPrefabs[0].sideSupported = new[] { true, race };
		level.mountainsPrefabs[level.mountainsPrefabs.Length - 1].sideSupported = new[] { race, true };
		// In endless mode the two spawners stand 2.5 on either side of the middle; a race puts
		// both at x 0.
		level.mountainSpawners = new[] { side("Left side", t, race ? 0 : -2.5f), side("Right side", t, race ? 0 : 2.5f) };
		level.baseFirstSpawn = make("First spawn", t, 0, -2.15f).transform;
		level.minYMargin = level.maxYMargin = 1;
		level.water = water<MovingWater>(t, level);
		var bottom = make<MovingInsideCameraObject>("Camera bottom", t, 0, -4.5f);
		var remove = make<MovingInsideCameraObject>("Remove below", t, 0, -9);
		level.cameraBottomPoint = bottom.transform;
		level.removeMountainPosition = remove.transform;
		// A race keeps these two objects; endless mode replaces the array below with three, adding
		// the camera top.
		level.movingCameraObjects = new[] { bottom, remove };
		// A race returns here, without clouds, planes or rockets.
		if (race)
		{
			level.iosLeaderboard = "race_time";
			return level.gameObject;
		}
		var top = make<MovingInsideCameraObject>("Camera top", t, 0, 6);
		level.movingCameraObjects = new[] { bottom, remove, top };
		var clouds = make<DecorationsGenerator>("Cloud layer", t);
		clouds.leftLoc = make("Left", clouds.transform, -6).transform;
		clouds.rightLoc = make("Right", clouds.transform, 6).transform;
		clouds.mountainsPrefabs = new[] { mountain("Cloud", prefabs, 0, 0, victim, 0, 0) };
		// Clouds are mountains with no person spots, and width 0 also leaves them without a
		// collider.
		clouds.mountainsPrefabs[0].victimLocations = new Transform[0];
		clouds.itemSpawnPoint = top.transform;
		clouds.initialSpawnPos = make("First cloud", t, 0, -2).transform;
		clouds.initialDecorationsNum = 3;
		level.decorationGenerators = new[] { clouds };

		// The plane lane is a template under Prefabs with its own spawner of obstacle-layer
		// planes; it is handed to the plane emitter.
		var lane = make<DynamicPlaneSpawner>("Plane lane", prefabs);
		lane.victimSpawnPoint = make("Top", lane.transform).transform;
		lane.bottomPoint = lane.basePoint = make("Bottom", lane.transform, 0, -1).transform;
		lane.planesSpawners = new[] { spawner("Planes", lane.transform, 0, mover("Plane", GameEngine.OBSTACLE_LAYER).gameObject, Direction.RIGHT) };
		var planes = make<PlaneSpecialEmiter>("Plane emitter", t);
		planes.planeSpawner = lane;
		var rockets = make<RocketSpawner>("Rocket emitter", t);
		// Parented to Camera bottom, this spawner sits one unit above it and keeps that offset
		// when the bottom moves. Rockets go LEFT, from x 10 to -10 relative to the spawner.
		rockets.spawner = spawner("Rockets", bottom.transform, 1, mover("Rocket", GameEngine.OBSTACLE_LAYER).gameObject, Direction.LEFT);
		level.specialsEmitters = new SpecialObstacleEmiter[] { planes, rockets };
		return level.gameObject;
	}

	/// <summary>
	/// Level 2's machinery, right of the goal pad: a swinging pump arm with its line and bucket, a
	/// blinking barrier, a steam vent, and a windmill that turns the other way after the first rescue.
	/// </summary>
	static void machinery(StarsLevel level)
	{
		Transform t = level.transform;
		// The Pump stands at (6, 1), and its Arm rotates about z between -30 and 30. The Tip, 1.5
		// along the arm's local x, is given to the line and the bucket as relativeTransform.
		var pump = make<Pump>("Pump", t, 6, 1);
		pump.toRotateTransform = make("Arm", pump.transform).transform;
		pump.minZRot = -30;
		pump.maxZRot = 30;
		Transform tip = make("Tip", pump.toRotateTransform, 1.5f, 0).transform;
		make<PumpLine>("Line", t, 7.5f, 0).relativeTransform = tip;
		make<PlaceObject>("Bucket", t).relativeTransform = tip;

		var barrier = make<GameObjectSwitcher>("Barrier switch", t, 4, 3);
		barrier.gameObj = make("Barrier", barrier.transform);
		// The barrier is a 0.2 by 2 obstacle in a child of the switch, stored as gameObj.
		box(barrier.gameObj, 0.2f, 2, GameEngine.OBSTACLE_LAYER);

		var vent = make<ParticleSwitcher>("Steam vent", t, 7, -3);
		vent.gameObject.AddComponent<AudioSource>();
		vent.particleSystem = make<ParticleSystem>("Steam", vent.transform, 0, 1);
		vent.particleAudio = clip("steam");
		vent.colliderObject = make("Steam cloud", vent.transform, 0, 1);
		// The steam's 0.6 by 2 obstacle box sits one unit above the vent, at the same offset as
		// the particles; switchTimeout is 2.
		box(vent.colliderObject, 0.6f, 2, GameEngine.OBSTACLE_LAYER);
		vent.switchTimeout = 2;

		var windmill = make<RotateRotor>("Windmill", t, 4, -2);
		make<ConstantLocalZ>("Blades", windmill.transform);
		var turn = make<RotorChangeDirectionAction>("Turn windmill", t);
		turn.rotor = windmill;
		turn.pointsForAction = 1;
		// The windmill turn is the level's only collected action.
		level.actions = new CollectedAction[] { turn };
	}
}
