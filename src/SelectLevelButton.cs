/*
 * One level button on the selection map. init labels it, hooks the press handler and sets its
 * locked state and stars. The animation methods replay earned stars and fade out the lock through
 * delayed panel show or hide coroutines. Presses go to the game engine as a level choice, or as a
 * locked sound when the level is locked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectLevelButton : MonoBehaviour {

	protected GameEngine gameEngine;

	public int buttonId;
	public GameObject unlockedObject;
	public GameObject lockedObject;
	public UIButton3D button;
	protected LevelType type;
	protected bool unlocked;

	public SpriteText buttonLabel;

	public TwoStateImage[] stars;


	protected UIPanel pan;

	public void init(GameEngine en, LevelType t, int id, bool un, int stars) {
		buttonId = id;
		// The label is one-based, so id 0 shows "1".
		buttonLabel.Text = "" + (id + 1);
		gameEngine = en;
		type = t;

		button.AddValueChangedDelegate(new EZValueChangedDelegate(onPressed));

		updateUnlockedState(un, stars);

		pan = GetComponent<UIPanel>();

	}

	public void setUnlocked() {
		unlocked = true;
		unlockedObject.SetActive(true);
		lockedObject.SetActive(false);
	}

	public void animateStars(float time) {
		var currTime = time;
		var subTime = 0.2f;
		// Each shown star is hidden, then brought back 0.2 s apart: with time 0.5, at 0.5, 0.7 and
		// 0.9 s.
		for (int j = 0; j < stars.Length; j++) {
			if (stars[j].isEnabled()) {
				stars[j].setEnabled(false);
				StartCoroutine(scheduledPanelShowHide(true, stars[j].enabledObject.GetComponent<UIPanel>(), currTime));
				currTime += subTime;
			}

		}
	}

	public void animateUnlocked(float time) {
		// Only unlocked buttons show the lock and then dismiss it after the delay.
		if (unlocked) {
			lockedObject.SetActive(true);
			var panel = lockedObject.GetComponent<UIPanel>();
			StartCoroutine(scheduledPanelShowHide(false, panel, time));
		}
	}

	IEnumerator scheduledPanelShowHide(bool show, UIPanel pan, float time) {
		yield return new WaitForSeconds(time);
		if (show) {
			if (!pan.gameObject.activeInHierarchy) {
				pan.gameObject.SetActive(true);
			}
			pan.BringIn();
		} else {
			pan.Dismiss();
		}
	}

	public void updateUnlockedState(bool un, int starsL) {
		unlocked = un;
		if (unlocked) {
			unlockedObject.SetActive(true);
			lockedObject.SetActive(false);
			for (int j = 0; j < stars.Length; j++) {
				// The first starsL stars light up: starsL 2 of 3 enables stars 0 and 1. A locked
				// button leaves its stars untouched.
				if (j < starsL) {
					stars[j].setEnabled(true);
				} else {
					stars[j].setEnabled(false);
				}
			}
		} else {
			unlockedObject.SetActive(false);
			lockedObject.SetActive(true);
		}
	}

	public void onPressed(IUIObject obj) {

		pan.BringIn();

		if (unlocked) {
			gameEngine.onLevelPressed(buttonId, type);
		} else {
			gameEngine.playLocked();
		}
	}

}
