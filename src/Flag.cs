/*
 * Flag victim that each player color can collect once. Collecting sets that player's slot and
 * tints its sprite red or blue. clear resets every slot and sprite to white.
 */
using UnityEngine;

public class Flag : Victim {

	public PackedSprite[] flags;

	protected bool[] collected = new bool[2];
	protected Color[] collectedColors = new Color[] { Color.red, Color.blue };	

	public override void setCollected(Chopper chop) {
		// The player color is cast to an index into the two-element arrays.
		var playerIndex = (int)chop.playerColor;
		collected[playerIndex] = true;
		flags[playerIndex].SetColor(collectedColors[playerIndex]);
	}

	public override bool canBeCollected(Chopper chop) {
		return !collected[(int)chop.playerColor];
	}

	void Update() {

	}

	public override void clear() {
		base.clear ();
		foreach (var p in flags) {
			p.SetColor(Color.white);
		}
		for (int i = 0; i < collected.Length; i++) {
			collected[i] = false;
		}
	}
}
