/*
 * Drives the game's screens on request from other code. showPanel swaps the single current panel,
 * while overlays are brought in and dismissed directly and never touch currentPanel. Timed work
 * goes through schedule, a coroutine on this object, so it stops if the object is destroyed or
 * deactivated. Three version counters let a newer call cancel timed work left by an older one: the
 * title auto-hide, the star reveal and the money count-up. saveCurrentPanel and backupPrevPanel
 * let a caller return to the panel that was current before.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's screens. At most one panel is current: showing a screen dismisses the previous one.
/// Settings, shop, store, the level title, in-play results, tutorials and the race's back button are
/// overlays with their own hide calls. The AudioSource on this object plays the music.
/// </summary>
public class GUIController : MonoBehaviour {

	public UIPanel mainMenuPanel;
	public UIPanel selectModePanel;
	public UIPanel settingsPanel;
	public UIPanel inAppsPanel;
	public UIPanel inAppsProgressPanel;
	public UIPanel titlePanel;
	public UIPanel resultsPanel;
	public UIPanel levelFinishedPanel;
	public UIPanel lostPanel;
	public UIPanel endlessResultPanel;
	public UIPanel endMultiplayerPanel;
	public UIPanel connectingPanel;
	public UIPanel connectedPanel;
	public UIPanel connectionProblemPanel;
	public UIPanel waitingForConnectionPanel;
	public UIPanel interruptionPanel;
	public UIPanel waitingForConfirmationPanel;
	public UIPanel opponentRefusedPanel;
	public UIPanel countingPanel;
	public UIPanel backFromMultiplayerPanel;
	public UIPanel blackPanel;

	public LevelsToSelect levelsToSelect;
	public ShopPanel shopPanel;
	public TutorialPanel tutorialPanel;
	public BoostTutorialPanel boostTutorialPanel;

	public SpriteText moneyLabel;
	public SpriteText mapBestLabel;
	public SpriteText removeAdsLabel;
	public SpriteText progressLabel;
	public SpriteText[] priceLabels;
	public SpriteText[] descriptionLabels;
	public SpriteText titleLabel;
	public SpriteText hintLabel;
	public SpriteText pointsLabel;
	public SpriteText timeLabel;
	public SpriteText opponentPointsLabel;
	public SpriteText finishedTimeLabel;
	public SpriteText finishedBestLabel;
	public SpriteText rewardLabel;
	public SpriteText finishedMoneyLabel;
	public SpriteText lostTitleLabel;
	public SpriteText lostBestLabel;
	public SpriteText endlessPointsLabel;
	public SpriteText endlessBestLabel;
	public SpriteText endlessEarnedLabel;
	public SpriteText endlessMoneyLabel;
	public SpriteText winnerLabel;
	public SpriteText multiplayerTimeLabel;
	public SpriteText multiplayerBestLabel;
	public SpriteText connectingLabel;
	public SpriteText connectionLabel;
	public SpriteText opponentNameLabel;
	public SpriteText countLabel;

	public TwoStateImage musicImage;
	public TwoStateImage soundImage;
	public TwoStateImage[] titleStars;
	public TwoStateImage[] finishedStars;

	public GameObject buyButtons;
	public GameObject removeAdsButton;
	public GameObject notificationSign;
	public GameObject coins;
	public GameObject arrows;
	public GameObject nextButton;
	public GameObject videoButton;
	public GameObject highlight;

	/// <summary>
	/// Only showPanel sets this, so hideCurrentPanel never dismisses an overlay opened with
	/// BringIn.
	/// </summary>
	protected UIPanel currentPanel;
	/// <summary>
	/// Filled by saveCurrentPanel; backupPrevPanel shows it once and clears it, so a second call
	/// does nothing.
	/// </summary>
	protected UIPanel savedPanel;
	/// <summary>
	/// Star count from the last showLevelFinished, kept so showStarsImmediatelly can light them all
	/// at once.
	/// </summary>
	protected int earnedStars;
	/// <summary>
	/// Last total passed to showTotalMoney; the next animated count starts from here.
	/// </summary>
	protected int shownMoney;
	// Each schedule keeps the version it was made under and does nothing once a newer call bumped it.
	protected int titleVersion;
	protected int starsVersion;
	protected int moneyVersion;

	/// <summary>
	/// Dismisses the old panel before recording the new one, so showing the current panel again
	/// dismisses it and then brings it back in.
	/// </summary>
	protected void showPanel(UIPanel panel) {
		hideCurrentPanel();
		currentPanel = panel;
		panel.BringIn();
	}

	public void hideCurrentPanel() {
		if (currentPanel != null) {
			currentPanel.Dismiss();
			currentPanel = null;
		}
	}

	public bool hasCurrentPanel() {
		return currentPanel != null;
	}

	/// <summary>
	/// Stores the current panel without hiding it; if there is none it stores null, and
	/// backupPrevPanel then does nothing.
	/// </summary>
	public void saveCurrentPanel() {
		savedPanel = currentPanel;
	}

	public void backupPrevPanel() {
		if (savedPanel != null) {
			showPanel(savedPanel);
			savedPanel = null;
		}
	}

	/// <summary>
	/// Nothing cancels a scheduled action, so callers that need cancelling compare a version
	/// counter inside the action.
	/// </summary>
	protected void schedule(float seconds, Action action) {
		StartCoroutine(later(seconds, action));
	}

	/// <summary>
	/// WaitForSeconds counts scaled game time, so a changed Time.timeScale stretches or stops the
	/// delay.
	/// </summary>
	IEnumerator later(float seconds, Action action) {
		yield return new WaitForSeconds(seconds);
		action();
	}

	/// <summary>
	/// Turns on the first count images and turns off the rest. For example, count 2 over three
	/// images lights 0 and 1 and clears 2; 0 clears them all.
	/// </summary>
	protected void setStars(TwoStateImage[] images, int count) {
		for (int i = 0; i < images.Length; i++) {
			images[i].setEnabled(i < count);
		}
	}

	// Menus

	public void showMainMenu() {
		showPanel(mainMenuPanel);
	}

	/// <summary>
	/// The levels panel comes from levelsToSelect and becomes current like any other panel, then
	/// show fills the list.
	/// </summary>
	public void showLevelsSelectPanel(int bestResult) {
		mapBestLabel.Text = "ENDLESS BEST " + bestResult;
		showPanel(levelsToSelect.getPanel());
		levelsToSelect.show();
	}

	public void showSelectMode() {
		showPanel(selectModePanel);
	}

	/// <summary>
	/// An overlay: currentPanel stays as it was, so the screen beneath remains current.
	/// </summary>
	public void showSettings(bool music, bool sound) {
		updateSettings(music, sound);
		settingsPanel.BringIn();
	}

	public void updateSettings(bool music, bool sound) {
		musicImage.setEnabled(music);
		soundImage.setEnabled(sound);
	}

	public void hideSettings() {
		settingsPanel.Dismiss();
	}

	public void showShop() {
		shopPanel.show();
	}

	public void hideShop() {
		shopPanel.hide();
	}

	/// <summary>
	/// Animated, the label counts up from the last total in ten steps of 0.05 s.
	/// </summary>
	public void showTotalMoney(int money, bool animate) {
		// Bumping the version first stops any count still running, so two quick calls do not write
		// the label in turns.
		moneyVersion++;
		if (animate) {
			StartCoroutine(countMoney(shownMoney, money, moneyVersion));
		} else {
			moneyLabel.Text = "$" + money;
		}
		// Recorded in both branches so the next animated call counts from this value.
		shownMoney = money;
	}

	/// <summary>
	/// Integer steps: from 100 to 350, step i shows 100 + 250*i/10, so 125, 150 up to 350, and the
	/// tenth step lands on to exactly. The first value is written at once; each later one follows a
	/// 0.05 s wait. The loop ends early once moneyVersion has changed.
	/// </summary>
	IEnumerator countMoney(int from, int to, int version) {
		for (int i = 1; i <= 10 && version == moneyVersion; i++) {
			moneyLabel.Text = "$" + (from + (to - from) * i / 10);
			yield return new WaitForSeconds(0.05f);
		}
	}

	// Store

	public void showInApps() {
		inAppsPanel.BringIn();
	}

	public void hideInApps() {
		inAppsPanel.Dismiss();
	}

	/// <summary>
	/// The buy buttons follow store availability and the remove-ads button follows adsActive, each
	/// set on its own.
	/// </summary>
	public void showInAppsButtons(bool available, bool adsActive) {
		buyButtons.SetActive(available);
		removeAdsButton.SetActive(adsActive);
	}

	/// <summary>
	/// Walks prices, so descriptions and both label arrays need at least as many entries; any
	/// labels past that keep their old text.
	/// </summary>
	public void showProductPrices(string[] prices, string[] descriptions) {
		for (int i = 0; i < prices.Length; i++) {
			priceLabels[i].Text = prices[i];
			descriptionLabels[i].Text = descriptions[i];
		}
	}

	/// <summary>
	/// The text is set even when hiding, so the label keeps it until the next call.
	/// </summary>
	public void showInAppsProgress(bool show, string text) {
		progressLabel.Text = text;
		if (show) {
			inAppsProgressPanel.BringIn();
		} else {
			inAppsProgressPanel.Dismiss();
		}
	}

	/// <summary>
	/// Not versioned: a delayed call still fires after any later direct call.
	/// </summary>
	public void scheduledShowProgress(bool show, string text, float seconds) {
		schedule(seconds, () => showInAppsProgress(show, text));
	}

	public void hideRemoveAds(string message, bool showButton) {
		removeAdsLabel.Text = message;
		removeAdsButton.SetActive(showButton);
	}

	// In a level

	public void showLevelTitle(string title, int seconds, int stars, string hint, bool showCoins) {
		// The title stays up for the given seconds unless another title replaces it first.
		titleLabel.Text = title;
		hintLabel.Text = hint;
		setStars(titleStars, stars);
		coins.SetActive(showCoins);
		titlePanel.BringIn();
		// Each call takes a new version. For example, title A shown at 0 s for 3 s and title B at
		// 1 s for 5 s: A's timer fires at 3 s, finds version 2 instead of 1 and leaves B up until
		// 6 s.
		int version = ++titleVersion;
		schedule(seconds, () => {
			if (version == titleVersion) {
				hideMessage();
			}
		});
	}

	/// <summary>
	/// Does not bump titleVersion, so a pending title timer still calls Dismiss again when it
	/// fires, unless a newer title has been shown.
	/// </summary>
	public void hideMessage() {
		titlePanel.Dismiss();
	}

	/// <summary>
	/// The arrows are turned back on with every call, undoing any earlier hideArrows.
	/// </summary>
	public void showResults(bool points, bool time, bool multiplayer) {
		pointsLabel.gameObject.SetActive(points);
		timeLabel.gameObject.SetActive(time);
		opponentPointsLabel.gameObject.SetActive(multiplayer);
		arrows.SetActive(true);
		resultsPanel.BringIn();
	}

	public void hideResults() {
		resultsPanel.Dismiss();
	}

	/// <summary>
	/// Joined with a colon: "12" and "05" give 12:05. Any zero padding is left to the caller.
	/// </summary>
	public void setTimeLabel(string seconds, string hundredths) {
		timeLabel.Text = seconds + ":" + hundredths;
	}

	public void setPointsLabel(string text) {
		pointsLabel.Text = text;
	}

	public void setOpponentPoints(string text) {
		opponentPointsLabel.Text = text;
	}

	public void hideArrows() {
		arrows.SetActive(false);
	}

	/// <summary>
	/// The tutorial panels keep their own shown state, apart from currentPanel.
	/// </summary>
	public void showTutorial() {
		tutorialPanel.showTutorial();
	}

	public void hideTutorial() {
		tutorialPanel.hideTutorial();
	}

	public bool isTutorialShown() {
		return tutorialPanel.isShown();
	}

	public void showBoostTutorial() {
		boostTutorialPanel.showTutorial();
	}

	public void hideBoostTutorial() {
		boostTutorialPanel.hideTutorial();
	}

	public bool isBoostTutorialShown() {
		return boostTutorialPanel.isShown();
	}

	/// <summary>
	/// The highlight is reparented before it is placed, and position is in world space, so the new
	/// parent does not shift it. It is moved even when show is false.
	/// </summary>
	public void showHiglight(Vector3 position, Transform parent, bool show) {
		highlight.transform.parent = parent;
		highlight.transform.position = position;
		highlight.SetActive(show);
	}

	/// <summary>
	/// Not versioned: with overlapping calls the earlier timer can dismiss the black panel before
	/// the later call's time is up.
	/// </summary>
	public void showAndHideBlack(float seconds) {
		blackPanel.BringIn();
		schedule(seconds, blackPanel.Dismiss);
	}

	// Results

	/// <summary>
	/// money is the balance before the reward; the earned stars appear one by one, 0.4 s apart.
	/// </summary>
	public void showLevelFinished(string time, string best, int stars, int money, int reward) {
		// money is the balance before the reward. For example, 200 and a reward of 50 show TOTAL
		// $250. Nothing is stored here.
		finishedTimeLabel.Text = "TIME " + time;
		finishedBestLabel.Text = "BEST " + best;
		rewardLabel.Text = "REWARD $" + reward;
		finishedMoneyLabel.Text = "TOTAL $" + (money + reward);
		earnedStars = stars;
		// All stars start off; the timers below light them.
		setStars(finishedStars, 0);
		showPanel(levelFinishedPanel);
		// Star i lights after 0.4*(i+1) s, so three stars appear at 0.4, 0.8 and 1.2 s. A later
		// call, or showStarsImmediatelly, bumps starsVersion and drops the timers still waiting.
		int version = ++starsVersion;
		for (int i = 0; i < stars; i++) {
			// A fresh local in each pass, so each lambda captures its own star rather than the
			// shared loop variable.
			TwoStateImage star = finishedStars[i];
			schedule(0.4f * (i + 1), () => {
				if (version == starsVersion) {
					star.setEnabled(true);
				}
			});
		}
	}

	/// <summary>
	/// Cancels the pending reveal timers, then lights all the earnedStars saved by
	/// showLevelFinished at once.
	/// </summary>
	public void showStarsImmediatelly() {
		starsVersion++;
		setStars(finishedStars, earnedStars);
	}

	public void showLostPanel(string bestTime, bool nextAvailable, bool proposeVideo, string title) {
		lostTitleLabel.Text = title;
		lostBestLabel.Text = "BEST " + bestTime;
		nextButton.SetActive(nextAvailable);
		videoButton.SetActive(proposeVideo);
		showPanel(lostPanel);
	}

	/// <summary>
	/// Shows the total as money plus earned, in the same way as showLevelFinished.
	/// </summary>
	public void showEndlessResult(int points, int best, int money, int earned) {
		endlessPointsLabel.Text = "POINTS " + points;
		endlessBestLabel.Text = "BEST " + best;
		endlessEarnedLabel.Text = "EARNED $" + earned;
		endlessMoneyLabel.Text = "TOTAL $" + (money + earned);
		showPanel(endlessResultPanel);
	}

	public void showEndMultiplayer(bool opponentFinished, string time, string best) {
		// true means the opponent finished first.
		winnerLabel.Text = opponentFinished ? "OPPONENT WON" : "YOU WON!";
		multiplayerTimeLabel.Text = "TIME " + time;
		multiplayerBestLabel.Text = "BEST " + best;
		showPanel(endMultiplayerPanel);
	}

	// Online race

	public void showConnectingMultiplayerPanel(bool signingIn) {
		connectingLabel.Text = signingIn ? "SIGNING IN..." : "LOOKING FOR AN OPPONENT...";
		showPanel(connectingPanel);
	}

	public void showMultiplayerConnected() {
		showPanel(connectedPanel);
	}

	public void showMultiplayerConnectionProblem() {
		showPanel(connectionProblemPanel);
	}

	/// <summary>
	/// Resets the text, which setConnectionMessage can replace while this panel stays current.
	/// </summary>
	public void showWaitingForConnection() {
		connectionLabel.Text = "WAITING FOR AN OPPONENT...";
		showPanel(waitingForConnectionPanel);
	}

	public void setConnectionMessage(string message) {
		connectionLabel.Text = message;
	}

	public void showMultiplayerInteruptionPanel(string opponentName) {
		opponentNameLabel.Text = opponentName + " WANTS TO RACE YOU";
		showPanel(interruptionPanel);
	}

	public void showWaitingForOpponentConfirmation() {
		showPanel(waitingForConfirmationPanel);
	}

	public void showOpponentRefused() {
		showPanel(opponentRefusedPanel);
	}

	public void showCountingPanel(string text) {
		countLabel.Text = text;
		showPanel(countingPanel);
	}

	/// <summary>
	/// Changes only the text, for the ticks after showCountingPanel has made the panel current.
	/// </summary>
	public void showCount(string text) {
		countLabel.Text = text;
	}

	/// <summary>
	/// An overlay: the race screen beneath stays current.
	/// </summary>
	public void showBackFromMultiplayer() {
		backFromMultiplayerPanel.BringIn();
	}

	public void hideBackFromMultiplayer() {
		backFromMultiplayerPanel.Dismiss();
	}

	public void showNotificationSigns(bool show) {
		notificationSign.SetActive(show);
	}
}
