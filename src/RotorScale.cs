/*
 * Makes a rotor look as if it is spinning by ping-ponging its local scale on one axis between
 * minScale and maxScale. Each half-swing lasts 1/(speed*speedFactor) seconds, 0.2 s with defaults.
 * It runs only while moving and GameEngine.shouldAnimate allows, or when forced. Stopping snaps
 * the rotor to maxScale.
 */
using UnityEngine;

public class RotorScale : MonoBehaviour {

	protected Vector3 startScale;
	protected Vector3 destScale;
	protected float scaleTime;
	public float speed = 5;
	public bool moving = true;

	protected bool scaleDown = true;
	public float minScale = 0.05f;
	public float maxScale = 1.2f;

	public bool horizontal = true;

	protected bool forcedMoving;

	protected float speedFactor = 1f;

	protected GameEngine gameEngine;

	// Use this for initialization
	void Start () {
		startScale = transform.localScale;
		destScale = (horizontal) ? new Vector3 (minScale, 1, 1) : new Vector3 (1, minScale, 1);
		gameEngine = GameEngine.getInstance();
	}

	public void setMoving (bool flag, bool forced = false) {
		forcedMoving = forced;
		moving = flag;
		if (!moving) {
			destScale = (horizontal) ? new Vector3 (maxScale, 1, 1) : new Vector3 (1, maxScale, 1);
			transform.localScale = destScale;
		}
	}

	public void setSpeedFactor (float fact) {
		speedFactor = fact;
	}

	// Update is called once per frame
	void Update () {
		// Forced moving overrides both the moving flag and the GameEngine check.
		if ((moving && gameEngine.shouldAnimate()) || forcedMoving) {
			scaleTime += Time.deltaTime * speed * speedFactor;
			transform.localScale = Vector3.Lerp(startScale, destScale, scaleTime);
			if (scaleTime >= 1) {
				scaleTime = 0;
				// The next swing starts where this one ended and reverses direction.
				startScale = transform.localScale;
				if (scaleDown) {
					destScale = (horizontal) ? new Vector3 (maxScale, 1, 1) : new Vector3 (1, maxScale, 1);
				}
				else {
					destScale = (horizontal) ? new Vector3 (minScale, 1, 1) : new Vector3 (1, minScale, 1);
				}
				scaleDown = !scaleDown;
			}
		}
	}
}
