/*
 * Builds and drives the level-select map. addButton instantiates buttons one by one, normal levels
 * first. handleNormalInited then records where expert buttons begin, and handleInitiationEnd sets
 * the scroll limits from the last button. After that, setChopper parents the chopper model under
 * the map and places the flying marker beside the current level. When a new level was reached, it
 * also plays star and unlock animations and flies the marker there. Dragging and focusing come
 * from ScrolledArea.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelsToSelect : ScrolledArea {

	public GameObject singleButtonPrefab;
	public Transform[] sides;
	protected int currentSideIndex;
	protected Vector3 currentPosition;
	protected Vector3 nextButtonDelta = new Vector3(0, 1, 0);

	protected Transform lastElement;
	protected float lastElementYMargin = 6.3f;


	public Transform mapChopperParent;
	protected GameObject currentChopper;
	public MoveLocal flyingObject;

	protected int listBackgroundLayer = 13;
	
	protected int backgroundMask;

	protected Vector3 placeChopperDelta = new Vector3(-0.4f, 0.4f, -0.5f);
	protected Vector3 placeChopperDeltaLeft = new Vector3(0.4f, 0.4f, -0.5f);

	protected int firstExpertButtonIndex;

	public Transform[] levelsPositions;
	protected List<SelectLevelButton> buttons;
	protected Vector3 prevPosition;

	protected float animateTimeout = 0.5f;

	protected override void init () {
		// Scale is applied before base.init, so ScrolledArea records initialPos after scaling.
		// destPosition is then synced to the current local position.
		setScale();
		base.init ();
		destPosition = scrolledObject.localPosition;

		backgroundMask = 1 << listBackgroundLayer;

		currentPosition = sides[currentSideIndex].position;
		buttons = new List<SelectLevelButton>();
	}


	protected void setScale() {
		// Scale grows with the aspect ratio: 1920x1080 gives an aspect of about 1.78 and a scale
		// of about 3.16, applied to x and y only.
		var aspectRatio = (float)Screen.width / Screen.height;
		Debug.Log("Aspect: " + aspectRatio);
		var scale = (16.0f / 9.0f) * aspectRatio;
		Debug.Log("Scale set: " + scale);
		scrolledObject.localScale = new Vector3(scale, scale, 1);
	}

	public void setChopper(GameObject chopper, int currentLevel, int destLevel) {
		flyingObject.setWatchLeft(false);

		currentChopper = chopper;
		currentChopper.transform.position = mapChopperParent.position;
		currentChopper.transform.parent = mapChopperParent;
		GameManager.SetLayerRecursively(currentChopper, GameEngine.UI_LAYER);

		// The marker faces left only when the next button lies left of the current one. On the
		// last button there is no next one, so it keeps the right-facing offset.
		var watchLeft = false;
		var deltaForLevel = placeChopperDelta;
		if (currentLevel < buttons.Count - 1) {
			if (buttons[currentLevel + 1].transform.localPosition.x < buttons[currentLevel].transform.localPosition.x) {
				watchLeft = true;
				deltaForLevel = placeChopperDeltaLeft;
			}
		}

		flyingObject.setWatchLeft(watchLeft);
		flyingObject.transform.localPosition = buttons[currentLevel].transform.localPosition + deltaForLevel;
	
		// The old level's stars replay at 0.5 s, the destination unlocks at 1.7 s and the marker
		// starts flying at 0.5 s. The flight reuses the current level's offset side.
		if (destLevel != currentLevel) {
			buttons[currentLevel].animateStars(animateTimeout);
			buttons[destLevel].animateUnlocked(animateTimeout + 1.2f);
			StartCoroutine(scheduledFlyTo(animateTimeout, buttons[destLevel].transform.localPosition + deltaForLevel));
		}
		focusOn(buttons[currentLevel].transform.localPosition);
	}

	public void animateTo(int destLevel) {
		var destPos = buttons[destLevel].transform.localPosition;
		Debug.Log("DP: " + destPos);
		// The offset side follows the flight direction. Moves of 0.2 units or less are skipped.
		var deltaForLevel = placeChopperDelta;
		if (destPos.x < flyingObject.transform.localPosition.x) {
			deltaForLevel = placeChopperDeltaLeft;
		}
		destPos += deltaForLevel;
		var dist = Vector3.Distance(destPos, flyingObject.transform.localPosition);
		Debug.Log("Distance " + dist + " " + destPos + " " + flyingObject.transform.localPosition);
		if (dist > 0.2f) {
			flyingObject.flyTo(destPos);
		}

	}

	IEnumerator scheduledFlyTo(float time, Vector3 destPosition) {
		yield return new WaitForSeconds(time);
		flyingObject.flyTo(destPosition);
	}

	public void addButton(GameEngine gameEngine, int number, LevelType type, bool unlocked, int stars) {
		var instance = (GameObject)Instantiate(singleButtonPrefab);
		// Buttons beyond levelsPositions stack 1.3 units above the previous one, so placement
		// depends on prevPosition from the earlier call.
		var posForButton = number < levelsPositions.Length ? levelsPositions[number].position : prevPosition + new Vector3(0, 1.3f, 0);
		instance.transform.position = posForButton;
		prevPosition = posForButton;
		instance.transform.parent = sides[currentSideIndex].parent;
		currentPosition += nextButtonDelta;
		// Parents cycle through sides in turn; with two sides, consecutive buttons alternate
		// parents.
		currentSideIndex = (currentSideIndex + 1) % sides.Length;
		var selectable = instance.GetComponent<SelectLevelButton>();
		selectable.init(gameEngine, type, number, unlocked, stars);
		buttons.Add(selectable);
	}

	public void updateStarsForButton(int number, LevelType type, bool unlocked, int stars) {
		// Expert buttons follow the normal ones in the list. With 20 normal levels, expert level 3
		// is button 23, which needs handleNormalInited to have run first.
		var index = type == LevelType.NORMAL ? number : number + firstExpertButtonIndex;
		buttons[index].updateUnlockedState(unlocked, stars);
	}

	public void enableNextLevel(int number, LevelType type) {
		var index = type == LevelType.NORMAL ? number : number + firstExpertButtonIndex;
		// Because expert buttons follow directly, the last normal level unlocks the first expert
		// one. The last button unlocks nothing.
		if (index < buttons.Count - 1) {
			buttons[index + 1].setUnlocked();
		}
	}

	public void handleNormalInited() {
		// Must run after the last normal button and before any expert one, and needs at least one
		// button.
		firstExpertButtonIndex = buttons.Count;
		var delta = new Vector3(0, 1, 0);
		var posForButton = new Vector3(scrolledObject.position.x, buttons[buttons.Count - 1].transform.position.y, buttons[buttons.Count - 1].transform.position.z) + delta;
		currentPosition = posForButton + 2 * delta;
	}

	public void handleInitiationEnd() {
		lastElement = buttons[buttons.Count - 1].transform;
		// Example: a last button 10 units above the scrolled object with a margin of 6.3 gives
		// minLocalY = maxLocalY - 3.7. A span of 6.3 or less leaves no room to scroll.
		maxLocalY = scrolledObject.localPosition.y;
		var span = lastElement.position.y - scrolledObject.position.y;
		if (span > lastElementYMargin) {
			minLocalY = maxLocalY - (span - lastElementYMargin);
		} else {
			minLocalY = scrolledObject.localPosition.y;
		}
	}

}
