/*
 * Turns a mountain slot into a host for one randomly chosen plane spawner. It enables that
 * spawner, disables the rest, and forwards per-frame handling and clearing to it.
 */
using UnityEngine;

public class DynamicPlaneSpawner : DynamicMountain {

	public DynamicSpawner[] planesSpawners;
    protected DynamicSpawner activeSpawner;

	public override void init(ChopperLevel l, MountainContainer cont)
	{
		base.init(l, cont);
		int chooseSpawner = (int)(Random.value * planesSpawners.Length);

        int points = l.getCurrentPoints();

        // Difficulty grows with points: 50 points gives 1 + 0.5 = 1.5.
        float diff = 1 + points / 100.0f;

		for(int i = 0; i < planesSpawners.Length; i++)
		{
			if (i == chooseSpawner)
			{
				activeSpawner = planesSpawners[i];
                activeSpawner.gameObject.SetActive(true);
            }
			else
            {
                planesSpawners[i].gameObject.SetActive(false);
            }
		}

        activeSpawner.init(diff);
    }

	public void setItemsParent(Transform par)
	{
		activeSpawner.setItemsParent(par);
	}

	public override void handleMountain()
	{
		base.handleMountain();
		activeSpawner.handleSpawner();
	}


	public override void clear()
	{
		// The spawner clears its moving objects before the base despawns this object.
		activeSpawner.clear();
		base.clear();
	}
}
