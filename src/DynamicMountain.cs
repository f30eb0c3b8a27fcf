/*
 * Represents one spawned platform that carries victims and removes itself once it falls below the
 * level's removal point. init must run first, since it stores the level and container and creates
 * the victim list that placeVictims, getVictim and clear use. Victims come from pooled prefabs and
 * are placed at the mountain's locations. clear notifies the container, clears every victim and
 * hands the object back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for any mountain object used in CopterBlast gameplay.
/// Serves as base for spawner too,
/// </summary>
public class DynamicMountain : MonoBehaviour {

    public Transform victimSpawnPoint;

    /// <summary>
    /// Relative point defining whole bottom
    /// i.e. point that determines vertical size of this mountain
    /// </summary>
    public Transform bottomPoint;

    /// <summary>
    /// Point that determines where vertical distance
    /// between this mountain and next spawn point
    /// </summary>
    public Transform basePoint;
    public GameObject[] victimPrefabs;
    public Transform[] victimLocations;

    public int initialVictimsNumber = 0;

    public Vector3 predefinedPos = Vector3.zero;

    public int minimalPointsToSpawn = -1;
    public int maximalPointsToSpawn = -1;

    public int numberInList = 1;

    public bool[] sideSupported = new bool[2]{ true, true };

    protected List<Victim> currentVictims;
    protected ChopperLevel level;

    public bool hasPredefinedXPos;
    public bool hasPredefinedYPos;

    protected MountainContainer container;

    public virtual void init(ChopperLevel l, MountainContainer cont)
    {
        container = cont;
        level = l;
        currentVictims = new List<Victim>();

        if (initialVictimsNumber > 0)
        {
            placeVictims(initialVictimsNumber, false);
        }
    }

    public Victim getVictim(int ind)
    {
        if (currentVictims.Count <= ind)
        {
            return null;
        }

        return currentVictims[ind];
    }

    /// <summary>
    /// Total height of the mountain.
    /// </summary>
    /// <returns></returns>
    public float getHeight()
    {
        // Example: victimSpawnPoint at local y 3 and bottomPoint at local y -4 give a height of 7.
        return victimSpawnPoint.localPosition.y - bottomPoint.localPosition.y;
    }

    /// <summary>
    /// Gets the difference between this mountain and previous
    /// </summary>
    /// <returns>The spawn difference.</returns>
    public float getSpawnDifference()
    {
        // Returned as a positive offset: a bottomPoint at local y -4 yields 4, the amount to raise
        // the pivot so the bottom sits at the spawn height.
        return -bottomPoint.localPosition.y;
    }

    /// <summary>
    /// Gets the base spawn difference (used only for the first mountain)
    /// </summary>
    /// <returns></returns>
    public float getBaseDiffernece()
    {
        return -basePoint.localPosition.y;
    }

    protected void checkRemoveMountain()
    {
        if (transform.position.y < level.removeMountainPosition.position.y)
        {
			clear();
        }
    }

    public void setVictimCollected(int index, Chopper chop)
    {
        currentVictims[index].setCollected(chop);
    }

    public void placeVictims(int num, bool external = true)
    {
        // Mountains with initialVictimsNumber above zero place their own victims in init with
        // external false, so later external calls do nothing.
        if (external && initialVictimsNumber > 0)
        {
            return;
        }

        List<Transform> currentLocations = new List<Transform>();

        for(int i = 0; i < victimLocations.Length; i++)
        {
            currentLocations.Add(victimLocations[i]);
        }

        // When num equals the location count, location i holds victim i in order; otherwise
        // locations are picked at random, each used at most once.
        bool useRandomLoc = num != victimLocations.Length;

        List<GameObject> copyVictims = new List<GameObject>();
        copyVictims.AddRange(victimPrefabs);

        if (victimPrefabs.Length > 0)
        {
            for(int i = 0; i < num; i++)
            {
                // Prefabs are drawn from a copy and removed from it after use, so a single call
                // draws each prefab at most once.
                int rand = (int)(Random.value * copyVictims.Count);
                GameObject vict = PoolManager.Spawn(copyVictims[rand]);
                if (copyVictims.Count > 0)
                {
                    copyVictims.RemoveAt(rand);
                }
                Transform useLocation = null;

                if(useRandomLoc && currentLocations.Count > 0)
                {
                    rand = (int)(Random.value * currentLocations.Count);
                    useLocation = currentLocations[rand];
                    currentLocations.RemoveAt(rand);
                }
                else
                {
                    useLocation = victimLocations[i];
                }

                vict.transform.position = useLocation.position;
				Victim victObj = vict.GetComponent<Victim>();
				// Parenting to the location's parent makes the victim follow that parent's
				// movement.
				victObj.transform.parent = useLocation.parent;
                victObj.init(this);
                currentVictims.Add(victObj);
            }
        }
    }

    public void handleVictimCleared(Victim v)
    {
        currentVictims.Remove(v);
    }



    public virtual void handleMountain()
    {
        checkRemoveMountain();
    }

    public virtual void clear()
    {
		transform.parent = null;
        container.handleMountainRemoved(this);

        // The loop ends only if each victim's clear leads to handleVictimCleared removing it from
        // currentVictims.
        while (currentVictims.Count > 0)
        {
            currentVictims[0].clear();
        }

        PoolManager.Despawn(gameObject);
    }
}
