/*
 * Keeps the chosen mode and level in memory, and every lasting value in PlayerPrefs under string
 * keys, with each write followed by PlayerPrefs.Save. The game type decides which level prefab is
 * used and which leaderboard a time goes to. Purchases, ads and scores are handed on to
 * inAppsManager, the adNetworks entries, LeaderboardsAccessor and socialHandler. Other code
 * reaches the one instance through getGameManager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's state, progress (kept in PlayerPrefs) and services: in-app purchases, ads,
/// leaderboards and sharing.
/// </summary>
public class GameManager : MonoBehaviour {

	public GameObject[] levels;
	public int currentLevelIndex;
	public GameObject endlessLevel;
	public GameObject multiplayerLevel;

	public GameObject[] choppers;
	public GameObject[] firstPlayerChoppers;
	public GameObject[] secondPlayerChoppers;
	public GameObject landingPrefab;

	public EigInAppsManager inAppsManager;
	public SocialHandler socialHandler;
	public AdvertisingNetwork[] adNetworks;

	public string endlessLeaderboard;
	public bool adsActive = true;

	protected GameType gameType;
	protected LevelType currentLevelType;

	protected static GameManager instance;

	/// <summary>
	/// Works before any Start: finds the scene object when nothing (or a destroyed one) is cached.
	/// </summary>
	public static GameManager getGameManager() {
		if (instance == null) {
			// Needs an active object named exactly GameManager in the scene; otherwise Find
			// returns null and GetComponent throws.
			instance = GameObject.Find("GameManager").GetComponent<GameManager>();
		}
		return instance;
	}

	void Awake() {
		// Ads default to on; only a stored 0, written by removeAds, turns them off.
		adsActive = PlayerPrefs.GetInt("adsActive", 1) == 1;
	}

	void Start() {
		LeaderboardsAccessor.authenticate();
	}

	/// <summary>
	/// Saving right after each set puts the value on disk without waiting for the application to
	/// quit.
	/// </summary>
	protected void saveInt(string key, int val) {
		PlayerPrefs.SetInt(key, val);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Depth first: sets obj and then each child's whole subtree. Enumerating a Transform gives
	/// only its direct children, which is why the method recurses.
	/// </summary>
	public static void SetLayerRecursively(GameObject obj, int layer) {
		obj.layer = layer;
		foreach (Transform child in obj.transform) {
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	// Levels and game mode

	public void setCurrentLevel(int index, LevelType type) {
		currentLevelIndex = index;
		currentLevelType = type;
	}

	public int getCurrentLevelIndex() {
		return currentLevelIndex;
	}

	public LevelType getCurrentLevelType() {
		return currentLevelType;
	}

	public bool isChapter() {
		return gameType == GameType.CHAPTER;
	}

	public void setGameMode(GameType type) {
		gameType = type;
	}

	public void setEndless() {
		gameType = GameType.ENDLESS;
	}

	/// <summary>
	/// Stops at the last index: with five levels, index 4 returns false and stays 4.
	/// </summary>
	public bool setNextChapter() {
		if (currentLevelIndex < levels.Length - 1) {
			currentLevelIndex++;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Endless and race modes ignore currentLevelIndex; only chapter mode indexes levels.
	/// </summary>
	public GameObject getCurrentLevelPrefab() {
		if (gameType == GameType.ENDLESS) {
			return endlessLevel;
		}
		if (gameType == GameType.MULTIPLAYER) {
			return multiplayerLevel;
		}
		return levels[currentLevelIndex];
	}

	// Progress

	/// <summary>
	/// -1 for a level never completed; a skipped level has 0.
	/// </summary>
	public int getStarsForLevel(int index) {
		return PlayerPrefs.GetInt("stars_" + index, -1);
	}

	/// <summary>
	/// Saves only an improvement. A stored 2 and a new 1 keep 2 and return false, while a first
	/// completion with 0 stars beats the -1 default and is saved.
	/// </summary>
	public bool setCurrentLevelCompleted(int stars) {
		if (stars > getStarsForLevel(currentLevelIndex)) {
			saveInt("stars_" + currentLevelIndex, stars);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A level opens once the one before it has any stored value, even 0; type is not read. stars
	/// receives this level's own value, -1 if never completed.
	/// </summary>
	public bool isLevelUnlocked(int index, LevelType type, out int stars) {
		stars = getStarsForLevel(index);
		return index == 0 || getStarsForLevel(index - 1) >= 0;
	}

	/// <summary>
	/// An unplayed level reads -1, which is below 3, so it fails this check as well.
	/// </summary>
	public bool allFinishedWith3Stars() {
		for (int i = 0; i < levels.Length; i++) {
			if (getStarsForLevel(i) < 3) {
				return false;
			}
		}
		return true;
	}

	public float getBestTimeForKey(string key) {
		return PlayerPrefs.GetFloat("time_" + key, -1);
	}

	/// <summary>
	/// Overwrites without comparing; keeping only the best time is up to the caller.
	/// </summary>
	public void setBestTimeForKey(string key, float time) {
		PlayerPrefs.SetFloat("time_" + key, time);
		PlayerPrefs.Save();
	}

	public int getBestResult() {
		return PlayerPrefs.GetInt("endlessBest", 0);
	}

	/// <summary>
	/// Stores and submits without comparing with the old best.
	/// </summary>
	public void setBestResult(int res) {
		saveInt("endlessBest", res);
		LeaderboardsAccessor.submitScore(endlessLeaderboard, res);
	}

	/// <summary>
	/// Returns the new count, 1 on the first win.
	/// </summary>
	public int increaseMultiplayerWins() {
		int wins = PlayerPrefs.GetInt("multiplayerWins", 0) + 1;
		saveInt("multiplayerWins", wins);
		return wins;
	}

	public bool wasBoostTutorialShown() {
		return PlayerPrefs.GetInt("boostTutorialShown", 0) == 1;
	}

	public void setBoostTutorialShown() {
		saveInt("boostTutorialShown", 1);
	}

	public bool isPlayingMusic() {
		return PlayerPrefs.GetInt("music", 1) == 1;
	}

	public bool isPlayingSound() {
		return PlayerPrefs.GetInt("sound", 1) == 1;
	}

	/// <summary>
	/// music is set without saving; saveInt for sound then saves both.
	/// </summary>
	public void setMusicAndSound(bool music, bool sound) {
		PlayerPrefs.SetInt("music", music ? 1 : 0);
		saveInt("sound", sound ? 1 : 0);
	}

	// Money and choppers

	public int getCurrentMoney() {
		return PlayerPrefs.GetInt("money", 0);
	}

	/// <summary>
	/// A negative val subtracts, as handleBuyChopper does; nothing keeps the balance at zero or
	/// above.
	/// </summary>
	public void increaseMoney(int val) {
		saveInt("money", getCurrentMoney() + val);
	}

	public bool isChopperUnlocked(int index) {
		return index == 0 || PlayerPrefs.GetInt("chopper_" + index, 0) == 1;
	}

	protected int getChopperPrice(int index) {
		return choppers[index].GetComponent<Chopper>().price;
	}

	public bool canBuyChopper(int index) {
		return !isChopperUnlocked(index) && getCurrentMoney() >= getChopperPrice(index);
	}

	/// <summary>
	/// Checks neither ownership nor balance; canBuyChopper holds that test.
	/// </summary>
	public void handleBuyChopper(int index) {
		increaseMoney(-getChopperPrice(index));
		saveInt("chopper_" + index, 1);
	}

	public bool ownsAllChoppers() {
		for (int i = 0; i < choppers.Length; i++) {
			if (!isChopperUnlocked(i)) {
				return false;
			}
		}
		return true;
	}

	public void setCurrentChopperIndex(int index) {
		saveInt("currentChopper", index);
	}

	public GameObject getCurrentChopperPrefab() {
		return choppers[PlayerPrefs.GetInt("currentChopper", 0)];
	}

	/// <summary>
	/// Player 0 races the first colour, player 1 the second.
	/// </summary>
	public GameObject getMultiplayerChopperPrefab(int player, int index) {
		// Any player other than 0 gets the second array.
		return player == 0 ? firstPlayerChoppers[index] : secondPlayerChoppers[index];
	}

	public GameObject getCurrentLandingPrefab() {
		return landingPrefab;
	}

	// In-app purchases: coins and ad removal come only through the store's success callbacks.

	public void initInApps(OnActionDone onReady) {
		inAppsManager.initInApps(onReady);
	}

	public bool inAppsAvailable() {
		return inAppsManager.arePurchasesSupported() && inAppsManager.arePurchasesReady();
	}

	public List<ProductToBuy> getProducts() {
		return inAppsManager.downloadedProducts;
	}

	public void purchaseProduct(int index, OnMoneyPurchased onSuccess, OnActionDone onFailure) {
		// The index is cast straight to InAppProduct, so it follows that enum's order: 0 is
		// REMOVE_ADS.
		inAppsManager.purchaseProduct((InAppProduct)index, onSuccess, onFailure);
	}

	public void restoreTransactions(OnActionDone successR, OnMoneyPurchased purchSuc, OnActionDone purchFail, OnActionDone failureR) {
		inAppsManager.restoreTransactions(successR, purchSuc, purchFail, failureR);
	}

	public void removeAds() {
		adsActive = false;
		saveInt("adsActive", 0);
	}

	// Ads

	public void initAds(OnMoneyPurchased onVideoCompleted) {
		// Each network learns its own position in the array and gets the shared video callback,
		// then preloads one interstitial and one video.
		for (int i = 0; i < adNetworks.Length; i++) {
			adNetworks[i].networkIndex = i;
			adNetworks[i].videoCompleted = onVideoCompleted;
			adNetworks[i].initialize();
			adNetworks[i].cacheInterstitial();
			adNetworks[i].cacheVideo();
		}
	}

	/// <summary>
	/// The first network in array order that is available and has a video, or null if none.
	/// </summary>
	protected AdvertisingNetwork getVideoNetwork() {
		for (int i = 0; i < adNetworks.Length; i++) {
			if (adNetworks[i].available() && adNetworks[i].hasVideo()) {
				return adNetworks[i];
			}
		}
		return null;
	}

	public bool hasVideo() {
		return getVideoNetwork() != null;
	}

	/// <summary>
	/// With no video ready, network is null and this throws, so hasVideo is the check to make
	/// first. A new video is cached right after the show.
	/// </summary>
	public void showVideo() {
		AdvertisingNetwork network = getVideoNetwork();
		network.showVideo();
		network.cacheVideo();
	}

	/// <summary>
	/// Only the first network with an interstitial ready shows one and then caches the next; if
	/// none is ready, nothing is shown.
	/// </summary>
	public void showInterstitialIfNeeded() {
		if (!adsActive) {
			return;
		}
		for (int i = 0; i < adNetworks.Length; i++) {
			if (adNetworks[i].hasInterstitial()) {
				adNetworks[i].showInterstitial();
				adNetworks[i].cacheInterstitial();
				return;
			}
		}
	}

	// Leaderboards, achievements and sharing

	public void unlockAchievement(AchievementId id) {
		// The id sent is the enum member's name.
		LeaderboardsAccessor.unlockAchievement(id.ToString());
	}

	public void showAchievements() {
		LeaderboardsAccessor.showAchievements();
	}

	public void showEndlessLeaderboard() {
		LeaderboardsAccessor.showLeaderboard(endlessLeaderboard);
	}

	/// <summary>
	/// Reads the id from the ChopperLevel on the current prefab, so in endless and race modes it
	/// comes from those prefabs.
	/// </summary>
	protected string getCurrentLeaderboardId() {
		return getCurrentLevelPrefab().GetComponent<ChopperLevel>().getLeaderboardId();
	}

	public void showCurrentLeaderboard() {
		LeaderboardsAccessor.showLeaderboard(getCurrentLeaderboardId());
	}

	public void sendCurrentTimeResult(float time) {
		LeaderboardsAccessor.reportTime(getCurrentLeaderboardId(), time);
	}

	public void shareChaptersResult(int level) {
		socialHandler.shareLevelResult(level);
	}

	public void shareEndlessResult(int res) {
		socialHandler.shareEndlessResult(res);
	}
}
