/*
 * Builds an upward-scrolling level by spawning pooled mountains ahead of the moving camera. It
 * alternates between mountain spawners and draws prefabs from refillable lists filtered by how
 * many victims have been generated. A victimsToCollect of -1 makes the level endless. Otherwise,
 * once that many victim mountains exist, a landing mountain is spawned as the destination and
 * spawning stops. Special obstacle emitters can replace a mountain, or prepare and emit their own
 * obstacles after each spawn. Every point change raises chopper speed, and the camera and water
 * follow a speed derived from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndlessChopperLevel : ChopperLevel
{

    protected float currentCameraSpeed;
    protected float currentCameraSpeedFactor;

    /// <summary>
    /// The three tables are indexed together by currentChangeValIndex, which moves to the next
    /// stage once camera speed passes changeFactorVals at the current stage.
    /// </summary>
    protected float[] heliSpeedIncreaseFactors = new float[] { 1.05f, 1.03f, 1.01f, 1.0005f };
    protected float[] cameraDifferences = new float[] { 0.01f, 0.0075f, 0.005f, 0.003f };
    protected float[] changeFactorVals = new float[] { 0.8f, 1.0f, 1.2f, 1.5f };

    protected int currentChangeValIndex;

    public DynamicMountain[] mountainsPrefabs;
    public MountainSpawner[] mountainSpawners;

    protected int obstaclesGenerated;

    public float basicCameraSpeedFactor = 0.5f;

    public Transform baseFirstSpawn;

    protected int victimGenerated = 0;

    /// <summary>
    /// list of obstacles : first is left generators list, second is right list.
    /// </summary>
    protected List<DynamicMountain>[] obstaclesLists;

    public int currentMountainSpawnerIndex = 1;

    public DynamicMountain landingMountainPrefab;

    public int initialMountainsNumber = 4;

    public float minCameraSpeedDifference = 0.1f;


    public float helicopterSpeed = 1.0f;

    /// <summary>
    /// A new mountain is spawned while the topmost one sits less than this far above the camera.
    /// </summary>
    protected float yDiffToSpawn = 6;

    /// <summary>
    /// between 0.2f and 1.0f
    /// </summary>
    public float minYMargin = 0.2f;

    /// <summary>
    /// between 1.0f and 3.0f
    /// </summary>
    public float maxYMargin = 2f;

    protected int currentMaxVictims = 1;

    protected Vector3 removePointDelta = new Vector3(0, 10, 0);


    public override void init(GameEngine main, Chopper chop)
    {
        base.init(main, chop);

        spawnInitialMountains();
        currentCameraSpeedFactor = basicCameraSpeedFactor;

        showInitialHiglight();
    }

    /// <summary>
    /// show the hiighlight  for first victim.
    /// </summary>
    protected virtual void showInitialHiglight()
    {
        // Requires the first mountain to hold at least one victim, since getVictim returns null
        // otherwise.
        gameEngine.showHiglightForTime(dynamicMountains[0].getVictim(0).transform.position + (2 * higlightDelta), dynamicMountains[0].getVictim(0).transform, 2.0f);
    }

    protected virtual void spawnInitialMountains()
    {
        for (int i = 0; i < initialMountainsNumber; i++)
        {
            spawnNewMountain();
        }
    }

    public override bool hasTimeResult()
    {
        return victimsToCollect != -1;
    }

    protected void handleSpawningNewMountain()
    {
        if (shouldSpawnNewMountain())
        {
            spawnNewMountain();
        }
    }

    public override int getMoneyForStars(int stars)
    {
        // stars / 10 is integer division done before the float conversion: 25 stars gives diff 2,
        // then 25 + (int)(2 * 1.414 * 10) = 25 + 28 = 53.
        float diff = stars / 10;
        return stars + (int)(diff * Mathf.Sqrt(diff) * 10);

    }

    protected bool shouldSpawnOnBorders()
    {
        for (int i = 0; i < currentSpecialEmitters.Count; i++)
        {
            if (currentSpecialEmitters[i] is RocketSpawner)
            {
                if (((RocketSpawner)currentSpecialEmitters[i]).shouldSpawnMountainOnBorder())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public float getCurrentCameraSpeed()
    {
        return currentCameraSpeed;
    }

    public float getCurrentCameraHeight()
    {
        return gameEngine.cameraMoving.transform.position.y;
    }

    /// <summary>
    /// Higlights the first dynamic mountain with not collected victim.
    /// </summary>
    protected void higlightFirstNotCollected()
    {
        // Mountains are scanned in spawn order, so the earliest-spawned mountain whose first
        // victim is active and collectable gets the highlight.
        for (int i = 0; i < dynamicMountains.Count; i++)
        {
            if (dynamicMountains[i].getVictim(0) != null)
            {
                if (dynamicMountains[i].getVictim(0).gameObject.activeInHierarchy)
                {
                    if (dynamicMountains[i].getVictim(0).canBeCollected())
                    {
                        Victim vic = dynamicMountains[i].getVictim(0);
                        gameEngine.showHiglightForTime(vic.transform.position + (2 * higlightDelta), vic.transform, 1.0f);
                        return;
                    }
                }
            }
        }
    }

    public override void notifyCollectedFromMountain(Chopper chop, DynamicMountain mount)
    {
        // Hints are given only until the player reaches 3 points.
        if (getCurrentPoints() < 3)
        {
            higlightFirstNotCollected();
        }
    }


    protected virtual bool shouldSpawnNewMountain()
    {
        if (dynamicMountains.Count > 0)
        {
            if ((dynamicMountains[dynamicMountains.Count - 1].transform.position.y - gameEngine.cameraMoving.transform.position.y) < yDiffToSpawn)
            {
                // The +1 lets one spawn follow the last victim mountain so the landing mountain
                // appears. With victimsToCollect 10, the landing is spawned when victimGenerated
                // is 10 and raises it to 11, after which this returns false.
                if (victimsToCollect == -1 || victimGenerated < victimsToCollect +1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    protected float getNextMountainYMargin()
    {
        // The second mountain sits a fixed 2 above the first; from the third on, gaps are random
        // between minYMargin and maxYMargin.
        if (obstaclesGenerated > 1)
        {
            return minYMargin + Random.value * (maxYMargin - minYMargin);
        }
        return 2.0f;
    }

    protected override void handleDestPointsAchieved()
    {
        if (victimsToCollect != -1)
        {
            base.handleDestPointsAchieved();
        }
    }

    public override bool isEndless()
    {
        return victimsToCollect == -1;
    }

    protected virtual bool shouldPlaceOnCenter()
    {
        return false;
    }

    protected void spawnNewMountain()
    {
        float newXPos = mountainSpawners[currentMountainSpawnerIndex].getRandomXPos();
        // useSpawner keeps the side chosen for this mountain before the index advances, and it
        // selects which prefab list to draw from.
        int useSpawner = currentMountainSpawnerIndex;

        if (shouldPlaceOnCenter())
        {
            newXPos = 0;
        }

        if(shouldSpawnOnBorders())
        {
            // Border placement puts a mountain from spawner 1 at its rightLoc and one from any
            // other spawner at its leftLoc, overriding the centre choice.
            newXPos = (currentMountainSpawnerIndex == 1) ? (mountainSpawners[currentMountainSpawnerIndex].rightLoc.position.x) : (mountainSpawners[currentMountainSpawnerIndex].leftLoc.position.x);
        }

        float newYPos = 0;

        if (dynamicMountains.Count == 0)
        {
            newYPos = baseFirstSpawn.position.y;
            // The first mountain always uses baseFirstSpawn's height and the current spawner's
            // leftLoc, ignoring the centre and border choices.
            newXPos = mountainSpawners[currentMountainSpawnerIndex].leftLoc.position.x;
        }
        else
        {
            // Example: a previous victim point at y 10 and a margin of 1.2 give 11.2; a prefab
            // whose bottomPoint is at local y -3 then adds 3, for a final y of 14.2.
            newYPos = dynamicMountains[dynamicMountains.Count - 1].victimSpawnPoint.position.y + getNextMountainYMargin();
        }

        currentMountainSpawnerIndex = (currentMountainSpawnerIndex + 1) %mountainSpawners.Length;

        bool landing = false;

        DynamicMountain prefabUse = null;

        // Landing mode triggers once, since victimGenerated is incremented past victimsToCollect
        // here.
        if (victimsToCollect != -1 && victimGenerated == victimsToCollect)
        {
            prefabUse = landingMountainPrefab;
            victimGenerated++;
            landing = true;
        }
        else
        {
            prefabUse = handleSpecialObstacleSpawnersWhenSpawning();

            if(prefabUse == null)
            {
                prefabUse = getRandomMountainPrefab(useSpawner);

                victimGenerated++;
            }
            else
            {
                Debug.Log("HAS SPECIAL PREFAB : " + prefabUse.gameObject.name);
                // A special prefab advances the spawner index a second time, so with two spawners
                // the next mountain reuses this one's spawner.
                currentMountainSpawnerIndex = (currentMountainSpawnerIndex + 1) % mountainSpawners.Length;
            }
        }

        float diffHeight = prefabUse.getSpawnDifference();

        if (dynamicMountains.Count == 0)
        {
            diffHeight = prefabUse.getBaseDiffernece();
        }

        newYPos += diffHeight;

        GameObject obstacle = PoolManager.Spawn(prefabUse.gameObject);
        DynamicMountain dyn = obstacle.GetComponent<DynamicMountain>();

        if(dyn.hasPredefinedXPos)
        {
            // A predefined X overrides the random, centre, border and first-mountain positions.
            newXPos = dyn.predefinedPos.x;
        }

        //fill the destLanding.
        if (landing)
        {
            DynamicLandingMountain landSpot = obstacle.GetComponent<DynamicLandingMountain>();
            destLanding = landSpot.landing;
            landings[1] = destLanding;
        }

        obstacle.transform.position = new Vector3(newXPos, newYPos, baseFirstSpawn.position.z);
        
        // init must run before placeVictims because it creates the mountain's victim list; this
        // level serves as both level and container.
        dyn.init(this, this);
        dyn.placeVictims(currentMaxVictims);

        dynamicMountains.Add(dyn);

        handleMountainGenerated();
    }

    protected void handleMountainGenerated()
    {
        // Emitters are first told about the spawn, then those not preparing emit, and finally any
        // that ask for removal are cleared and dropped from the active list.
        obstaclesGenerated++;

        for (int i = 0; i < currentSpecialEmitters.Count; i++)
        {
            currentSpecialEmitters[i].handleMountainGenerated();
        }

        for (int i = 0; i < currentSpecialEmitters.Count; i++)
        {
            if (!currentSpecialEmitters[i].isPreparing())
            {
                currentSpecialEmitters[i].emittObstacle();
            }
        }

        List<SpecialObstacleEmiter> currentNext = new List<SpecialObstacleEmiter>();

        for(int i = 0; i < currentSpecialEmitters.Count; i++)
        {
            if (!currentSpecialEmitters[i].shouldBeRemoved())
            {
                currentNext.Add(currentSpecialEmitters[i]);
            }
            else
            {
                currentSpecialEmitters[i].clear();
            }
        }

        currentSpecialEmitters = currentNext;
    }

    protected DynamicMountain handleSpecialObstacleSpawnersWhenSpawning()
    {
        for(int i= 0; i < specialsEmitters.Length; i++)
        {
            // The first emitter that qualifies and acts as a mountain ends the scan. Qualifying
            // emitters earlier in the array have already started preparation and joined the active
            // list, each at most once.
            if (specialsEmitters[i].shouldUseObstacleEmitter((int)currentPointResult, obstaclesGenerated, gameEngine.getTimePlay()))
            {
                if (specialsEmitters[i].useAsDynamicMountain())
                {
                    return specialsEmitters[i].getDynamicMountainPrefab();
                }
                else
                {
                    specialsEmitters[i].startPreparation();

                    if (!currentSpecialEmitters.Contains(specialsEmitters[i]))
                    {
                        currentSpecialEmitters.Add(specialsEmitters[i]);
                    }
                }
            }
        }

        return null;
    }

    protected DynamicMountain getRandomMountainPrefab(int side)
    {
        // The lists act as bags drawn without replacement. When the requested side runs out, both
        // lists are rebuilt, discarding whatever remained on the other side.
        if (obstaclesLists == null || obstaclesLists[side].Count == 0)
        {
            prepareObstaclesList();
        }

        int rand = (int)(Random.value * obstaclesLists[side].Count);
        DynamicMountain mount = obstaclesLists[side][rand];

        obstaclesLists[side].RemoveAt(rand);


        int otherSide = (side + 1) % 2;

        // Remove deletes only one matching entry from the other side, so a prefab with
        // numberInList 3 loses one of its three copies there per draw.
        if (obstaclesLists[otherSide].Contains(mount))
        {
            obstaclesLists[otherSide].Remove(mount);
        }

        return mount;
    }

    protected void prepareObstaclesList()
    {
        obstaclesLists = new List<DynamicMountain>[2];

        obstaclesLists[0] = new List<DynamicMountain>();
        obstaclesLists[1] = new List<DynamicMountain>();

        for(int i = 0; i < mountainsPrefabs.Length; i++)
        {
            // Example: minimalPointsToSpawn 5 and maximalPointsToSpawn 12 make a prefab eligible
            // while victimGenerated is 5 to 11; a maximum of -1 sets no upper limit.
            if (victimGenerated >= mountainsPrefabs[i].minimalPointsToSpawn)
            {
                if (mountainsPrefabs[i].maximalPointsToSpawn == -1 || mountainsPrefabs[i].maximalPointsToSpawn > victimGenerated)
                {
                    // numberInList repeats the prefab in the bag, which weights how often it is
                    // drawn.
                    for (int j = 0; j < mountainsPrefabs[i].numberInList; j++)
                    {
                        if (mountainsPrefabs[i].sideSupported[0])
                        {
                            obstaclesLists[0].Add(mountainsPrefabs[i]);
                        }
                        if (mountainsPrefabs[i].sideSupported[1])
                        {
                            obstaclesLists[1].Add(mountainsPrefabs[i]);
                        }
                    }
                }
                
            }
        }
        
    }

    public override void handleLevel()
    {
        base.handleLevel();
        handleSpawningNewMountain();
    }

    public override void handleLevelStarted()
    {
        Debug.Log("Starting water!");
        water.startMove(cameraBottomPoint);
        gameEngine.startCameraMove();
        gameEngine.hideHglight();
    }

    public override void changePoints(Chopper chop, int val)
    {
        base.changePoints(chop, val);
        handleChangeSpeed(val);
    }

    protected virtual void setChopperSpeed(float helicopterSpeed)
    {
        currentChopper.setCurrentFlySpeed(helicopterSpeed);
    }

    protected void handleChangeSpeed(int val)
    {
        // WORST or WRONG results leave chopper speed unchanged, though the camera speed below is
        // still recomputed.
        if ((PlayerResult)(int)currentPointResult == PlayerResult.WORST || (PlayerResult)(int)currentPointResult == PlayerResult.WRONG)
        {
            //do not do anythhing
        }
        else
        {
            helicopterSpeed *= heliSpeedIncreaseFactors[currentChangeValIndex];
            setChopperSpeed(helicopterSpeed);
        }


        // Example at stage 0 with helicopterSpeed 1.0 and factor 0.5: speed becomes 1.05, camera
        // speed 1.05 - 0.5 = 0.55, then the factor drops to 0.49. Since 0.55 is not above 0.8, the
        // stage stays 0.
        currentCameraSpeed = helicopterSpeed - currentCameraSpeedFactor;
        // The factor keeps shrinking in steps until it no longer exceeds minCameraSpeedDifference,
        // so camera speed closes in on chopper speed.
        if (currentCameraSpeedFactor > minCameraSpeedDifference)
        {
            currentCameraSpeedFactor -= cameraDifferences[currentChangeValIndex];
        }

        Debug.Log("NEW SPEED: " + currentCameraSpeed + " diff " + currentCameraSpeedFactor);

        if(currentCameraSpeed > changeFactorVals[currentChangeValIndex])
        {
            if (currentChangeValIndex < changeFactorVals.Length - 1)
            {
                currentChangeValIndex++;
            }
           
        }


        gameEngine.cameraMoving.setSpeed(currentCameraSpeed);
        water.setSpeed(currentCameraSpeed);
    }
}
