/*
 * Runs the flow of a helicopter game as a state machine kept in currentState, covering main menu,
 * level select, counting, waiting for start, playing, win, lost, settings, shop and the
 * multiplayer states. Update reads that state each frame and chooses between menu animation,
 * level-select shortcuts, and in-game input, timing and camera follow. Panels, saved progress,
 * money, ads and purchases are handed to guiController and gameManager. Levels and choppers are
 * built by initCurrentLevel and torn down by destroyLevel, and many transitions wait out a 0.5
 * second black fade in coroutines. For online races it sends throttled position updates, applies
 * the opponent's updates, runs a two-sided confirmation handshake with a timeout, and counts the
 * opponent's collected victims to decide who finished first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameEngine : MonoBehaviour, MPUpdateListener
{
	/// <summary>
	/// Input sources for both players; each handler's playerId picks whether it drives the player's
	/// chopper (0) or opponentChopper (1).
	/// </summary>
	public InputHandler[] inputHandlers;
	protected ChopperLevel currentLevel;
	private GameManager gameManager;
	/// <summary>
	/// Read by Update to route each frame; transitions happen both directly and from delayed
	/// coroutines, so a state may change up to 0.5 s after the call that triggered it.
	/// </summary>
	protected GameState currentState;
	/// <summary>
	/// Shared by the shop and the multiplayer interruption panel, which both save the state here
	/// and restore it when closed.
	/// </summary>
	protected GameState prevState;
	public GUIController guiController;
	public Chopper currentChopper;
	protected Chopper opponentChopper;
	/// <summary>
	/// Decided in initCurrentLevel before the player's chopper is created, because createChopper
	/// picks its prefab from this flag.
	/// </summary>
	protected bool playingMultiplayer;
	/// <summary>
	/// True only for OnlineTwoPlayerMultiplayer levels; it gates every network send, so local
	/// two-player levels never send updates.
	/// </summary>
	protected bool online;
	/// <summary>
	/// Elapsed race time, held in the anti-cheat obscured float type and converted implicitly
	/// wherever it is read as a float.
	/// </summary>
	protected ObscuredFloat timePlay;	
	public AudioClip pointClip;
	public AudioClip collectedAllClip;
	public CameraFollow cameraFollow;
	public CameraMoving cameraMoving;
	public AudioClip victoryClip;
	public AudioClip lostClip;
	/// <summary>
	/// Opponent's victims counted from received updates; when it reaches the level's destination
	/// points the opponent is treated as finished.
	/// </summary>
	protected int opponentPoints;
	/// <summary>
	/// Countdown value shown next; showCounting sets it and handleCounting lowers it once per
	/// second.
	/// </summary>
	protected int counter;
	protected float lastCountTime;
	/// <summary>
	/// Set when opponentPoints reaches the goal; handleGameFinished awards a multiplayer win only
	/// while this is still false.
	/// </summary>
	protected bool opponentFinished;
	protected bool meConfirmed;
	protected bool opponentConfirmed;
	protected bool tokenSent;
	public AudioClip[] countingClips;
	public GeneralMultiplayerController multiplayerController;
	/// <summary>
	/// Time of the last position message; handleSendingUpdates and notifyChopperStateChanged both
	/// reset it, so an event-driven send pushes back the next periodic one.
	/// </summary>
	protected float lastSentMessageTime;
	public static int OBSTACLE_LAYER = 8;
	public static int UI_LAYER = 5;
	public static int WATER_LAYER = 12;
	/// <summary>
	/// Minimum gap in seconds between periodic position sends, so at most about 12 messages a
	/// second go out.
	/// </summary>
	public static float multiplayerPositionTimeout = 0.08f;
	protected bool waitingForConfirmation;
	protected float waitingForConfirmationStart;
	/// <summary>
	/// One-shot flag read by LeftRoomConfirmed: when set before leaving a room, the main menu is
	/// not reopened, and the flag is then cleared.
	/// </summary>
	protected bool dontGoTOMainMenu;
	protected bool waiting;
	public Transform mainMenuChopper;
	public ObscuredString iosMultiplayerLeaderboard = string.Empty;
	public ObscuredString androidMultiplayerLeaderboard = string.Empty;
	/// <summary>
	/// Starts true; overwritten by match-making and invitation callbacks, then passed to the level
	/// through isHost to choose the player's side.
	/// </summary>
	protected bool hostingGame = true;
	/// <summary>
	/// Per player slot (index 0 and 1), the direction pressed first while no other was held; it
	/// picks the flying direction when both buttons are held.
	/// </summary>
	protected Direction[] firstPressed = new Direction[]{Direction.NONE, Direction.NONE};
	/// <summary>
	/// Seconds to wait for the opponent's confirmation before the room is left and a refusal is
	/// shown.
	/// </summary>
	protected float confirmationTimeout = 30f;
	protected GameObject menuChopper;
	/// <summary>
	/// Extra coins added to a chapter win when the time is a new record.
	/// </summary>
	protected int newRecordMoneyPremium = 6;
	/// <summary>
	/// Last victim index reported by the opponent; -1 means none yet, and any different reported
	/// value counts as a new collection.
	/// </summary>
	protected int lastCollectedByOpponentMountainIndex = -1;
	public GameObject tapToPlay;
	protected float lastSwitchTime;
	protected string opponentName = string.Empty;
	/// <summary>
	/// Fraction of a level's star money paid when a level is finished again without improving its
	/// stars.
	/// </summary>
	protected float nextLevelFinishMoneyFactor = 0.2f;
	/// <summary>
	/// Set in Awake and returned by getInstance, so other components can reach the engine once this
	/// component has awoken.
	/// </summary>
	protected static GameEngine instance;
	public LevelsToSelect levelsSelectHandler;
	protected bool music;
	protected bool sound;
	public AudioClip mainMusic;
	/// <summary>
	/// Number of losses a player must exceed before a skip video is offered; watchToSkip raises it
	/// by one each time a video is shown.
	/// </summary>
	protected int lostsToVideo = 5;
	/// <summary>
	/// Losses since the last win, level change, menu return or video offer.
	/// </summary>
	protected int currentLosts;
	/// <summary>
	/// Remembers why the last video was started so onVideoCompleted knows whether to pay coins or
	/// skip the level.
	/// </summary>
	protected VideoState videoState;
	/// <summary>
	/// While true, animatingChopper drifts the menu chopper each frame in the select, win and lost
	/// states.
	/// </summary>
	protected bool animateChopper;
	/// <summary>
	/// Delay in seconds before an interstitial ad is checked after the player dies.
	/// </summary>
	protected float addDelayVal = 0.75f;
	/// <summary>
	/// Direction of the menu chopper's drift; with moveSpeed 3 it moves 3 units right and 3 up per
	/// second.
	/// </summary>
	protected Vector3 moveVector = new Vector3(1f, 1f, 0f);
	protected float moveSpeed = 3f;
	public AudioClip lockedClip;
	public AudioClip selectedClip;
	public AudioClip boughtClip;
	public GameObject coinsPrefab;	
	/// <summary>
	/// Replays of the first chapter that still show the tutorial; starting at 2 it is shown on at
	/// most two replays through scheduledInitAgain.
	/// </summary>
	protected float tutorialShownTime = 2;
	
	private void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Adds one level-select button per level of normal type, passing each level's unlocked flag
	/// and stars from gameManager, then signals the handler that building is done.
	/// </summary>
	protected void initLevelsToSelect()
	{
		for (int i = 0; i < gameManager.levels.Length; i++)
		{
			int stars = 0;			
			bool unlocked = gameManager.isLevelUnlocked(i, LevelType.NORMAL, out stars);   
			levelsSelectHandler.addButton (this, i, LevelType.NORMAL, unlocked, stars);
		}
		
		levelsSelectHandler.handleNormalInited ();
		levelsSelectHandler.handleInitiationEnd ();
	}
	
	/// <summary>
	/// Always assigns the clip to the GUI audio source, but starts it only when music is enabled
	/// and the source is not already playing.
	/// </summary>
	protected void playMusic(AudioClip clp)
	{
		guiController.audio.clip = clp;
		if (gameManager.isPlayingMusic())
		{		
			if (!guiController.audio.isPlaying)
			{
				guiController.audio.Play();
			}
		}	
	}
	
	protected void updateLevelButtonStars(int index, LevelType type, bool unlocked, int stars)
	{
		levelsSelectHandler.updateStarsForButton (index, type, unlocked, stars);
	}
	
	/// <summary>
	/// Shows the level-select panel with the best result and switches to SELECT_CHAPTER now; the
	/// menu chopper is handed to the map half a second later.
	/// </summary>
	protected void showLevelsPanel(int levelToShow, int destLevel)
	{			
		StartCoroutine (scheduledShowChopper(0.5f, levelToShow, destLevel));
		guiController.showLevelsSelectPanel (gameManager.getBestResult ());
        currentState = GameState.SELECT_CHAPTER;
    }

	/// <summary>
	/// Stops the menu drift, detaches the chopper from its menu parent with unit scale, and gives
	/// it to the map at levelToShow heading for destLevel; when the two differ a level advance
	/// happened, so the collected-all clip plays 1.5 s later.
	/// </summary>
	IEnumerator scheduledShowChopper(float time, int levelToShow, int destLevel)
	{			
		yield return new WaitForSeconds (time);	
		animateChopper = false;
		menuChopper.transform.parent = null;
		menuChopper.transform.localScale = new Vector3(1, 1, 1);
		levelsSelectHandler.setChopper(menuChopper, levelToShow, destLevel);
		if (levelToShow != destLevel)
		{
			StartCoroutine(scheduledPlayClip(1.5f, collectedAllClip));
		}
	}
	
	IEnumerator scheduledPlayClip(float time, AudioClip clip)
	{
		yield return new WaitForSeconds (time);	
		playClip (clip);
	}
	
	protected void revealMenuChopper()
	{
		showSelectedChopper ();                
	}
		
	public void backFromLevelSelect()
	{
		hideMap ();
		backToMainMenu ();
	}
	
	/// <summary>
	/// Hides the map, then rebuilds the menu chopper after 0.5 s because the map took ownership of
	/// the previous one.
	/// </summary>
	protected void hideMap()
	{		
		levelsSelectHandler.setVisible (false);       
		StartCoroutine (scheduledRecreateChopper(0.5f));       
	}
	
	IEnumerator scheduledRecreateChopper(float time)
	{
		yield return new WaitForSeconds (time);
		showSelectedChopper ();  
	}
	
	IEnumerator scheduledBackToMain(float time)
	{
		yield return new WaitForSeconds (time);	
		backToMainMenu ();
	}
	
	protected void unlockAchievement(AchievementId achievement)
	{
		gameManager.unlockAchievement (achievement);
	}

	public static GameEngine getInstance()
	{
		return instance;
	}
	
	/// <summary>
	/// True only while waiting for the first input or playing; counting, menus and end screens
	/// return false.
	/// </summary>
	public bool shouldAnimate()
	{
		return currentState == GameState.WAITING_FOR_START || currentState == GameState.PLAYING;
	}
	
	/// <summary>
	/// Plays on this component's own audio source and ignores the sound setting, unlike playClip;
	/// index must be within countingClips, which showCounting(3) needs to hold at least four clips
	/// (0 to 3).
	/// </summary>
	protected void playCountClip(int index)
	{
		audio.clip = countingClips[index];
		audio.Play();
	}
	
	public void playLocked()
	{
		playClip (lockedClip);
	}
	
	public void playBought(Vector3 pos)
	{
		playClip (boughtClip);
	}
	
	public void playSelected()
	{
		playClip (selectedClip);
	}
	
	/// <summary>
	/// Marks the level as current, animates the map and fades to black; the chapter starts when the
	/// fade is fully dark after 0.5 s.
	/// </summary>
	public void onLevelPressed(int buttonId, LevelType type)
	{                
		playSelected ();
		levelsSelectHandler.animateTo (buttonId);
		gameManager.setCurrentLevel (buttonId, type);		
		guiController.showAndHideBlack (0.5f);
		StartCoroutine (scheduledStartChapter(0.5f));
    }

	IEnumerator scheduledStartChapter(float t)
	{
		yield return new WaitForSeconds (t);
		startChapter ();
	}
	
	/// <summary>
	/// Restarts the current level behind a 0.5 s fade; the level is rebuilt in the coroutine once
	/// the screen is dark.
	/// </summary>
	public void playAgain()
    {		
		guiController.showStarsImmediatelly ();
		stopClip ();
		guiController.showAndHideBlack (0.5f);
        StartCoroutine(scheduledInitAgain(0.5f));    
    }
	
	/// <summary>
	/// Rebuilds the level and, on replays of the first chapter, shows the tutorial while the
	/// tutorialShownTime budget lasts; each showing uses one of the two allowed replays.
	/// </summary>
	IEnumerator scheduledInitAgain(float time)
	{
		yield return new WaitForSeconds (time);		
		guiController.hideCurrentPanel();
		initCurrentLevel();		
		guiController.showResults(currentLevel.hasPointResult(), currentLevel.hasTimeResult(), playingMultiplayer);
		if (gameManager.getCurrentLevelIndex() == 0 && gameManager.isChapter () && tutorialShownTime > 0)
		{
			tutorialShownTime --;
			guiController.showTutorial();
		}
	}
	
	/// <summary>
	/// Sets chapter mode and builds the current level; level index 0 always gets the movement
	/// tutorial, and later levels get the boost tutorial once, only with a boost-capable chopper,
	/// marked as shown right away.
	/// </summary>
	protected void startChapter()
	{        
		Debug.Log ("Starting chapter!");
		gameManager.setGameMode(GameType.CHAPTER);		
		guiController.hideCurrentPanel();				
		initCurrentLevel();		
		if (gameManager.getCurrentLevelIndex() == 0)
		{
			Debug.Log ("Showing tutorial");
			guiController.showTutorial();
		}
		else if (!gameManager.wasBoostTutorialShown() && currentChopper.canHaveBoost)
		{
			guiController.showBoostTutorial();
			gameManager.setBoostTutorialShown();
		}
    }
	
	public void continueGame()
    {
		startChapter();
    }
	
	public void playNewGame()
    {		
		startChapter();
    }
	
	public float getTimePlay()
	{
		return timePlay;
	}

	/// <summary>
	/// Starts the countdown: shows and sounds val at once, then lowers counter so handleCounting
	/// shows the next value. Example: showCounting(3) shows 3, then 2 and 1 a second apart, then
	/// GO! a second later.
	/// </summary>
	protected void showCounting(int val)
	{
		counter = val;             
		guiController.showCountingPanel(counter.ToString());        
		lastCountTime = Time.time;		
		playCountClip(counter);
		currentState = GameState.COUNTING;
		counter --;           
	}

	/// <summary>
	/// Runs every in-game frame but acts only in COUNTING and at most once per second; when counter
	/// reaches 0 it shows GO!, plays clip 0 and switches to PLAYING, so game input starts the same
	/// frame.
	/// </summary>
	protected void handleCounting()
	{
		if (currentState == GameState.COUNTING && Time.time - lastCountTime >= 1)
		{
			lastCountTime = Time.time;
			if (counter > 0)
			{
				guiController.showCount(counter.ToString());               
				playCountClip(counter);
				counter --;
			}
			else
			{
				guiController.showCount("GO!");
				currentState = GameState.PLAYING;
				guiController.hideCurrentPanel();
				playCountClip(0);
			}
		}
	}
	
	public void notifyInvitationReceived(bool shouldaccept)
	{
		guiController.showNotificationSigns (true);
	}
	
	public void notifyInboxOpened()
	{
		guiController.showNotificationSigns (false);
	}
	
	/// <summary>
	/// Finds the GameManager object by name; the calls below use gameManager without a null check,
	/// so that object must exist in the scene.
	/// </summary>
	void Start()
    {
		GameObject gameManagerObj = GameObject.Find("GameManager");
		if (gameManagerObj != null)
		{
			gameManager = gameManagerObj.GetComponent<GameManager>();
		}	

        showMainMenu();
        currentState = GameState.MAIN_MENU;   

		// Registers this engine as update listener together with the match success, failure and
		// progress callbacks used by all later match-making.
		multiplayerController.initMultiplayerEngine (this, new ActionWithBool(onMakeMatchSuccess), new Action(onMakeMatchFailure), new ActionWithFloat (onProgress));

		initLevelsToSelect ();
		guiController.showTotalMoney (gameManager.getCurrentMoney(), false);
		// Local copies of the audio settings; the settings screen edits only these until
		// confirmSettings saves them.
		music = gameManager.isPlayingMusic();
        sound = gameManager.isPlayingSound();
		guiController.showInAppsButtons (false, true);
		// The in-app buttons stay disabled until gameManager reports ready through inAppsReady.
		gameManager.initInApps (new OnActionDone(inAppsReady));
		initAds ();
		setAntiCheat ();
		
		if (!gameManager.adsActive)
		{
			guiController.hideRemoveAds (string.Empty, false);					
		}
    }

	/// <summary>
	/// Restore reuses onRemoveAdsSuccess as its purchase callback, so a restored ad-removal product
	/// also turns ads off.
	/// </summary>
	public void restoreTransactions()
	{
		hideSettings ();
		guiController.hideRemoveAds ("OPERATION IN PROGRESS...", false);
		gameManager.restoreTransactions (onRestoreSuccess, onRemoveAdsSuccess, onNotToRestore, onRemoveAdsFailed);
	}

	public void onRestoreSuccess()
	{		                        
		guiController.hideRemoveAds ("RESTORE DONE", false);
	}

	public void onNotToRestore()
	{
		guiController.hideRemoveAds ("NO PRODUCTS FOUND", true);
	}

	/// <summary>
	/// Product index 0 is ad removal; nothing happens when in-app purchases are unavailable.
	/// </summary>
	public void removeAds()
	{
		if (gameManager.inAppsAvailable())
		{
			guiController.hideRemoveAds ("OPERATION IN PROGRESS...", false);
			gameManager.purchaseProduct (0, new OnMoneyPurchased(onRemoveAdsSuccess), new OnActionDone(onRemoveAdsFailed));				
		}
	}

	protected void onRemoveAdsSuccess(int val)
	{
		guiController.hideRemoveAds ("ADS REMOVED!", false);
		gameManager.removeAds ();
	}

	protected void onRemoveAdsFailed()
	{
		guiController.hideRemoveAds ("TRY AGAIN LATER...", true);
	}
	
	protected void initAds()
	{
		gameManager.initAds (new OnMoneyPurchased(onVideoCompleted));
	}
	
	/// <summary>
	/// Ad callback. With no video state set or WATCH_TO_SKIP, index 1 pays 100 coins and then the
	/// level is always skipped; a rewarded skip and a plain reward share this path. videoState is
	/// never reset here.
	/// </summary>
	protected void onVideoCompleted(int index)
	{
		Debug.Log ("Video watched!");
		if (videoState == VideoState.NONE || videoState == VideoState.WATCH_TO_SKIP)
		{
			if (index == 1)
			{
				gameManager.increaseMoney(100);
				guiController.showTotalMoney (gameManager.getCurrentMoney(), true);
			}
			handleSkipped ();
		}
		else if (videoState == VideoState.WATCH_TO_EARN_100)
		{
			Debug.Log ("Purchased money 100");
			gameManager.increaseMoney(100);
			guiController.showTotalMoney (gameManager.getCurrentMoney(), true);
		}
	}
	
	/// <summary>
	/// Sets the earn-coins state even when no video is ready, in which case nothing is shown and
	/// the in-app screen stays open.
	/// </summary>
	public void watchVideo()
	{
		videoState = VideoState.WATCH_TO_EARN_100;
		if (gameManager.hasVideo ())
		{
			gameManager.showVideo ();
			backFromInApps ();
		}
	}

	/// <summary>
	/// Builds price and label lists from products with a nonzero value; both arrays have Count - 1
	/// slots, so at least one product must have value 0. Example: four products with values 0, 1,
	/// 3, 5 give three prices "$1", "$3", "$5".
	/// </summary>
	protected void inAppsReady()
	{
		Debug.Log ("In apps ready!");
		guiController.showInAppsButtons (true, gameManager.adsActive);
		
		List<ProductToBuy> products = gameManager.getProducts ();
		
		string[] prices = new string[products.Count - 1];
		string[] descriptions = new string[products.Count - 1];
		
		int count = 0;
		for (int i = 0; i < products.Count; i++)
		{
			if (products[i].value != 0)
			{
				prices [count] = "$" + products[i].value;
				descriptions [count] = products[i].getLabel();
				count ++;
			}
		}
		guiController.showProductPrices (prices, descriptions);
	}
	
	/// <summary>
	/// Products 1 to 3 are coin packs; success adds the returned amount of money and a result
	/// message is hidden again after 1.5 s.
	/// </summary>
	public void product1()
	{		
		showInAppsInProgress ();
		gameManager.purchaseProduct (1, new OnMoneyPurchased(onProductSuccess), new OnActionDone(onProductFailed));
	}
	
	public void product2()
	{
		showInAppsInProgress ();
		gameManager.purchaseProduct (2, new OnMoneyPurchased(onProductSuccess), new OnActionDone(onProductFailed));
	}
	
	public void product3()
	{				
		showInAppsInProgress ();
		gameManager.purchaseProduct (3, new OnMoneyPurchased(onProductSuccess), new OnActionDone(onProductFailed));
	}
	
	private void onProductSuccess(int money)
	{
		Debug.Log ("Purchased money: " + money);
		gameManager.increaseMoney (money);
		guiController.showTotalMoney (gameManager.getCurrentMoney(), true);
		
		guiController.showInAppsProgress (true, "MONEY PUCHASED!\nYOU HAVE\n$" + money + " MORE");
		guiController.scheduledShowProgress (false, string.Empty, 1.5f);
	}

	private void onProductFailed()
	{
		Debug.Log ("Purchase failuere");		
		guiController.showInAppsProgress (true, "OPERATION FAILED, PLEASE, TRY LATER");
		guiController.scheduledShowProgress (false, string.Empty, 1.5f);
	}

	protected void showInAppsInProgress()
	{
		guiController.showInAppsProgress (true, "OPERATION IN PROGRESS...");
	}

	public void backFromInApps()
	{
		guiController.hideInApps ();
	}
	
	/// <summary>
	/// Resets the loss count, stops camera following and fades to black; the level is destroyed and
	/// the main menu shown only after the 0.5 s fade.
	/// </summary>
	public void backToMainMenu()
	{
		guiController.hideRemoveAds (string.Empty, gameManager.adsActive && gameManager.inAppsAvailable());
		guiController.showStarsImmediatelly ();
		currentLosts = 0;
		cameraFollow.enabled = false;
		guiController.showAndHideBlack (0.5f);
		StartCoroutine (scheduledHideWhenBAcking(0.5f));
	}
	
	IEnumerator scheduledHideWhenBAcking(float time)
	{
		yield return new WaitForSeconds (time);
		guiController.hideResults();
		guiController.hideCurrentPanel();
		showMainMenu ();
		destroyLevel ();
	}

	/// <summary>
	/// Starts the anti-cheat detector for obscured values, which calls onCheatingDetected on
	/// detection.
	/// </summary>
	protected void setAntiCheat()
	{
		ObscuredCheatingDetector.StartDetection(onCheatingDetected);
	}

	/// <summary>
	/// Penalises a detected cheat by forcing a 1000 s play time, zeroing the level score if a level
	/// exists, and setting the best result to 1.
	/// </summary>
	protected void onCheatingDetected()
	{
		Debug.Log ("Cheating detected");
		timePlay = 1000f;
		if (currentLevel != null)
		{
			currentLevel.setScore (0);
		}
		gameManager.setBestResult (1);
	}

	/// <summary>
	/// Follows only on levels that enable camera following, clamped to the level's maximum follow
	/// height.
	/// </summary>
	protected void handleFollow()
	{		
		if (currentLevel.cameraFollow && currentChopper != null)
		{
			cameraFollow.follow (currentChopper.transform.position, currentLevel.maxFollowHeight);
		}
	}
	
	/// <summary>
	/// A tap starts level select only above the bottom sixth of the screen (mouse y is measured
	/// from the bottom); for a 1920 px tall screen, taps below y 320 are ignored. Escape quits the
	/// application.
	/// </summary>
	protected void checkSwitchMainMenu()
	{
		if (Input.GetMouseButtonDown (0))
		{							
			if (Input.mousePosition.y > Screen.height / 6)
			{				
				playChapters ();
			}
		}
		else if (Input.GetKeyDown (KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	protected void showSelectMode()
	{
		guiController.showSelectMode ();
		currentState = GameState.SELECT_MODE;
	}

	/// <summary>
	/// Toggles the tap-to-play object every half second, making it blink.
	/// </summary>
	protected void animateTapToPlay()
	{
		if (Time.time - lastSwitchTime > 0.5f)
		{
			lastSwitchTime = Time.time;
			if (tapToPlay.activeInHierarchy)
			{
				tapToPlay.SetActive(false);
			}
			else
			{
				tapToPlay.SetActive(true);
			}
		}
	}

    /// <summary>
    /// Confirmation timeouts are checked first in every state; then only one of the menu, select or
    /// end-screen, or in-game branches runs per frame.
    /// </summary>
    void Update()
    {		
		handleWaitForConfirmation();
		if (isInMainMenu())
        {
			animateTapToPlay ();
            checkSwitchMainMenu();            	
        }
		else if (currentState == GameState.SELECT_CHAPTER || currentState == GameState.WIN || currentState == GameState.LOST)
		{
			animatingChopper ();
			if (Input.GetKeyDown (KeyCode.Space))
			{
				if (currentState == GameState.SELECT_CHAPTER) 
				{
					onLevelPressed (0, LevelType.NORMAL);											
				} 
				else if (currentState == GameState.WIN) 
				{										
					playNext ();
				} 
				else if (currentState == GameState.LOST) 
				{					
					playAgain ();
				}
			}
		}
		else if (isInGame())
		{
            // While waiting, the camera follows and any input from any handler starts play; once
            // PLAYING, the same frame also handles input, level logic, time and follow.
            waiting = waitingForStart();			
			handleEnvironment (waiting);		
            handleCounting();
			if (waiting)
			{
				handleFollow ();
				if (shouldStartGame())
				{
					startPlaying ();
				}
			}
			if (shouldHandleGameInput())
			{                
				handleSendingUpdates();			
				handleInput();
				handleLevel();
				updateTime(true);
				handleFollow (); 
            }
        }
    }

	protected bool isInMainMenu()
	{
		return currentState == GameState.MAIN_MENU;
	}

	protected bool isInGame()
	{
		return currentState == GameState.PLAYING || currentState == GameState.WAITING_FOR_START || currentState == GameState.COUNTING;
	}
	
	protected void handleEnvironment(bool waiting)
	{
		if (currentLevel != null)
		{
			currentLevel.handleEnvironment(waiting);
		}	
	}

	protected bool shouldHandleGameInput()
	{
		return currentState == GameState.PLAYING;
	}
	
	protected void startPlaying()
	{
		currentState = GameState.PLAYING;
		guiController.hideMessage();
		currentLevel.handleLevelStarted();
	}
	
	/// <summary>
	/// ORs anythingPressed across all handlers regardless of playerId, so either player can start
	/// the race.
	/// </summary>
	protected bool shouldStartGame()
	{		
        bool result = false;		
		for (int i = 0; i < inputHandlers.Length; i++)
		{
			result |= inputHandlers[i].anythingPressed();
		}
  		return result;
	}

	protected bool waitingForStart()
	{
		return currentState == GameState.WAITING_FOR_START;
	}

    protected void handleLevel()
    {
        currentLevel.handleLevel();
    }
    
    protected bool isHost()
    {
        return hostingGame;      
    }

    /// <summary>
    /// Destroys both choppers and the level and resets the camera; opponentChopper and currentLevel
    /// are cleared so later null checks skip them, and is safe to call when nothing exists.
    /// </summary>
    protected void destroyLevel()
    {        
		hideHglight ();
        if (currentChopper != null)
        {
            Destroy(currentChopper.gameObject);
        }
        if (opponentChopper != null)
        {
            Destroy(opponentChopper.gameObject);
            opponentChopper = null;
        }
        if (currentLevel != null)
        {       
            currentLevel.clear();            
            Destroy(currentLevel.gameObject);
            currentLevel = null;
        }                 
		cameraMoving.resetCamera ();
	}
		
	/// <summary>
	/// Order matters: the old level is destroyed first, the multiplayer decision sets
	/// playingMultiplayer and the state before the player's chopper is created, and the chopper
	/// must exist before level.init.
	/// </summary>
	protected void initCurrentLevel()
	{				
        destroyLevel();       
        GameObject levelPrefab = gameManager.getCurrentLevelPrefab();
        GameObject levelObj = (GameObject) Instantiate(levelPrefab);
		currentLevel = levelObj.GetComponent<ChopperLevel>();		
		
		int currentStars = gameManager.getStarsForLevel (gameManager.getCurrentLevelIndex ());
		// Endless levels show no stars, and coins are hidden only on the first chapter (index 0).
		if (currentLevel.isEndless())
		{
			currentStars = 0;
		}
		bool showCoins = gameManager.getCurrentLevelIndex() != 0 || currentLevel.isEndless();
		guiController.showLevelTitle (currentLevel.getLevelTitle(), 3, currentStars, currentLevel.hint, showCoins);
		
		// Reset here because only initMultiplayer sets it again, and only for online levels.
		online = false;
		if (currentLevel is TwoPlayerEndlessLevel)
		{            
            initMultiplayer();
        }
		else
		{
			playingMultiplayer = false;           
			currentState = GameState.WAITING_FOR_START;
		}
		
		currentChopper = createChopper (playingMultiplayer, true);				               
		currentLevel.init (this, currentChopper);
		playMusic (currentLevel.music);

		resetTime();
		opponentPoints = 0;
		updateTime (false);        
		updatePoints();
		guiController.showResults(currentLevel.hasPointResult(), currentLevel.hasTimeResult(), playingMultiplayer);		
		if (currentLevel.cameraFollow)
		{
			cameraFollow.enabled = true;
			cameraFollow.setFollowDefaultPosition();
		}
		else
		{
			cameraFollow.enabled = false;
		}
	}
	
	/// <summary>
	/// Settings edits change local flags and the GUI only; confirmSettings persists them, while
	/// hideSettings alone applies the music state without saving.
	/// </summary>
	public void showSettings()
	{		
		guiController.showSettings (music, sound);
        currentState = GameState.SETTINGS;
	}
	
	public void switchMusicOn()
	{
		Debug.Log ("SWITCH MUSIC ON!");
		music = true;
		if (!guiController.audio.isPlaying)
		{
			guiController.audio.Play();
		}		
		guiController.updateSettings (music, sound);
	}

	public void showAchievements()
	{
		gameManager.showAchievements ();
	}

	public void switchMusicOff()
	{
		music = false;
		guiController.audio.Stop();
		guiController.updateSettings (music, sound);
	}
	
	public void switchSoundOn()
	{
		sound = true;
		guiController.updateSettings (music, sound);
	}
	
	public void switchSoundOff()
	{
		sound = false;
		guiController.updateSettings (music, sound);
	}

	public void confirmSettings()
	{
		gameManager.setMusicAndSound (music, sound);
		hideSettings ();
	}
	
	/// <summary>
	/// Returns to MAIN_MENU and brings the music source in line with the local music flag.
	/// </summary>
	public void hideSettings()
	{
		guiController.hideSettings();
		currentState = GameState.MAIN_MENU;
		if (music)
		{
			if (!guiController.audio.isPlaying)
			{
				guiController.audio.Play();
			}
		}
		else
		{
			if (guiController.audio.isPlaying)
			{
				guiController.audio.Stop();
			}
		}
	}
	
	/// <summary>
	/// Starts the opponent tally from -1, creates the opponent with the second multiplayer prefab,
	/// tells the level which side the host takes, and runs a 3-second countdown; online opponents
	/// are marked as moved by remote updates.
	/// </summary>
	protected void initMultiplayer()
	{
		lastCollectedByOpponentMountainIndex = -1;
		opponentFinished = false;
		playingMultiplayer = true;
		opponentChopper = createChopper (true, false);		
		((TwoPlayerEndlessLevel)currentLevel).setPlayerOnLeft(isHost(), opponentChopper, this);		
		currentState = GameState.COUNTING;
		if (currentLevel is OnlineTwoPlayerMultiplayer)
		{
			online = true;
			opponentChopper.setAIMoved(true);
		}
		showCounting(3);
	}

	/// <summary>
	/// Enables the menu chopper drift and opens the map with the current level as both start and
	/// destination, so no advance clip plays.
	/// </summary>
	public void playChapters()
	{
		animateChopper = true;
		showLevelsPanel(gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelIndex());       
	}

	protected void animatingChopper()
	{
		if (animateChopper)
		{
			menuChopper.transform.position += moveVector * Time.deltaTime * moveSpeed;
		}
	}

	/// <summary>
	/// Used before building a multiplayer level so gameManager serves multiplayer content and
	/// Update treats the screen as a connection screen.
	/// </summary>
	protected void setMultiplayerMode()
	{
		currentState = GameState.MULTIPLAYER_CONNECTION;
		gameManager.setGameMode (GameType.MULTIPLAYER);
	}

	public void playMultiplayer()
	{
		setMultiplayerMode ();
        
        guiController.hideCurrentPanel();
		guiController.showConnectingMultiplayerPanel(true);
        multiplayerController.signInToMultiplayer(onSignedIn, onSigningError);
    }

	/// <summary>
	/// Starts invitation-based match-making and shows the connecting panel again one second later.
	/// </summary>
	public void findOpponent()
	{
		multiplayerController.startMatchMaking (false);
		guiController.hideCurrentPanel ();
		StartCoroutine (scheduledShowMultiplayerPanel(1f));
	}

	/// <summary>
	/// Starts automatic match-making and shows the waiting screen at once.
	/// </summary>
	public void quickRace()
	{
		multiplayerController.startMatchMaking (true);
		onProgress (0);
	}

	public void getMoreMoney()
	{
		guiController.showInApps ();
	}

	protected void onProgress(float val)
	{
		guiController.showWaitingForConnection ();
	}

	protected void onMakeMatchSuccess(bool host)
    {
		// Kept for initMultiplayer, which passes it to the level through isHost.
		hostingGame = host;
        Debug.Log("Matchmake success " + hostingGame);
		guiController.setConnectionMessage ("OPPONENT READY");
		guiController.hideCurrentPanel ();
		string hostId = multiplayerController.getHostId ();
        // Both players hash the same host id and use it as the seed, so procedural parts of the
        // level match on both sides. string.GetHashCode differs between processes, so the hash is
        // computed here. The seed must be set before initCurrentLevel builds the level.
        int seedVal = System.Linq.Enumerable.Aggregate(hostId, 0, (h, c) => h * 31 + c);
        UnityEngine.Random.seed = seedVal;
        guiController.showBackFromMultiplayer();
		// Switches to multiplayer mode before the level is built so initCurrentLevel sees a
		// TwoPlayerEndlessLevel.
		setMultiplayerMode ();
        initCurrentLevel();        
        
    }

    protected void onMakeMatchFailure()
    {
        Debug.Log("Matchmake failure!");
        guiController.showMultiplayerConnectionProblem();
    }

    protected void onSignedIn()
    {
        Debug.Log("Signed in to multiplayer!");
        guiController.showMultiplayerConnected();
    }

	protected void onSigningError()
	{
		Debug.Log ("Signing problems!");
		guiController.showMultiplayerConnectionProblem ();
	}

	/// <summary>
	/// Endless mode skips the map and builds the endless level directly.
	/// </summary>
	public void playEndless()
	{
		gameManager.setEndless();
		guiController.hideCurrentPanel ();
		initCurrentLevel ();
	}
			
	public void showHiglight(Vector3 position, Transform parent)
	{				
		guiController.showHiglight(position, parent, true);
	}

	/// <summary>
	/// Shows the highlight now and hides it after time seconds.
	/// </summary>
	public void showHiglightForTime(Vector3 position, Transform parent, float time)
	{		
		showHiglight (position, parent);
		StartCoroutine (scheduledHiglightForTime(position, parent, time, false));
	}
	
	public IEnumerator scheduledHiglightForTime(Vector3 position, Transform parent, float time, bool show)
	{		
		yield return new WaitForSeconds (time);		
		if (show)
		{
			showHiglight (position, parent);
		}
		else
		{
			hideHglight();
		}
	}

	public void hideHglight()
	{
		guiController.showHiglight(Vector3.zero, null, false);
	}
	
	protected void showMap(int curr, int next)
	{
		showLevelsPanel (curr, next);
	}

	/// <summary>
	/// Moves on and then lets gameManager decide whether an interstitial ad is shown.
	/// </summary>
	public void playNext()
	{
		internalPlayNext ();
		
		gameManager.showInterstitialIfNeeded ();
	}

	/// <summary>
	/// Stops sounds, fades and resets losses; when setNextChapter advances, the map animates the
	/// chopper from the old to the new level, otherwise both indices are equal.
	/// </summary>
	protected void internalPlayNext()
	{										
		guiController.showStarsImmediatelly ();
		stopClip ();

		guiController.showAndHideBlack (0.5f);		
		currentLosts = 0;
		int currentLevelIndex = gameManager.getCurrentLevelIndex();		
		int newLevelIndex = currentLevelIndex;
		if (gameManager.setNextChapter ())
		{
			newLevelIndex = gameManager.getCurrentLevelIndex();
		}
		guiController.hideCurrentPanel();
		showMap(currentLevelIndex, newLevelIndex);		
	}

	public void allVictimsCollected()
	{		
		playClip (collectedAllClip);
	}
	
	/// <summary>
	/// Builds a display-only menu chopper: engines are started, colliders and audio sources are
	/// removed so it neither collides nor sounds, it is placed at the menu anchor, and the Chopper
	/// component is then removed, keeping only its visuals.
	/// </summary>
	protected void showSelectedChopper()
	{		
		if (menuChopper != null)
		{
			Destroy(menuChopper);
		}
		Chopper chopper = createChopper (false, true);
		menuChopper = chopper.gameObject;
		chopper.startEngines (true, true);
		Collider2D[] colls = menuChopper.transform.GetComponentsInChildren<Collider2D> ();
		foreach (Collider2D coll in colls)
		{
			Destroy(coll);
		}
		AudioSource[] sources = menuChopper.transform.GetComponentsInChildren<AudioSource> ();
		foreach (AudioSource source in sources)
		{
			Destroy(source);
		}
		
		menuChopper.transform.position = mainMenuChopper.position;
		menuChopper.transform.parent = mainMenuChopper.parent;
		Destroy (chopper);
	}

	public bool canBuyChopper(int index)
	{
		return gameManager.canBuyChopper (index);
	}

	/// <summary>
	/// Charges and records the purchase in gameManager, refreshes the money label with animation,
	/// and unlocks the all-choppers achievement once every chopper is owned.
	/// </summary>
	public void performBuyChopper(int index)
	{
		gameManager.handleBuyChopper (index);
		guiController.showTotalMoney (gameManager.getCurrentMoney(), true);
		if (gameManager.ownsAllChoppers ())
		{
			unlockAchievement(AchievementId.ALL_CHOPPERS);
		}
	}

	/// <summary>
	/// Falls back to GameManager.getGameManager when gameManager is still unset, such as for calls
	/// made before Start.
	/// </summary>
	public bool isChopperUnlocked(int index)
	{
		if (gameManager == null)
		{
			gameManager = GameManager.getGameManager();
		}
		return gameManager.isChopperUnlocked (index);
	}

	/// <summary>
	/// Saves the selection, rebuilds the menu chopper and closes the shop, restoring the state
	/// saved by showShop.
	/// </summary>
	public void selectChopper(int chopInd)
	{		
		gameManager.setCurrentChopperIndex(chopInd);
		showSelectedChopper();
		backFromShopToMain ();
	}
	
	/// <summary>
	/// Single-player uses the selected chopper prefab; multiplayer uses prefab slot 0 for the
	/// player and 1 for the opponent.
	/// </summary>
	protected Chopper createChopper(bool multiplayer, bool player)
	{
		GameObject gameObj = null;
		if (!multiplayer)
		{
            gameObj = (GameObject) Instantiate(gameManager.getCurrentChopperPrefab());			
			return gameObj.GetComponent<Chopper>();
		}
		gameObj = (GameObject) Instantiate(gameManager.getMultiplayerChopperPrefab(player ? 0 : 1, 0));		
		return gameObj.GetComponent<Chopper>();
	}
	
	/// <summary>
	/// Stops camera movement and music, enters LOST, checks for an ad after 0.75 s and shows the
	/// result panel after 0.5 s.
	/// </summary>
	public void handlePlayerDied(Chopper chopper)
	{
		cameraMoving.stop();
		hideHglight ();
		guiController.audio.Stop();			
		currentState = GameState.LOST;
		showDeleyedAdd (addDelayVal);
		StartCoroutine(scheduledShowFinalPanel(0.5f));
		return;
	}

	/// <summary>
	/// Single-player endless runs save a better score and pay money for the points; multiplayer
	/// shows nothing here; chapters count the loss and show the lost panel.
	/// </summary>
	protected IEnumerator scheduledShowFinalPanel(float time)
	{
		yield return new WaitForSeconds (time);		
		guiController.hideResults ();
		playDie();
		if (currentLevel.isEndless() && !playingMultiplayer)
		{
			int currP = currentLevel.getCurrentPoints ();
			if (currP > gameManager.getBestResult())
			{
				gameManager.setBestResult(currP);
			}                   
			int moneyEarned = currentLevel.getMoneyForStars(currP);
			guiController.showEndlessResult (currP, gameManager.getBestResult(), gameManager.getCurrentMoney(), moneyEarned);				
			gameManager.increaseMoney (moneyEarned);
			guiController.showTotalMoney (gameManager.getCurrentMoney(), false);
			yield break;
		}

		if (playingMultiplayer)
		{
			yield break;         
		}
		
		// Stars of -1 mean the level has never been finished, so the next level is not offered.
		bool nextAvailable = gameManager.getStarsForLevel (gameManager.getCurrentLevelIndex()) == -1 ? false : true;
		currentLosts ++;
		Debug.Log("Current losts: " + currentLosts);
		// The video offer needs more than lostsToVideo losses, so with the default 5 the sixth
		// loss in a row offers it; the counter resets whenever the offer is due and a video
		// exists, even on the last level where the offer is then withheld.
		bool propose = currentLosts > lostsToVideo && gameManager.hasVideo();
		if (propose)
		{
			currentLosts = 0;		
			propose = propose && gameManager.currentLevelIndex < (gameManager.levels.Length - 1);
		}
		float bestTime = gameManager.getBestTimeForKey(currentLevel.levelKey);
		// A best time of -1 means none is saved yet, shown as "?".
		string timeS = bestTime != -1 ? formatTime(bestTime) : "?";
		guiController.showLostPanel(timeS, nextAvailable, propose, currentLevel.levelTitle);        							
	}
	
	public void showEndlessLeaderboard()
	{
		gameManager.showEndlessLeaderboard ();		
	}
	
	public void showCurrentLeaderboard()
	{
		gameManager.showCurrentLeaderboard ();
	}
	
	/// <summary>
	/// Raising lostsToVideo makes each later offer need one more loss; nothing happens when no
	/// video is ready.
	/// </summary>
	public void watchToSkip()
	{		
		videoState = VideoState.WATCH_TO_SKIP;
		Debug.Log ("Checking video");
		if (gameManager.hasVideo ())
		{
			Debug.Log ("Showing video");
			lostsToVideo ++;
			gameManager.showVideo ();
		}
	}
	
	/// <summary>
	/// Treats the level as completed with 0 stars, unlocks the next button and moves on through the
	/// same path as a win.
	/// </summary>
	protected void handleSkipped()
	{		
		gameManager.setCurrentLevelCompleted (0);
		levelsSelectHandler.enableNextLevel (gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelType());
		internalPlayNext();
	}
	
	public void handleLostVictim()
	{		
		Debug.Log ("HANDLE LOST VICTIM");
		currentChopper.handleDied (false, 0, true);
	}
	
	/// <summary>
	/// Only the local player's collections are sent at once over the network, so the opponent's
	/// tally can update without waiting for the periodic send.
	/// </summary>
	public void onVictimCollected(Chopper chopper)
	{                
		playPoint();
		if (chopper != opponentChopper && playingMultiplayer && online)
		{
			multiplayerController.sendMyUpdate (currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentMoveSpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
		}
		updatePoints ();
	}
	
	protected void stopOpponentChopper()
	{
		if (opponentChopper != null)
		{
			opponentChopper.setStopped ();
		}
	}

	public void shareChaptersResult()
	{
		gameManager.shareChaptersResult (gameManager.getCurrentLevelIndex() + 1);
	}

	public void shareEndlessResult()
	{
		gameManager.shareEndlessResult (currentLevel.getCurrentPoints());
	}
	
	/// <summary>
	/// Records a new best time if none exists or the time is lower; achievements for reaching
	/// levels 10, 20, 40 and 52 (indices 9, 19, 39, 51) and for all three stars are checked only on
	/// single-player records.
	/// </summary>
	public void handleGameFinished()
	{                        
		currentLosts = 0;
		currentState = GameState.WIN;              								
		guiController.audio.Stop();
		guiController.hideResults();
		playClip(victoryClip);	
		float bestTime = gameManager.getBestTimeForKey(currentLevel.levelKey);
		bool record = false;
		if (bestTime == -1 || ((float)timePlay) < bestTime)
		{
			record = true;
			gameManager.setBestTimeForKey(currentLevel.levelKey, timePlay);	
			bestTime = timePlay;
			gameManager.sendCurrentTimeResult (timePlay);
			if (!playingMultiplayer)
			{
				if (gameManager.getCurrentLevelIndex() == 9)
				{
					unlockAchievement(AchievementId.LEVELS10);
				}
				else if (gameManager.getCurrentLevelIndex() == 19)
				{
					unlockAchievement(AchievementId.LEVELS20);
				}
				else if (gameManager.getCurrentLevelIndex() == 39)
				{
					unlockAchievement(AchievementId.LEVELS40);
				}
				else if (gameManager.getCurrentLevelIndex() == 51)
				{
					unlockAchievement(AchievementId.LEVELS52);
				}

				if (gameManager.allFinishedWith3Stars ())
				{
					unlockAchievement(AchievementId.ALL_3_STARS);
				}
			}
		}
		
		// In multiplayer, a final position is sent and a win counts only when the opponent has not
		// finished first; the total wins go to the wins leaderboard.
		if (playingMultiplayer)
		{      
			multiplayerController.sendMyUpdate(currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentMoveSpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
			guiController.showEndMultiplayer(opponentFinished, formatTime(timePlay), formatTime(bestTime));
			guiController.hideBackFromMultiplayer ();
			if (!opponentFinished)
			{
				int wins = gameManager.increaseMultiplayerWins();
				sendCurrentPointResult (getMultiplayerWinsTableId(), wins);
			}
		}
		else
		{
			// Money for a chapter win: stars not yet earned pay the full star money, more stars
			// pay the difference, equal or fewer pay 1 plus 20 % of the star money; a record adds
			// 6 and the level index is added. Example: 2 stars saved, 2 earned, star money 30,
			// record, level index 4 gives 1 + 6 + 6 + 4 = 17.
			int stars = gameManager.getStarsForLevel(gameManager.getCurrentLevelIndex());
			int curr = getStarsNumber(timePlay);
			
			int prevMoney;
            if (stars <= 0)
            {
				prevMoney = currentLevel.getMoneyForStars(curr);
            }
            else
            {
                if (curr > stars)
                {
					prevMoney = currentLevel.getMoneyForStars(curr) - currentLevel.getMoneyForStars(stars);
                }
                else
                {
					prevMoney = 1 + Mathf.RoundToInt(currentLevel.getMoneyForStars(curr) * nextLevelFinishMoneyFactor);
                }	 
			}
	
			if (record)
			{
				prevMoney += newRecordMoneyPremium;
			}
			prevMoney += gameManager.getCurrentLevelIndex();
			
			// The button is refreshed only when gameManager reports the level's stars changed.
			if (gameManager.setCurrentLevelCompleted(curr))
			{
				updateLevelButtonStars (gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelType(), true, curr);						
			}		
			levelsSelectHandler.enableNextLevel (gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelType());
			// Shows the money before the reward is added, then adds it and updates the total
			// without animation.
			guiController.showLevelFinished (formatTime(timePlay), formatTime(bestTime), curr, gameManager.getCurrentMoney(), prevMoney);
			
			gameManager.increaseMoney (prevMoney);
			guiController.showTotalMoney (gameManager.getCurrentMoney(), false);			
		}
	}

	protected void showDeleyedAdd(float time)
	{
		StartCoroutine (showScheduledAdd(time));
	}
	
	IEnumerator showScheduledAdd(float time)
	{
		yield return new WaitForSeconds (time);
		gameManager.showInterstitialIfNeeded ();
	}
	
	IEnumerator scheduledWin(float time)
	{
		yield return new WaitForSeconds (time);
		currentState = GameState.WIN;
		currentChopper.setFinished ();	
	}
	
	public string getMultiplayerWinsTableId()
	{
		return iosMultiplayerLeaderboard;
	}

	protected void sendCurrentTimeResult(string tableId, float res)
	{

	}
	
	protected void sendCurrentPointResult(string tableId, int res)
	{
		LeaderboardsAccessor.submitScore(tableId, res);
	}

	/// <summary>
	/// Converts a finish time to a star count using the current level's thresholds.
	/// </summary>
	protected int getStarsNumber(float time)
	{
		return currentLevel.getStarsForTime (time);
	}

    /// <summary>
    /// P toggles Time.timeScale between 0 and 1 as a pause key. Each player's held, pressed and
    /// released states are ORed across its handlers, so a key and a touch control for the same
    /// player combine.
    /// </summary>
    protected void handleInput()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (Time.timeScale > 0)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }
        if (inputHandlers != null)
        {            
			bool leftPressed, rightPressed, leftHold, rightHold, leftRel, rightRel;
			leftHold = rightHold = leftPressed = rightPressed = leftRel = rightRel = false;		
			for (int i = 0; i < inputHandlers.Length; i++)
			{
				if (inputHandlers[i].playerId == 0)
				{
					leftHold |= inputHandlers[i].directionHold(Direction.LEFT);
					rightHold |= inputHandlers[i].directionHold(Direction.RIGHT);	
					leftPressed |= inputHandlers[i].directionPressed(Direction.LEFT);
					rightPressed |= inputHandlers[i].directionPressed(Direction.RIGHT);					
					leftRel |= inputHandlers[i].directionReleased(Direction.LEFT);
					rightRel |= inputHandlers[i].directionReleased(Direction.RIGHT);
				}
			}
			
			// Any new left or right press closes the movement or boost tutorial.
			if (guiController.isTutorialShown())
			{
				if (leftPressed || rightPressed)
				{
					guiController.hideTutorial();
				}
			}
			if (guiController.isBoostTutorialShown())
			{
				if (leftPressed || rightPressed)
				{
					guiController.hideBoostTutorial();
				}
			}			
			handleActionsFromInput(leftPressed, rightPressed, leftHold, rightHold, leftRel, rightRel, currentChopper, 0);
			
			// A second player's input is read only while an opponent chopper exists.
			if (opponentChopper != null)
			{
				leftHold = rightHold = leftPressed = rightPressed = leftRel = rightRel = false;		
				for (int i = 0; i < inputHandlers.Length; i++)
				{
					if (inputHandlers[i].playerId == 1)
					{
						leftHold |= inputHandlers[i].directionHold(Direction.LEFT);
						rightHold |= inputHandlers[i].directionHold(Direction.RIGHT);	
						leftPressed |= inputHandlers[i].directionPressed(Direction.LEFT);
						rightPressed |= inputHandlers[i].directionPressed(Direction.RIGHT);					
						leftRel |= inputHandlers[i].directionReleased(Direction.LEFT);
						rightRel |= inputHandlers[i].directionReleased(Direction.RIGHT);
					}
				}
				handleActionsFromInput(leftPressed, rightPressed, leftHold, rightHold, leftRel, rightRel, opponentChopper, 1);
			}
        }  
    }

	public void startCameraMove()
	{
		cameraMoving.startMove (currentChopper.transform);
	}

	/// <summary>
	/// A new press while the other side is not held only turns the chopper; holding one side flies
	/// that way; holding both flies with boost toward the side pressed first. Example: right
	/// pressed, then left held too: firstPressed stays RIGHT, so it flies right with boost; nothing
	/// held resets firstPressed and lets the chopper fall.
	/// </summary>
	protected void handleActionsFromInput(bool leftPressed, bool rightPressed, bool leftHold, bool rightHold, bool leftUp, bool rightUp, Chopper chopper, int ind)
	{
		bool boost = leftHold && rightHold;
		if (leftPressed && (!rightHold))
		{
			guiController.hideArrows();
			chopper.watch(Direction.LEFT);
			if (!rightHold)
			{
				firstPressed[ind] = Direction.LEFT;
			}
		}
		else if (rightPressed && (!leftHold))
		{
			guiController.hideArrows();
			chopper.watch(Direction.RIGHT);				
			if (!leftHold)
			{
				firstPressed[ind] = Direction.RIGHT;
			}
		}
		else if (leftHold)
		{
			if (rightHold && (firstPressed[ind] == Direction.RIGHT))
			{
				chopper.fly(Direction.RIGHT, boost);
			}
			else
			{		
				firstPressed[ind] = Direction.LEFT;			
				chopper.fly(Direction.LEFT, boost);
			}					
		}
		else if (rightHold)
		{							
			if (leftHold && firstPressed[ind] == Direction.NONE)
			{
				chopper.fly(Direction.LEFT, boost);
			}
			else
			{
				firstPressed[ind] = Direction.RIGHT;
				chopper.fly(Direction.RIGHT, boost);
			}			
		}
		else
		{			
			firstPressed[ind] = Direction.NONE;
			chopper.handleFall();
		}
	}

    protected void updateTime(bool count)
    {
		if (count)
		{
			timePlay += Time.deltaTime;		
		}
        // Turns seconds into a whole-second part and a hundredths part for the timer label.
        // Example: timePlay 12.345 gives totalHundredths 1234.5, seconds 12 and hundredths 34,
        // shown as "12" and "34".
        // A hundredths value under 10 gets a leading zero so 12.05 reads "05" and not "5".
        float totalHundredths = ((float)timePlay) * 100;
        int seconds = (int)(totalHundredths / 100);
        int hundredths = (int) (totalHundredths - 100 * seconds);
		string hundredthsText = (hundredths < 10) ? "0" + hundredths : string.Empty + hundredths;        
        guiController.setTimeLabel(seconds.ToString(), hundredthsText);
    }

    /// <summary>
    /// Plays only when a clip is given, an audio source exists and sound is enabled in gameManager;
    /// a new clip replaces the one playing.
    /// </summary>
    protected void playClip(AudioClip clp)
    {
		if (audio != null && clp != null)
		{
			if (gameManager.isPlayingSound())
			{
				audio.clip = clp;
				audio.Play();       	
			}
		}        
    }

	protected void stopClip()
	{
		if (audio.isPlaying)
		{
			audio.Stop();
		}		
	}
	
	protected void playPoint()
	{
		playClip(pointClip);
	}

	protected void playDie()
	{
		StartCoroutine(scheduledPlayClip (lostClip, 0));
	}

	IEnumerator scheduledPlayClip(AudioClip clp, float time)
	{
		yield return new WaitForSeconds (time);
		playClip (clp);
	}

	/// <summary>
	/// Chapters show "current/goal"; endless shows only the current points, except in multiplayer
	/// where both players' counts are shown against the goal.
	/// </summary>
	protected void updatePoints()
	{
		if (!currentLevel.isEndless())
		{
			guiController.setPointsLabel(string.Empty + currentLevel.getCurrentPoints() + "/" + currentLevel.getDestPoints());            
		}
		else
		{                        
			if (playingMultiplayer)
			{				
				guiController.setPointsLabel (string.Empty + currentLevel.getCurrentPoints() + "/" + currentLevel.getDestPoints());				
				guiController.setOpponentPoints(string.Empty + opponentPoints + "/" + currentLevel.getDestPoints());				
			}
			else
			{                
				guiController.setPointsLabel(string.Empty + currentLevel.getCurrentPoints());
			}
		}
	}

	protected string formatTime(float val)
	{
		// Output is seconds and hundredths, not minutes: 65.07 becomes "65:07" because seconds is
		// never split into minutes. The ":0" branch pads hundredths under 10.
		float totalHundredths = val * 100;
		int seconds = (int)(totalHundredths / 100);
		int hundredths = (int) (totalHundredths - 100 * seconds);
		string separator = hundredths < 10 ? ":0" : ":";
		return seconds + separator + hundredths;
	}
	
	/// <summary>
	/// Zeroes the timer and refreshes the label without adding the frame time.
	/// </summary>
	protected void resetTime()
	{
		timePlay = 0;
		updateTime (false);
	}

	/// <summary>
	/// Sends position, move speed, state and the last collected victim index only in online
	/// multiplayer, and at most once per multiplayerPositionTimeout.
	/// </summary>
	protected void handleSendingUpdates()
	{
        if (playingMultiplayer && online && currentChopper != null && (Time.time - lastSentMessageTime >= multiplayerPositionTimeout))
		{			
			lastSentMessageTime = Time.time;
			multiplayerController.sendMyUpdate (currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentMoveSpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
		}
	}

	/// <summary>
	/// A state change is sent immediately rather than waiting for the periodic send, and restarts
	/// its timer; this send carries the fly speed.
	/// </summary>
	public void notifyChopperStateChanged(Chopper chopper, ChopperState st, float speed)
	{		
		if (online)
		{
			if (chopper == currentChopper)
			{			
				lastSentMessageTime = Time.time;
				multiplayerController.sendMyUpdate(currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentFlySpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
			}
		}
	}
	
	/// <summary>
	/// A new victim index counts one point for the opponent and marks that victim collected;
	/// repeated messages with the same index add nothing. Reaching the goal stops the opponent and
	/// shows that it finished.
	/// </summary>
	public void UpdateReceived(string participantId, float posX, float posY, float speed, ChopperState state, int lastOpponentCollected)
    {                     
        if (opponentChopper != null)
        {
			if (lastOpponentCollected != lastCollectedByOpponentMountainIndex)
			{
				lastCollectedByOpponentMountainIndex = lastOpponentCollected;
				showVictimCollected(opponentChopper, lastCollectedByOpponentMountainIndex);
				opponentPoints ++;				
				if (opponentPoints == currentLevel.getDestPoints())
				{
					stopOpponentChopper();
					guiController.showLevelTitle("UPS...", 3, 0, "OPPONENT FINISHED", true);
					opponentFinished = true;
				}			
				updatePoints();
			}
			
			// Positions are applied only while the opponent chopper can still move, so a stopped
			// opponent stays where it finished.
			if (opponentChopper.canMove())
			{
	            opponentChopper.setMoveTo(posX, posY, speed, state);
			}
        }
    }
    
    protected void showVictimCollected(Chopper chop, int index)
    {
        currentLevel.setVictimCollected(chop, index);
    }

	/// <summary>
	/// Pauses whatever is on screen: the current state and panel are saved so refusing or going
	/// back can restore them.
	/// </summary>
	public void showMultiplayerInterruptQuestion(string opponentName)
	{
		prevState = currentState;
		currentState = GameState.PAUSED;
		if (guiController.hasCurrentPanel())
		{
			guiController.saveCurrentPanel ();
			guiController.hideCurrentPanel ();
		}
		guiController.showMultiplayerInteruptionPanel (opponentName);		
	}
	
	/// <summary>
	/// Restores the saved state and panel, sends the refusal and leaves the room 0.1 s later; the
	/// main menu is not reopened when leaving completes.
	/// </summary>
	public void refuseMultiplayer()
	{
		currentState = prevState;
		guiController.hideCurrentPanel();		
		guiController.backupPrevPanel ();
		multiplayerController.sendRefuseMessage();
		dontGoTOMainMenu = true;
		StartCoroutine (scheduledLeaveRoom(0.1f));
	}
	
	IEnumerator scheduledLeaveRoom(float time)
	{
		yield return new WaitForSeconds (time);
		multiplayerController.leaveRoom ();
	}
	
	/// <summary>
	/// Either side may confirm first: the match starts here only if this player has already
	/// confirmed, otherwise confirmMultiplayer starts it later.
	/// </summary>
	public void onConfirmationReceived()
	{
		waitingForConfirmation = false;
		opponentConfirmed = true;
		if (meConfirmed)
		{
			guiController.hideCurrentPanel();
			setMultiplayerMode ();
			onMakeMatchSuccess (hostingGame);
		}
	}
	
	/// <summary>
	/// Clears the confirmation and leaves the room, keeping the refusal message on screen instead
	/// of the main menu.
	/// </summary>
	public void onConfirmationRefused()
	{
		meConfirmed = false;
		waitingForConfirmation = false;
		guiController.showOpponentRefused ();
		dontGoTOMainMenu = true;
		multiplayerController.leaveRoom ();
	}
	
	public void backFromConfirmToGame()
	{
		meConfirmed = false;
		waitingForConfirmation = false;
		currentState = prevState;
		guiController.hideCurrentPanel ();
		guiController.backupPrevPanel ();
	}
	
	/// <summary>
	/// If the opponent already confirmed, time is unpaused and the match starts now; otherwise the
	/// waiting screen shows and the timeout starts.
	/// </summary>
	public void confirmMultiplayer()
	{		
		meConfirmed = true;
		multiplayerController.sendConfirmMessage();
		if (opponentConfirmed)
		{
			Time.timeScale = 1;
			guiController.hideCurrentPanel();
			setMultiplayerMode ();
			onMakeMatchSuccess (hostingGame);			
		}
		else
		{
			guiController.showWaitingForOpponentConfirmation();
			waitingForConfirmationStart = Time.time;
			waitingForConfirmation = true;
		}
	}
	
	protected void handleWaitForConfirmation()
	{
		// Update calls it in every state, as the question and the waiting screen pause the game.
		if (waitingForConfirmation && (Time.time - waitingForConfirmationStart > confirmationTimeout))
		{
			waitingForConfirmation = false;
			dontGoTOMainMenu = true;
			multiplayerController.leaveRoom ();
			guiController.showOpponentRefused ();
		}
	}
	
	/// <summary>
	/// Clears the multiplayer flags before returning to the menu, so later levels are built in
	/// single-player mode.
	/// </summary>
	public void backFromMultiplayer()
	{						
		Debug.Log ("LEaving multiplayer");
		multiplayerController.leaveRoom ();
		guiController.hideBackFromMultiplayer();		
		playingMultiplayer = false;
		online = false;
		backToMainMenu();
	}

	public void openInbox()
	{				
		multiplayerController.startMatchFromInbox ();
		guiController.hideCurrentPanel ();
		StartCoroutine (scheduledShowMultiplayerPanel(1f));
	}
	
	IEnumerator scheduledShowMultiplayerPanel(float time)
	{
		yield return new WaitForSeconds (time);
		guiController.showConnectingMultiplayerPanel (false);
	}
    
    public void PlayerFinished(string senderId, float finalTime)
    {

    }

    /// <summary>
    /// Resets both confirmation flags and asks this player whether to accept; the name is
    /// left-padded to 10 characters.
    /// </summary>
    public void onWantPlayMultiplier(bool host)
    {
		hostingGame = host;
		meConfirmed = false;
		opponentConfirmed = false;
		MultiplayerPlayer data = multiplayerController.getOpponentData();
		opponentName = data.playerName.PadLeft(10);
		showMultiplayerInterruptQuestion (opponentName);		
    }

    /// <summary>
    /// Always tears down the level; the main menu reopens unless a refusal or timeout asked to
    /// stay, and the flag is cleared for the next room.
    /// </summary>
    public void LeftRoomConfirmed()
    {
        Debug.Log("Left room confirmed");
        destroyLevel();
        if (!dontGoTOMainMenu)
        {
            showMainMenu();
        }
        dontGoTOMainMenu = false;
    }
    
    protected void showMainMenu()
    {
		playMusic (mainMusic);
		currentState = GameState.MAIN_MENU;
		showSelectedChopper();
		
		guiController.showMainMenu();
    }
       
    /// <summary>
    /// Only another participant's departure removes the opponent chopper.
    /// </summary>
    public void PlayerLeftRoom(string participantId)
    {
        if (participantId != multiplayerController.getMyParticipantId() && opponentChopper != null)
        {
            Destroy(opponentChopper.gameObject);
            opponentChopper = null;   
        }
    }

	public void backFromShopToMain()
	{
		guiController.hideShop();
		currentState = prevState;
	}

	/// <summary>
	/// Saves the current state so backFromShopToMain can restore it.
	/// </summary>
	public void showShop()
	{		
		guiController.showShop();
		prevState = currentState;
		currentState = GameState.SHOP;
	}

    private void OnApplicationFocus(bool focusStatus)
    {
        Debug.Log("Application focus state changed: " + focusStatus);
    }		
}
