/*
 * Spawns pooled moving objects at startPosition, sends them towards destPosition and advances them
 * on each handleSpawner call. init must run before handleSpawner; it sets a difficulty factor that
 * shortens the spawn interval and speeds up objects. The first spawn waits initialTimeout plus a
 * random extra, and later ones wait spawnTimeout plus a new random extra. When endless is false,
 * spawning stops after one item. clear removes all objects and halts handleSpawner until the next
 * init.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicSpawner : MonoBehaviour
{

	public Transform startPosition;
	public Transform destPosition;

	public Direction itemsDir;
	public float initialTimeout;
	public float spawnTimeout = 3.0f;

	protected float minTimeout = 2.0f;
	public bool endless = true;
	public bool continueSpawning = true;

	protected float lastSpawnTime;

	public float maxRandomDiff = 2.0f;
	public float startAdditionalTimeout;

	public GameObject[] movingObjectPrefabs;

	public bool loging;

	public bool endlessClouds;

	public bool randomizeX;

	protected List<MovingObject> objects;

	protected bool firstSpawnDone;

	protected bool currentContinueSpawning;

	protected float currentRandomDiff;

	protected Transform itemsParent;

	public bool hasInitialItem;

	protected bool cleared;

	protected float diffFactor = 1.0f;

	protected float initialSpawnTimeout;

	void Awake()
	{
		initialSpawnTimeout = spawnTimeout;
	}

	public void init(float difficultyModifier)
	{
		cleared = false;
		currentContinueSpawning = continueSpawning;
		diffFactor = difficultyModifier;

		// The division acts on the serialized value kept at Awake, so repeated init calls on a
		// pooled object each start from it. For example, 3 / 1.5 gives 2.
		spawnTimeout = initialSpawnTimeout / diffFactor;
		// Example: a base of 3 with factor 2 gives 1.5, which is raised here to 2.
		if (spawnTimeout < minTimeout)
		{
			spawnTimeout = minTimeout;
		}

        if (objects == null)
		{
			objects = new List<MovingObject>();
		}

        // startAdditionalTimeout moves the reference time forward, delaying the first spawn by
        // that amount.
        lastSpawnTime = Time.time + startAdditionalTimeout;

        currentRandomDiff = getNextRandomDiff();
        firstSpawnDone = false;
		if (hasInitialItem)
        {
            // hasInitialItem spawns at once and marks the first spawn done, so the next one waits
            // the regular spawnTimeout.
            spawnNewItem(); 
            firstSpawnDone = true;
        }
	}

	public void setItemsParent(Transform par)
	{
		itemsParent = par;
		for(int i = 0; i < objects.Count; i++)
		{
			objects[i].transform.parent = par;
		}
	}

	public void clear()
	{
		firstSpawnDone = false;
		currentContinueSpawning = continueSpawning;
		itemsParent = null;

		while(objects.Count > 0)
		{
			// Each remove calls back into this spawner's remove, which shrinks the list so the
			// loop terminates.
			objects[0].remove();
		}

		cleared = true;
	}

	public int getMovingObjectsNumber()
	{
		int num = 0;
		for(int i = 0; i < objects.Count; i++)
		{
			if (objects[i].isMoving())
			{
				num++;
			}
		}

		return num;
	}

	public void remove(MovingObject obj)
	{
		objects.Remove(obj);
	}

	public void spawnNewItem()
	{
		int rand = (int)(Random.value * movingObjectPrefabs.Length);
		GameObject item = PoolManager.Spawn(movingObjectPrefabs[rand]);

		item.transform.parent = itemsParent;

		MovingObject itMovingObj = item.GetComponent<MovingObject>();

		Vector3 usePos = startPosition.position;
		// Randomization applies only while firstSpawnDone is false, which means the item spawned
		// by init, since handleSpawner sets the flag before spawning.
		if (randomizeX && !firstSpawnDone)
		{
			if (endlessClouds)
			{
				// For clouds the start lies in the last three quarters of the path: start x 0 and
				// destination x 8 give 2 plus up to 6.
				usePos = usePos + (destPosition.position - usePos) / 4;

				usePos += Random.value * (destPosition.position - startPosition.position) * 3/4;
			}
			else
			{
				usePos = usePos + Random.value * (destPosition.position - usePos);
			}

		}

		// Clouds are passed modifInitialPos false, so the spawn margin does not pull them back.
		itMovingObj.placeItem(usePos, itemsDir, destPosition, this, !endlessClouds);
		itMovingObj.transform.parent = itemsParent;
		itMovingObj.setMoving(true);

		// Example: factor 1.5 with initialSpeed 1.5 gives a speed of 2.25.
		itMovingObj.setCurrentSpeed(diffFactor * itMovingObj.initialSpeed);

		objects.Add(itMovingObj);
	}

	protected void handleMovingObjects()
	{
		// handleMove may remove an object from this list mid-loop, so the loop runs from the end
		// and skips none.
		for(int i = objects.Count - 1; i >= 0; i--)
		{
			objects[i].handleMove();
		}
	}

	protected float getNextRandomDiff()
	{
		return Random.value * maxRandomDiff;
	}

	public void handleSpawner()
	{
		if (!cleared)
		{
			if (!firstSpawnDone)
			{
				if (Time.time - lastSpawnTime > initialTimeout + currentRandomDiff && currentContinueSpawning)
				{
					firstSpawnDone = true;
					lastSpawnTime = Time.time;
					spawnNewItem();
					currentContinueSpawning = endless;
					currentRandomDiff = getNextRandomDiff();
				}
			}
			else
			{
				if (Time.time - lastSpawnTime > spawnTimeout + currentRandomDiff && currentContinueSpawning)
				{
					lastSpawnTime = Time.time;
					spawnNewItem();
					currentContinueSpawning = endless;
					currentRandomDiff = getNextRandomDiff();
				}
			}

			handleMovingObjects();
		}
	}
}
