// Stand-in for the client side of a real-time multiplayer service: sign-in (local, always
// succeeds, under the name the playerName setting gives), then a connection to a RelayServer at the
// address and port settings give, for quick races, invitations, rooms of two and their messages.
// The on* callbacks may run on a background thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace RealtimeMultiplayer
{
	public class RealtimeClient
	{
		public static string playerName = "Player";
		public static string address = "127.0.0.1";
		public static int port = 7770;

		public Action<float> onRoomProgress;
		public Action onRoomReady;
		public Action onInvitation;
		public Action<string, string> onMessage;
		public Action<string> onParticipantLeft;
		public Action onLeftRoom;
		public Action<string> onFailure;

		public string myId, myName, opponentId, opponentName;

		TcpClient tcp;
		StreamWriter writer;
		readonly List<string> inbox = new List<string>();

		public void SignIn(Action<bool> done)
		{
			myName = playerName;
			done(true);
		}

		// Does nothing while connected; connects again after the connection was lost.
		public void Connect()
		{
			lock (this)
			{
				if (tcp != null)
					return;
				try
				{
					tcp = new TcpClient(address, port);
				}
				catch (SocketException e)
				{
					onFailure(e.Message);
					return;
				}
				writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
				StreamReader reader = new StreamReader(tcp.GetStream());
				new Thread(() => read(reader)) { IsBackground = true }.Start();
			}
			send("HELLO " + myName);
		}

		public void QuickRace() { send("QUICK"); }

		public void Invite() { send("INVITE"); }

		// Takes the newest invitation from the inbox.
		public void AcceptFromInbox()
		{
			string inviter = null;
			lock (inbox)
			{
				if (inbox.Count > 0)
				{
					inviter = inbox[inbox.Count - 1];
					inbox.RemoveAt(inbox.Count - 1);
				}
			}
			if (inviter == null)
				onFailure("the inbox is empty");
			else
				send("ACCEPT " + inviter);
		}

		public void SendMessage(string text) { send("MSG " + text); }

		public void LeaveRoom() { send("LEAVE"); }

		void send(string line)
		{
			lock (this)
			{
				if (tcp == null)
				{
					onFailure("not connected");
					return;
				}
				try { writer.WriteLine(line); }
				catch (IOException e) { onFailure(e.Message); }
			}
		}

		void read(StreamReader reader)
		{
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
					handle(line);
			}
			catch (IOException) { }
			lock (this)
				tcp = null;
			onFailure("connection lost");
		}

		void handle(string line)
		{
			string[] f = line.Split(new[] { ' ' }, 3);
			switch (f[0])
			{
				case "ID":
					myId = f[1];
					break;
				case "PROGRESS":
					onRoomProgress(float.Parse(f[1], CultureInfo.InvariantCulture));
					break;
				case "INVITE":
					lock (inbox)
						inbox.Add(f[1]);
					onInvitation();
					break;
				case "ROOM":
					opponentId = f[1];
					opponentName = f[2];
					onRoomReady();
					break;
				case "MSG":
					onMessage(opponentId, line.Substring(4));
					break;
				case "LEFT":
					onParticipantLeft(f[1]);
					break;
				case "BYE":
					onLeftRoom();
					break;
				case "NOROOM":
					onFailure("the invitation is no longer open");
					break;
			}
		}
	}
}
