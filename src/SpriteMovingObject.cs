/*
 * Moving object drawn as a sprite. Facing is set by mirroring the model's x scale, and the spawn
 * and remove margins both use the sprite's absolute width, or its height when not horizontal.
 */
using UnityEngine;

public class SpriteMovingObject : MovingObject {
	
	public Transform model;
	public PackedSprite sprite;
	
	public bool horizontal = true;
	
	protected override void setWatchInDir(Direction dir){
		if(dir == Direction.RIGHT){
			model.localScale = new Vector3(1,1,1);
		}else{
			model.localScale = new Vector3(-1, 1, 1);
		}
	}
	
	public override float getRemoveMargin(){
		
		if(horizontal){
			return Mathf.Abs(sprite.width);
		}else{
			return Mathf.Abs(sprite.height);
		}
	}

	
	public override float getSpawnMargin(){
		return getRemoveMargin();
	}
	
	protected override void clear(){
		base.clear();
	}
	
}
