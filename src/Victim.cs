using UnityEngine;

/// <summary>
/// A person (or item) on a mountain that a chopper picks up for points.
/// </summary>
public class Victim : MonoBehaviour {

	public int points = 1;
	protected DynamicMountain mountain;
	protected bool collectable = true;

	public void init(DynamicMountain m) {
		mountain = m;
		collectable = true;
		gameObject.SetActive(true);
	}

	public DynamicMountain getMountain() {
		return mountain;
	}

	public virtual bool canBeCollected() {
		return collectable;
	}

	public virtual bool canBeCollected(Chopper chop) {
		return canBeCollected();
	}

	/// <summary>
	/// Taken aboard: no longer collectable, and hidden.
	/// </summary>
	public virtual void setCollected(Chopper chop) {
		collectable = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Fell into the water: lost.
	/// </summary>
	public void handleDied() {
		collectable = false;
	}

	/// <summary>
	/// Leaves its mountain (DynamicMountain.clear loops until none are left) and goes back to the pool.
	/// </summary>
	public virtual void clear() {
		mountain.handleVictimCleared(this);
		PoolManager.Despawn(gameObject);
	}
}
