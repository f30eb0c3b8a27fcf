/// <summary>
/// Callbacks that GeneralMultiplayerController makes into the game during an online race.
/// </summary>
public interface MPUpdateListener {
	void UpdateReceived(string participantId, float posX, float posY, float speed, ChopperState state, int lastOpponentCollected);
	void PlayerLeftRoom(string participantId);
	void LeftRoomConfirmed();
	void onWantPlayMultiplier(bool host);
	void onConfirmationReceived();
	void onConfirmationRefused();
	void notifyInvitationReceived(bool shouldaccept);
	void notifyInboxOpened();
}
