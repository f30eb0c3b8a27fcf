/*
 * Toggles a derived object's state on a timer. The first toggle comes after initialTimeout,
 * delayed further by additionalStartTimeout, and later toggles come every switchTimeout. Switching
 * happens only while the game engine reports it should animate; the engine is fetched in Start,
 * before the first Update.
 */
using UnityEngine;

public abstract class ObjectSwitcher : MonoBehaviour
{

	public float switchTimeout = 1.0f;
	public float initialTimeout;
	public bool currentlyActive;

	protected float lastSwitchTime;
	protected float currentTimeout;
	protected GameEngine gameEngine;
	protected bool closed;

	public float additionalStartTimeout;

	// Use this for initialization
	void Awake()
	{
		lastSwitchTime = Time.time + additionalStartTimeout;
		currentTimeout = initialTimeout;

		if (currentlyActive)
			switchObject(true);
	}

	void Start()
	{
		gameEngine = GameEngine.getInstance();
	}

	protected abstract void switchObject(bool flag);

	protected void handleSwitching()
	{
		if (Time.time - lastSwitchTime > currentTimeout)
		{
			currentlyActive = !currentlyActive;
			switchObject(currentlyActive);
			lastSwitchTime = Time.time;

			currentTimeout = switchTimeout;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (gameEngine.shouldAnimate())
		{
			handleSwitching();
		}
		else if (!closed)
		{
			closed = true;
		}
	}
}
