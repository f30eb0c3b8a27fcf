/*
 * Base for special obstacle emitters: subclasses decide when to fire and what to supply, and
 * startPreparation sets a shared preparing flag that subclasses may clear; the other hooks default
 * to doing nothing.
 */
using UnityEngine;

public abstract class SpecialObstacleEmiter : MonoBehaviour  {
	
	protected bool preparing;
	
	public abstract bool shouldUseObstacleEmitter(int points, int mountainsGenerated, float playTime);
	public abstract bool useAsDynamicMountain();
	public abstract DynamicMountain getDynamicMountainPrefab();
	public abstract void emittObstacle();
	
	public virtual void clear(){
		
	}
	
	public virtual void startPreparation(){
		preparing = true;
	}
	
	public bool isPreparing(){
		return preparing;
	}
	
	public virtual bool shouldBeRemoved(){
		return false;
	}
	
	public virtual void handleMountainGenerated(){
		
	}
	
	public virtual void handleEmitter(){
		
	}
}
