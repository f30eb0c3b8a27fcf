using System;
using System.Collections.Concurrent;
using System.Globalization;
using UnityEngine;
using RealtimeMultiplayer;

/// <summary>
/// Runs an online race through the real-time multiplayer service. Updates travel as
/// "U;x;y;speed;state;lastCollected" (invariant culture), a confirmation as "C", a refusal as "R".
/// </summary>
public class GeneralMultiplayerController : MonoBehaviour
{
	protected RealtimeClient client = new RealtimeClient();
	protected MPUpdateListener listener;
	protected bool quickRace;
	// The service calls back on its own thread; its events wait here until Update runs them.
	protected ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();

	public void initMultiplayerEngine(MPUpdateListener listener, ActionWithBool onMatch, Action onFailure, ActionWithFloat onProgress)
	{
		this.listener = listener;
		client.onRoomProgress = val => events.Enqueue(() => onProgress(val));
		client.onRoomReady = () => events.Enqueue(() => {
			bool host = getHostId() == client.myId;
			// A quick race starts at once; a room from an invitation asks both players first.
			if (quickRace)
			{
				onMatch(host);
			}
			else
			{
				listener.onWantPlayMultiplier(host);
			}
		});
		client.onInvitation = () => events.Enqueue(() => listener.notifyInvitationReceived(true));
		client.onMessage = (sender, text) => events.Enqueue(() => messageReceived(sender, text));
		client.onParticipantLeft = id => events.Enqueue(() => listener.PlayerLeftRoom(id));
		client.onLeftRoom = () => events.Enqueue(listener.LeftRoomConfirmed);
		client.onFailure = reason => events.Enqueue(() => {
			Debug.Log("Multiplayer failure: " + reason);
			onFailure();
		});
	}

	void Update()
	{
		Action action;
		while (events.TryDequeue(out action))
		{
			action();
		}
	}

	public void signInToMultiplayer(Action onSignedIn, Action onError)
	{
		client.SignIn(ok => {
			events.Enqueue(ok ? onSignedIn : onError);
			if (ok)
			{
				client.Connect();
			}
		});
	}

	public void startMatchMaking(bool quick)
	{
		quickRace = quick;
		if (quick)
		{
			client.QuickRace();
		}
		else
		{
			client.Invite();
		}
	}

	public void startMatchFromInbox()
	{
		quickRace = false;
		listener.notifyInboxOpened();
		client.AcceptFromInbox();
	}

	public void sendMyUpdate(float x, float y, float speed, ChopperState state, int lastCollected)
	{
		client.SendMessage(string.Format(CultureInfo.InvariantCulture, "U;{0};{1};{2};{3};{4}", x, y, speed, (int)state, lastCollected));
	}

	public void sendConfirmMessage()
	{
		client.SendMessage("C");
	}

	public void sendRefuseMessage()
	{
		client.SendMessage("R");
	}

	public void leaveRoom()
	{
		client.LeaveRoom();
	}

	public MultiplayerPlayer getOpponentData()
	{
		return new MultiplayerPlayer(client.opponentName, client.opponentId);
	}

	public string getMyParticipantId()
	{
		return client.myId;
	}

	public string getHostId()
	{
		// The host is the player with the lower participant id, the same on both sides.
		MultiplayerPlayer opponent = getOpponentData();
		return new MultiplayerPlayer(client.myName, client.myId).isLower(opponent) ? client.myId : opponent.playerId;
	}

	protected void messageReceived(string sender, string text)
	{
		string[] f = text.Split(';');
		CultureInfo inv = CultureInfo.InvariantCulture;
		if (f[0] == "U")
		{
			listener.UpdateReceived(sender, float.Parse(f[1], inv), float.Parse(f[2], inv), float.Parse(f[3], inv), (ChopperState)int.Parse(f[4]), int.Parse(f[5]));
		}
		else if (f[0] == "C")
		{
			listener.onConfirmationReceived();
		}
		else if (f[0] == "R")
		{
			listener.onConfirmationRefused();
		}
	}
}
