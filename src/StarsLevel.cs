using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level with timed stars and money rewards. It adds its inspector mountains to the base list and
/// initializes them along with spawners at the set difficulty. Spawners run in the level loop, and
/// also in the environment update while waiting.
/// </summary>
public class StarsLevel : ChopperLevel {

	public DynamicMountain[] initialDynamicMountains;
	public DynamicSpawner[] dynamicSpawners;

	public float[] timeForStars = new float[] { 20, 12 };
	protected int[] moneyForStars = new int[] {20, 30, 40};

	public float difficulty = 1;
	
	public override void init(GameEngine main, Chopper chop) {
		base.init(main, chop);
		Debug.Log("Initiating obstacles");
		dynamicMountains.AddRange(initialDynamicMountains);
		for (int i = 0; i < dynamicMountains.Count; i++) {
			dynamicMountains[i].init(this, this);
		}
		for (int i = 0; i < dynamicSpawners.Length; i++) {
			dynamicSpawners[i].init(difficulty);
		}

	}

	public override int getMoneyForStars(int stars) {
		// Expects stars from 1 to 3, giving 20, 30 or 40.
		return moneyForStars[stars - 1];
	}

	public override void clear() {
		base.clear ();
		for (int i = 0; i < dynamicSpawners.Length; i++) {
			dynamicSpawners[i].clear();
		}
	}

	public override void handleEnvironment(bool isWaiting) {
		base.handleEnvironment(isWaiting);
		if (isWaiting) {
			for (int i = 0; i < dynamicSpawners.Length; i++) {
				dynamicSpawners[i].handleSpawner();
			}
		}
	}

	public override void handleLevel() {
		base.handleLevel();
		for (int i = 0; i < dynamicSpawners.Length; i++) {
			dynamicSpawners[i].handleSpawner();
		}
	}
	

	public override int getStarsForTime(float time) {
		// Times are thresholds from slowest to fastest. With {20, 12}, 25 s gives 1 star, 15 s
		// gives 2 and 10 s gives 3.
		for (int i = 0; i < timeForStars.Length; i++) {
			if (time > timeForStars[i]) {
				return i + 1;
			}
		}

		return 3;
	}

}
