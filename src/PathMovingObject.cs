/*
 * Moves an object along points: either the path transforms or, with bezier, a curve sampled from
 * them at Start. setNewMove prepares each segment, and handleMove advances it every frame while
 * automatic is set. When progress reaches 1, changeDist picks the next target, wrapping around or
 * bouncing between the ends. reset restores the starting local position, scale and indexes so
 * outside code can replay the motion.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathMovingObject : MonoBehaviour {

	public Transform[] path;
	protected int prevDestPointIndex;
	public int currentDestPointIndex;

	protected int currentIndexModifier = 1;
	public float speed = 1;
	public bool loop = true;

	public bool bezier;
	protected float moveTime;
	protected Vector3 startPosition;
	protected float currentSpeed;

	protected bool moving = true;

	protected List<Vector3> bezierPoints;

	public bool localPos;

	protected Vector3 initialPos;
	protected Vector3 initialScale;

	public bool automatic = true;
	public bool changeDirHorizontal;
	public bool resetPosWhenLoop;

	public int[] pointIndexesToChangeDir;

	protected float scale = 0.35f;

	
	/// <summary>
	/// Leaves moveTime and startPosition alone, so callers follow it with setNewMove.
	/// </summary>
	public void reset() {
		transform.localScale = initialScale;
		transform.localPosition = initialPos;
		currentDestPointIndex = 0;
		prevDestPointIndex = 0;
	}

	public void handleMove() {
		if (moving) {
			// moveTime is segment progress from 0 to 1. Since currentSpeed is speed divided by
			// segment length, a 4-unit segment at speed 1 takes 4 seconds.
			moveTime += currentSpeed * Time.deltaTime;
			
			if (!bezier) {
				// With localPos, a segment always runs between the previous and current path
				// points rather than from where the object stopped.
				if (localPos) {
					transform.position = Vector3.Lerp(path[prevDestPointIndex].position, path[currentDestPointIndex].position, moveTime);
				} else {
					transform.position = Vector3.Lerp(startPosition, path[currentDestPointIndex].position, moveTime);
				}
				
			} else {
				transform.position = Vector3.Lerp(startPosition, bezierPoints[currentDestPointIndex], moveTime);
			}
			if (moveTime >= 1) {
				changeDist();
				setNewMove();
			}
		}
	}
	
	/// <summary>
	/// Picks the next destination index and flips the sprite at listed points or, with
	/// changeDirHorizontal, at the ends of the path.
	/// </summary>
	protected void changeDist() {
		int size = bezier ? bezierPoints.Count : path.Length;
		prevDestPointIndex = currentDestPointIndex;
		if (loop) {
			if (pointIndexesToChangeDir != null && pointIndexesToChangeDir.Length > 0) {
				for (int i = 0; i < pointIndexesToChangeDir.Length; i++) {
					if (pointIndexesToChangeDir[i] == currentDestPointIndex) {
						transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				}
			}
			// Example with 4 points stepping forward: target 3 wraps to 0.
			currentDestPointIndex += currentIndexModifier;
			currentDestPointIndex = currentDestPointIndex % size;
			// Jumps straight to point 0 and aims at the next point, instead of travelling back to
			// the start.
			if (resetPosWhenLoop) {
				if (currentDestPointIndex == 0) {
					if (localPos) {
						transform.position = path[currentDestPointIndex].position;
					} else {
						transform.position = path[currentDestPointIndex].position;
					}
					currentDestPointIndex += currentIndexModifier;
				}
			}
		} else {
			if (currentIndexModifier > 0) {
				// Bouncing example: with 3 points and target 2, the next step would reach 3, so
				// the step turns negative and the target becomes 1.
				if (currentDestPointIndex + currentIndexModifier >= size) {
					currentIndexModifier *= -1;
					if (changeDirHorizontal) {
						transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				}
			} else if (currentDestPointIndex + currentIndexModifier < 0) {
				currentIndexModifier *= -1;
				if (changeDirHorizontal) {
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}
			currentDestPointIndex += currentIndexModifier;
		}

	}

	public void setNewMove() {
		moveTime = 0;
		startPosition = transform.position;
		float dist = 0;
		if (!bezier) {
			dist = Vector3.Distance(startPosition, path[currentDestPointIndex].position);

		} else {
			dist = Vector3.Distance(startPosition, bezierPoints[currentDestPointIndex]);
		}
		// Coincident points give zero distance, so the target is advanced and the segment rebuilt
		// until the target is some distance away.
		if (dist > 0) {
			currentSpeed = speed / dist;
		} else {
			changeDist();
			setNewMove();
		}
	}
	// Use this for initialization
	void Start () {
		initialPos = transform.localPosition;
		initialScale = transform.localScale;
		if (automatic) {
			if (bezier) {
				// Curve points come from the path transforms' world positions with the fixed
				// scale. Indexes then refer to bezierPoints.
				BezierPath bezierPath = new BezierPath();
				var list = new List<Vector3>();
				for (int i = 0; i < path.Length; i++) {
					list.Add(path[i].position);
				}
				bezierPath.Interpolate(list, scale);//scale = 0.35f
				bezierPoints = bezierPath.GetDrawingPoints2();
				Debug.Log("Has bezier points: " + bezierPoints.Count);
			}
			prevDestPointIndex = 0;
			setNewMove();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (automatic) {
			handleMove();
		}
		
	}
}
