/*
 * Tests the online race by starting a local relay server, pointing the realtime client at its
 * port, opening the game's multiplayer menu and waiting until the screen shows it connected. The
 * other side is a second GeneralMultiplayerController in the same process whose listener turns
 * each callback into a short string in heard, so the tests wait on those strings and on the game's
 * screen text. The until helper mixes short real sleeps with frames, because server traffic
 * arrives in real time while game time only moves when a frame runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RealtimeMultiplayer;
using UnityEngine;
using Xunit;

/// <summary>
/// The online race between the game and a second controller that the test plays, both through the
/// multiplayer service stand-in on this machine.
/// </summary>
public class RaceTests : IDisposable
{
	/// <summary>
	/// Built with port 0; the port actually used is read back from server.Port after Start and
	/// copied to the client.
	/// </summary>
	readonly RelayServer server = new RelayServer(0);
	readonly Play play;
	readonly Rival rival;

	/// <summary>The other player: the game's own controller with a listener that notes what it is told.</summary>
	class Rival : MPUpdateListener
	{
		public readonly GeneralMultiplayerController controller;
		/// <summary>
		/// Callbacks in arrival order; an update keeps only its last-collected index, so "update 2"
		/// waits for one particular update.
		/// </summary>
		public readonly List<string> heard = new List<string>();

		public Rival()
		{
			controller = new GameObject("Rival").AddComponent<GeneralMultiplayerController>();
			// A found match adds "match" and a failure adds "failure"; progress reports are
			// ignored.
			controller.initMultiplayerEngine(this, host => heard.Add("match"), () => heard.Add("failure"), progress => { });
			// The client name is static, so it is set right before this controller signs in, and
			// the constructor sets it back to "Player" before the game signs in.
			RealtimeClient.playerName = "Rival";
			controller.signInToMultiplayer(() => heard.Add("signed in"), () => { });
		}

		public void UpdateReceived(string participantId, float posX, float posY, float speed, ChopperState state, int lastOpponentCollected) { heard.Add("update " + lastOpponentCollected); }
		public void PlayerLeftRoom(string participantId) { heard.Add("left"); }
		public void LeftRoomConfirmed() { heard.Add("left room"); }
		public void onWantPlayMultiplier(bool host) { heard.Add("question"); }
		public void onConfirmationReceived() { heard.Add("confirmed"); }
		public void onConfirmationRefused() { heard.Add("refused"); }
		public void notifyInvitationReceived(bool shouldaccept) { heard.Add("invitation"); }
		public void notifyInboxOpened() { }
	}

	public RaceTests()
	{
		server.Start();
		// The port must be copied before the scene and the rival are created, since both connect
		// through it.
		RealtimeClient.port = server.Port;
		play = new Play();
		rival = new Rival();
		RealtimeClient.playerName = "Player";
		play.run("button playMultiplayer");
		until(() => play.run().Contains("[Connected]"));
	}

	/// <summary>Runs frames (with a little real time for the service) until the condition holds.</summary>
	void until(Func<bool> condition)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// At most 5 real seconds; each pass sleeps 2 ms and runs one frame. The final Assert.True
		// makes a timeout fail the test instead of passing on silently.
		while (clock.Elapsed.TotalSeconds < 5 && !condition())
		{
			Thread.Sleep(2);
			play.driver.frame();
		}
		Assert.True(condition());
	}

	/// <summary>The player invites the rival, who takes the invitation from its inbox; both are asked.</summary>
	void invitation()
	{
		play.run("button findOpponent");
		until(() => rival.heard.Contains("invitation"));
		rival.controller.startMatchFromInbox();
		// The game asks its player with the rival's name, padded with five spaces, in the
		// interruption message.
		until(() => play.run().Contains("[Interruption] Message=\"     Rival"));
	}

	[Fact]
	public void quickRaceCountsExchangesUpdatesAndCountsTheWin()
	{
		play.run("button quickRace");
		rival.controller.startMatchMaking(true);
		until(() => rival.heard.Contains("match") && play.run().Contains("[Counting] Count=\"3\""));
		// The count starts at 3, so 3.5 seconds is enough for it to finish and leave the screen.
		string go = play.run("wait 3.5");
		Assert.DoesNotContain("[Counting]", go);

		// Last-collected index 0 means one flag, so opponentPoints becomes 1; indices 1 and 2
		// later bring it to 3.
		rival.controller.sendMyUpdate(2.5f, -2f, 1, ChopperState.FLY_LEFT, 0);
		until(() => play.field<int>(play.engine, "opponentPoints") == 1);
		Chopper ghost = play.field<Chopper>(play.engine, "opponentChopper");
		Vector3 start = ghost.transform.position;
		play.run("wait 0.5");
		// Half a second later the opponent's chopper must be closer to the reported point, not
		// merely different, so it moves toward it over frames.
		Assert.True(Vector3.Distance(ghost.transform.position, new Vector3(2.5f, -2f, 0)) < Vector3.Distance(start, new Vector3(2.5f, -2f, 0)));
		play.collect(3);
		string won = play.run("wait 0.5");
		// After its third flag the game reports its own last-collected index as 2.
		until(() => rival.heard.Contains("update 2"));
		Assert.Contains("Winner=\"YOU WON!\"", won);
		Assert.Equal(1, PlayerPrefs.GetInt("multiplayerWins"));
		play.logged();
		GameManager.getGameManager().showCurrentLeaderboard();
		// The score is the played time in hundredths, truncated: 42.375 seconds are sent as 4237.
		Assert.Contains("Game Center scores: race_time " + (long)(play.engine.getTimePlay() * 100), play.logged());
		// The rival takes its last flags after the win: its title shows over the win panel and goes.
		rival.controller.sendMyUpdate(2.5f, -2f, 1, ChopperState.FLY_LEFT, 1);
		rival.controller.sendMyUpdate(2.5f, -2f, 1, ChopperState.FLY_LEFT, 2);
		until(() => play.field<int>(play.engine, "opponentPoints") == 3);
		Assert.Contains("[Title] Title=\"UPS...\" Hint=\"OPPONENT FINISHED\"", play.run());
		string stays = play.run("wait 3.5");
		Assert.DoesNotContain("[Title]", stays);
		// The win panel outlives the title that the rival's finish puts over it.
		Assert.Contains("[EndMultiplayer] Winner=\"YOU WON!\" Time=\"TIME", stays);
		Assert.Contains("<backFromMultiplayer>", stays);
		play.run("button backFromMultiplayer", "wait 1");
		until(() => rival.heard.Contains("left"));
	}

	[Fact]
	public void anInvitationRefusedAPlayerLeavingAndAFailedMatch()
	{
		invitation();
		rival.controller.sendRefuseMessage();
		until(() => play.run().Contains("[OpponentRefused]"));
		Assert.Null(play.engine.currentChopper);

		play.run("button backFromConfirmToGame", "button backFromMultiplayer", "wait 1", "button playMultiplayer");
		// Leaving through backFromMultiplayer and pressing playMultiplayer again must reconnect
		// before a second match can start.
		until(() => play.run().Contains("[Connected]"));
		play.run("button quickRace");
		rival.controller.startMatchMaking(true);
		until(() => play.run().Contains("[Counting]"));
		Assert.NotNull(play.field<Chopper>(play.engine, "opponentChopper"));
		rival.controller.leaveRoom();
		// When the rival leaves mid-count, the game drops the opponent's chopper.
		until(() => play.field<Chopper>(play.engine, "opponentChopper") == null);

		server.Stop();
		play.run("button backFromMultiplayer", "wait 1", "button playMultiplayer");
		// With the server stopped, the next attempt to connect ends on the connection problem
		// panel.
		until(() => play.run().Contains("[ConnectionProblem]"));
	}

	[Fact]
	public void anInvitationConfirmedAndLeftUnansweredEndsAfterTheTimeout()
	{
		invitation();
		play.run("button confirmMultiplayer");
		until(() => rival.heard.Contains("confirmed"));
		// Still waiting at 29 seconds, so the timeout has not yet ended the invitation.
		Assert.Contains("[WaitingForConfirmation]", play.run("wait 29"));
		string log = play.logged();
		play.run("wait 1.5");
		// logged() empties the log on each read, so the pieces read in every pass are added up
		// before searching them.
		until(() => (log += play.logged()).Contains("Left room confirmed"));
		Assert.Contains("[OpponentRefused]", play.run());
		Assert.Null(play.engine.currentChopper);
	}

	public void Dispose()
	{
		// Stops the server and gives console output back from the capture that Play set up.
		server.Stop();
		play.Dispose();
	}
}
