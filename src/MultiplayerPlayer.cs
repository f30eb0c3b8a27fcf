/*
 * Stores a player's name and id. The comparisons use only the id: a null player counts as
 * different, and ordering uses string CompareTo.
 */
using UnityEngine;

public class MultiplayerPlayer {

	public string playerName;
	public string playerId;

	public MultiplayerPlayer(string name, string id) {
		playerName = name;
		playerId = id;
	}

	public bool isDifferent(MultiplayerPlayer playa) {
		return playa == null || !playerId.Equals(playa.playerId);
	}

	public bool isLower(MultiplayerPlayer playa) {
		return playerId.CompareTo(playa.playerId) == -1;
	}
}
