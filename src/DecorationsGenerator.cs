/*
 * Keeps a column of pooled decoration prefabs spawning above a moving spawn point. init creates
 * the list and lays out an initial run. After that, handleGenerator must be called repeatedly: it
 * spawns one new piece whenever the topmost piece is far enough below the spawn point, then lets
 * each piece check its own removal. Pieces report their removal back through
 * handleMountainRemoved, which keeps the list in step.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Clas generating decorations as the chopper is moving up.
/// </summary>
public class DecorationsGenerator : MountainSpawner, MountainContainer
{

	public DynamicMountain[] mountainsPrefabs;
	public Transform itemSpawnPoint;

	protected List<DynamicMountain> decorations;

	protected ChopperLevel level;
	public Direction direction;
	public Transform initialSpawnPos;
	public float minDecorationYDiff = 5.0f;
	public float randomDEcorationYDiff = 2.0f;
	public int initialDecorationsNum = 5;
	public Transform itemsParent;

	public void init(ChopperLevel endlessLevel)
	{
		decorations = new List<DynamicMountain>();
		level = endlessLevel;
		spawnInitial();
	}

	protected void spawnInitial()
	{
		float useY = initialSpawnPos.position.y + Random.value * randomDEcorationYDiff;
		for(int i = 0; i < initialDecorationsNum; i++)
		{
			spawnNewPrefab(useY);
			// Example: with minDecorationYDiff 5 and randomDEcorationYDiff 2, starting at y 0
			// spaces the pieces 5 to 7 apart.
			useY += minDecorationYDiff + Random.value * randomDEcorationYDiff;
		}
	}

	protected void handleDecoarations()
	{
		for(int i = 0; i< decorations.Count; i++)
		{
			decorations[i].handleMountain();
		}
	}

	public void handleGenerator()
	{
		bool shouldSpawn = false;

		if (decorations.Count > 0)
		{
			if ((itemSpawnPoint.position.y - decorations[decorations.Count - 1].transform.position.y) > minDecorationYDiff)
			{
				shouldSpawn = true;
			}
		}
		else
		{
			shouldSpawn = true;
		}

		if (shouldSpawn)
		{
			Vector3 spawnPos = itemSpawnPoint.position + Random.value * randomDEcorationYDiff * Vector3.up;
			spawnNewPrefab(spawnPos.y);
		}

		handleDecoarations();
	}

	protected void spawnNewPrefab(float y)
	{
		GameObject item = PoolManager.Spawn(getPrefab());
		DynamicMountain dyn = item.GetComponent<DynamicMountain>();


		float usePos;

		if (dyn.hasPredefinedXPos)
		{
			usePos = dyn.predefinedPos.x;
		}
		else
		{
			usePos = getRandomXPos();
		}

		item.transform.position = new Vector3(usePos, y, transform.position.z);
		dyn.init(level, this);
		decorations.Add(dyn);

		if (dyn is DynamicPlaneSpawner)
		{
			((DynamicPlaneSpawner)dyn).setItemsParent(itemsParent);
		}
	}

	protected GameObject getPrefab()
	{
		// Random.value can return exactly 1.0, which gives an index equal to Length; the clamp
		// maps that case to the last prefab.
		int random = (int)(Random.value * mountainsPrefabs.Length);
		if (random >= mountainsPrefabs.Length)
		{
			random = mountainsPrefabs.Length - 1;
		}

		return mountainsPrefabs[random].gameObject;
	}

	public void clear()
	{
		// The loop ends only because each piece's clear calls handleMountainRemoved, which removes
		// it from decorations.
		while(decorations.Count > 0)
		{
			decorations[0].clear();
		}
	}


	public void handleMountainRemoved(DynamicMountain mountain)
	{
		decorations.Remove(mountain);
	}
}
