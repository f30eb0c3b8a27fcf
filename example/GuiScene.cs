/*
 * Creates every GUI object in code and assigns it to GUIController or GameEngine fields, giving
 * the engine the references a scene would hold. panel() makes each panel inactive, label() makes
 * each text and button() makes each button. A button's touch handler finds the GameEngine when
 * touched and sends it a message named after the button. The level map and the shop are
 * ScrolledAreas: all their fields are set before their objects are switched on, and a coroutine on
 * the GUI object hides them one frame later. Objects under the inactive Prefabs node stay inactive
 * in the hierarchy.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Builds the scene's GUI objects, blank, and wires them into the engine: the GUIController with its
/// panels (inactive until shown), the chapter map with its level button prefab (under an inactive
/// "Prefabs"), the shop with a ChopperCircle per chopper, the tutorials, tap-to-play, the highlight
/// marker and the black cover. Each button is an object named after the GameEngine method it sends;
/// a shop circle's button selects its chopper, and its locked overlay's buys it.
/// </summary>
public static class GuiScene {

	/// <summary>
	/// Returns the controller, which is also stored in engine.guiController. choppers sets how many
	/// ChopperCircles the shop gets, indexed 0 to choppers - 1; zero gives the shop none.
	/// </summary>
	public static GUIController build(GameEngine engine, int choppers) {
		GUIController gui = engine.guiController = new GameObject("GUI").AddComponent<GUIController>();
		gui.gameObject.AddComponent<AudioSource>();
		Transform root = gui.transform;
		// Anything parented here is inactive in the hierarchy, so the level button template built
		// below never runs Awake or Update where it stands.
		Transform prefabs = node(root, "Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		gui.moneyLabel = label(root, "Money");
		gui.highlight = node(root, "Highlight");
		gui.highlight.SetActive(false);

		// panel() returns the Transform that children are added to and writes the UIPanel straight
		// into the controller field through the out argument; p is reused for each panel in turn.
		Transform p = panel(root, "MainMenu", out gui.mainMenuPanel);
		// Each name is both the child object's name and the message sent to the GameEngine object
		// on touch. Renaming one here without a matching engine method leaves that touch with no
		// receiver.
		buttons(p, "playChapters", "playEndless", "playMultiplayer", "showSettings", "showShop", "getMoreMoney", "showAchievements", "showEndlessLeaderboard", "openInbox");
		engine.tapToPlay = label(p, "TapToPlay", "TAP TO PLAY").gameObject;
		gui.removeAdsButton = button(p, "removeAds");
		gui.removeAdsLabel = label(p, "RemoveAdsMessage");
		gui.notificationSign = label(p, "InboxSign", "NEW INVITATION").gameObject;
		gui.notificationSign.SetActive(false);

		p = panel(root, "SelectMode", out gui.selectModePanel);
		buttons(p, "playChapters", "playEndless", "playMultiplayer");

		p = panel(root, "Settings", out gui.settingsPanel);
		// The shown image is the button that switches it the other way.
		gui.musicImage = image(p, "Music", button(null, "switchMusicOff"), button(null, "switchMusicOn"));
		gui.soundImage = image(p, "Sound", button(null, "switchSoundOff"), button(null, "switchSoundOn"));
		buttons(p, "confirmSettings", "hideSettings", "restoreTransactions");

		p = panel(root, "InApps", out gui.inAppsPanel);
		gui.buyButtons = node(p, "BuyButtons");
		buttons(gui.buyButtons.transform, "product1", "product2", "product3");
		gui.priceLabels = new SpriteText[3];
		gui.descriptionLabels = new SpriteText[3];
		// Labels are numbered from 1 to match product1 to product3: i = 0 gives Price1 and
		// Description1, stored at index 0 of each array.
		for (int i = 0; i < 3; i++) {
			gui.priceLabels[i] = label(p, "Price" + (i + 1));
			gui.descriptionLabels[i] = label(p, "Description" + (i + 1));
		}
		buttons(p, "watchVideo", "backFromInApps");

		p = panel(root, "InAppsProgress", out gui.inAppsProgressPanel);
		gui.progressLabel = label(p, "Message");

		p = panel(root, "Title", out gui.titlePanel);
		gui.titleLabel = label(p, "Title");
		gui.hintLabel = label(p, "Hint");
		// stars() makes a fresh set of three star images, so the title panel and the
		// level-finished panel each get their own.
		gui.titleStars = stars(p);
		gui.coins = node(p, "Coins");

		p = panel(root, "Results", out gui.resultsPanel);
		gui.pointsLabel = label(p, "Points");
		gui.timeLabel = label(p, "Time");
		gui.opponentPointsLabel = label(p, "OpponentPoints");
		gui.arrows = node(p, "Arrows");

		p = panel(root, "LevelFinished", out gui.levelFinishedPanel);
		label(p, "Header", "LEVEL COMPLETED");
		gui.finishedTimeLabel = label(p, "Time");
		gui.finishedBestLabel = label(p, "Best");
		gui.rewardLabel = label(p, "Reward");
		gui.finishedMoneyLabel = label(p, "Total");
		gui.finishedStars = stars(p);
		buttons(p, "playNext", "playAgain", "backToMainMenu", "shareChaptersResult", "showCurrentLeaderboard");

		p = panel(root, "Lost", out gui.lostPanel);
		label(p, "Header", "LEVEL FAILED");
		gui.lostTitleLabel = label(p, "LevelTitle");
		gui.lostBestLabel = label(p, "Best");
		buttons(p, "playAgain", "backToMainMenu");
		// Unlike the Lost panel's other buttons, playNext and watchToSkip are kept in controller
		// fields; the others are reachable only through the hierarchy.
		gui.nextButton = button(p, "playNext");
		gui.videoButton = button(p, "watchToSkip");

		p = panel(root, "EndlessResult", out gui.endlessResultPanel);
		label(p, "Header", "GAME OVER");
		gui.endlessPointsLabel = label(p, "Points");
		gui.endlessBestLabel = label(p, "Best");
		gui.endlessEarnedLabel = label(p, "Earned");
		gui.endlessMoneyLabel = label(p, "Total");
		buttons(p, "playAgain", "backToMainMenu", "shareEndlessResult", "showEndlessLeaderboard");

		p = panel(root, "EndMultiplayer", out gui.endMultiplayerPanel);
		gui.winnerLabel = label(p, "Winner");
		gui.multiplayerTimeLabel = label(p, "Time");
		gui.multiplayerBestLabel = label(p, "Best");
		buttons(p, "backFromMultiplayer");

		p = panel(root, "Connecting", out gui.connectingPanel);
		gui.connectingLabel = label(p, "Message");
		buttons(p, "backFromMultiplayer");

		p = panel(root, "Connected", out gui.connectedPanel);
		label(p, "Header", "SIGNED IN");
		buttons(p, "findOpponent", "quickRace", "openInbox", "backFromMultiplayer");

		p = panel(root, "ConnectionProblem", out gui.connectionProblemPanel);
		label(p, "Header", "CONNECTION PROBLEM");
		buttons(p, "playMultiplayer", "backFromMultiplayer");

		p = panel(root, "WaitingForConnection", out gui.waitingForConnectionPanel);
		gui.connectionLabel = label(p, "Message");
		buttons(p, "backFromMultiplayer");

		p = panel(root, "Interruption", out gui.interruptionPanel);
		gui.opponentNameLabel = label(p, "Message");
		buttons(p, "confirmMultiplayer", "refuseMultiplayer");

		p = panel(root, "WaitingForConfirmation", out gui.waitingForConfirmationPanel);
		label(p, "Header", "WAITING FOR THE OPPONENT TO CONFIRM");
		buttons(p, "backFromConfirmToGame");

		p = panel(root, "OpponentRefused", out gui.opponentRefusedPanel);
		label(p, "Header", "OPPONENT REFUSED");
		buttons(p, "backFromConfirmToGame");

		p = panel(root, "Counting", out gui.countingPanel);
		gui.countLabel = label(p, "Count");

		p = panel(root, "BackFromMultiplayer", out gui.backFromMultiplayerPanel);
		buttons(p, "backFromMultiplayer");

		// The black cover has no children; only its UIPanel is kept.
		panel(root, "Black", out gui.blackPanel);

		// The discard drops this UIPanel. The handle that is kept is the LevelsToSelect, which is
		// also given to the engine as levelsSelectHandler.
		p = panel(root, "LevelsSelect", out _);
		LevelsToSelect levels = gui.levelsToSelect = engine.levelsSelectHandler = p.gameObject.AddComponent<LevelsToSelect>();
		levels.scrolledObject = node(p, "Map").transform;
		// Both side markers are children of the map, so they move whenever the map's transform
		// moves.
		levels.sides = new Transform[] { node(levels.scrolledObject, "LeftSide").transform, node(levels.scrolledObject, "RightSide").transform };
		// The chain is Map, then FlyingChopper with its MoveLocal, then MapChopper, whose
		// Transform becomes mapChopperParent.
		levels.flyingObject = add<MoveLocal>(levels.scrolledObject, "FlyingChopper");
		levels.mapChopperParent = add<MapChopper>(levels.flyingObject.transform, "MapChopper").transform;
		// The template is built under the inactive Prefabs node, so this object itself never
		// wakes.
		levels.singleButtonPrefab = levelButton(prefabs);
		gui.mapBestLabel = label(p, "EndlessBest");
		buttons(p, "backFromLevelSelect");

		p = panel(root, "Shop", out _);
		gui.shopPanel = p.gameObject.AddComponent<ShopPanel>();
		gui.shopPanel.scrolledObject = node(p, "Choppers").transform;
		buttons(p, "backFromShopToMain", "getMoreMoney");
		// One circle per chopper: with choppers = 3, Circle0 to Circle2 get chopperIndex 0 to 2.
		for (int i = 0; i < choppers; i++) {
			ChopperCircle circle = add<ChopperCircle>(gui.shopPanel.scrolledObject, "Circle" + i);
			circle.chopperIndex = i;
			circle.circleActive = node(circle.transform, "Active");
			circle.circleDisabled = node(circle.transform, "Disabled");
			// A touch on the circle selects its chopper; while it is locked, the overlay covers it
			// with a button that buys it.
			circle.gameObject.AddComponent<UIButton3D>().AddValueChangedDelegate(ui => circle.selectChopper());
			// circle is declared inside the loop, so each lambda captures its own circle and not
			// the last one built.
			circle.circleDisabled.AddComponent<UIButton3D>().AddValueChangedDelegate(ui => circle.buyChopper());
		}
		// ScrolledArea.Awake needs the fields above, and a scene runs Awake only on active objects:
		// the map and the shop are active through the load and dismissed on the first frame.
		levels.gameObject.SetActive(true);
		gui.shopPanel.gameObject.SetActive(true);
		// The coroutine runs on the GUI object, which is active. It waits one frame and then calls
		// hide() on the map and then on the shop.
		gui.StartCoroutine(dismissOnFirstFrame(levels, gui.shopPanel));

		// The UIPanel is also kept as a local here, because it is handed to the TutorialPanel.
		p = panel(root, "Tutorial", out UIPanel tutorialPanel);
		TutorialPanel tutorial = gui.tutorialPanel = p.gameObject.AddComponent<TutorialPanel>();
		tutorial.panel = tutorialPanel;
		tutorial.leftHand = image(p, "LeftHand");
		tutorial.rightHand = image(p, "RightHand");
		Transform path = node(p, "Path").transform;
		// Four points one unit from the Path node, in the order left, top, right, bottom. They are
		// set as local positions below and used with bezier switched on.
		Vector3[] points = { new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0) };
		tutorial.movingObject = add<PathMovingObject>(p, "Mover");
		tutorial.movingObject.bezier = true;
		tutorial.movingObject.path = new Transform[points.Length];
		for (int i = 0; i < points.Length; i++) {
			tutorial.movingObject.path[i] = node(path, "Point" + i).transform;
			tutorial.movingObject.path[i].localPosition = points[i];
		}
		AnimatedHands hands = add<AnimatedHands>(p, "Hands");
		// Index 0 is LeftWave and 1 is RightWave, the order that AnimateNumber's LEFT and RIGHT
		// use.
		hands.anims = new Animator[] { add<Animator>(hands.transform, "LeftWave"), add<Animator>(hands.transform, "RightWave") };

		p = panel(root, "BoostTutorial", out UIPanel boostPanel);
		BoostTutorialPanel boost = gui.boostTutorialPanel = p.gameObject.AddComponent<BoostTutorialPanel>();
		boost.panel = boostPanel;
		boost.leftHand = image(p, "LeftHand");
		boost.rightHand = image(p, "RightHand");
		// A nested panel that starts inactive inside the boost tutorial. Its UIPanel goes to
		// boost.boost and its Transform is not needed.
		panel(p, "Boost", out boost.boost);
		return gui;
	}

	/// <summary>
	/// Builds the level button template: a UIPanel on the root, the button, a Number label, and
	/// Unlocked and Locked children. The three stars go under Unlocked, so they are hidden whenever
	/// Unlocked is inactive.
	/// </summary>
	static GameObject levelButton(Transform prefabs) {
		GameObject b = node(prefabs, "LevelButton");
		b.AddComponent<UIPanel>();
		SelectLevelButton select = b.AddComponent<SelectLevelButton>();
		select.button = b.AddComponent<UIButton3D>();
		select.buttonLabel = label(b.transform, "Number");
		select.unlockedObject = node(b.transform, "Unlocked");
		select.lockedObject = node(b.transform, "Locked");
		select.lockedObject.AddComponent<UIPanel>();
		select.stars = stars(select.unlockedObject.transform);
		foreach (TwoStateImage star in select.stars) {
			star.enabledObject.AddComponent<UIPanel>();
		}
		return b;
	}

	/// <summary>
	/// yield return null resumes on the next frame, after which every area passed in is hidden;
	/// params lets the caller pass any number of areas.
	/// </summary>
	static IEnumerator dismissOnFirstFrame(params ScrolledArea[] areas) {
		yield return null;
		foreach (ScrolledArea area in areas) {
			area.hide();
		}
	}

	/// <summary>
	/// The object is created at the world origin and then parented. Unity keeps the world position
	/// when the parent is set, and a null parent leaves the object at the scene root.
	/// </summary>
	static GameObject node(Transform parent, string name) {
		GameObject o = new GameObject(name);
		o.transform.parent = parent;
		return o;
	}

	static T add<T>(Transform parent, string name) where T : Component {
		return node(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// The object is switched off before the UIPanel is added, so the component does not wake now;
	/// it wakes the first time the panel is activated.
	/// </summary>
	static Transform panel(Transform parent, string name, out UIPanel panel) {
		GameObject o = node(parent, name);
		o.SetActive(false);
		panel = o.AddComponent<UIPanel>();
		return o.transform;
	}

	static SpriteText label(Transform parent, string name, string text = "") {
		SpriteText l = add<SpriteText>(parent, name);
		l.Text = text;
		return l;
	}

	static GameObject button(Transform parent, string method) {
		GameObject o = node(parent, method);
		// method is a parameter, so each handler keeps its own name. The engine is looked up on
		// every touch, not when the button is built, and SendMessage calls the method of that name
		// on the components of the engine's GameObject.
		o.AddComponent<UIButton3D>().AddValueChangedDelegate(ui => GameEngine.getInstance().gameObject.SendMessage(method));
		return o;
	}

	static void buttons(Transform parent, params string[] methods) {
		foreach (string method in methods) {
			button(parent, method);
		}
	}

	static TwoStateImage image(Transform parent, string name) {
		// Makes two new root objects, On and Off, which the overload below moves under the image.
		return image(parent, name, node(null, "On"), node(null, "Off"));
	}

	/// <summary>
	/// on and off can be made anywhere, such as the settings buttons built with a null parent.
	/// Setting their parent here moves them under the image.
	/// </summary>
	static TwoStateImage image(Transform parent, string name, GameObject on, GameObject off) {
		TwoStateImage img = add<TwoStateImage>(parent, name);
		img.enabledObject = on;
		img.disabledObject = off;
		on.transform.parent = img.transform;
		off.transform.parent = img.transform;
		return img;
	}

	/// <summary>
	/// Always three images, named Star1 to Star3, each given setEnabled(false) before it is
	/// returned.
	/// </summary>
	static TwoStateImage[] stars(Transform parent) {
		TwoStateImage[] images = new TwoStateImage[3];
		for (int i = 0; i < images.Length; i++) {
			images[i] = image(parent, "Star" + (i + 1));
			images[i].setEnabled(false);
		}
		return images;
	}
}
