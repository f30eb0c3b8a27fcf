// Stand-in for the servers of a real-time multiplayer service (matchmaking, invitations, rooms of two,
// message relay). A small relay over loopback TCP, one text line per message:
// client -> server: HELLO name, QUICK, INVITE, ACCEPT inviterId, MSG text, LEAVE;
// server -> client: ID id, PROGRESS percent, INVITE id name, ROOM otherId otherName, MSG text,
// LEFT id (the other left), BYE (our leaving done), NOROOM (the invitation is no longer open).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RealtimeMultiplayer
{
	public class RelayServer
	{
		class Peer
		{
			public string id, name = string.Empty;
			public TcpClient tcp;
			public StreamWriter writer;
			public Peer partner;
			public bool inviting;
		}

		readonly TcpListener listener;
		readonly List<Peer> peers = new List<Peer>();
		Peer waiting;
		const int roomSetupMilliseconds = 1500;
		int lastId;

		// Port 0 takes any free port; Port tells which once started.
		public RelayServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public void Start()
		{
			listener.Start();
			new Thread(acceptLoop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock (peers)
				foreach (Peer p in peers)
					p.tcp.Close();
		}

		void acceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient tcp = listener.AcceptTcpClient();
					new Thread(() => serve(tcp)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		void serve(TcpClient tcp)
		{
			Peer peer = new Peer { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
			lock (peers)
			{
				peer.id = "p" + (++lastId).ToString("D4");
				peers.Add(peer);
				send(peer, "ID " + peer.id);
			}
			StreamReader reader = new StreamReader(tcp.GetStream());
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
					lock (peers)
						handle(peer, line);
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			// A dropped connection leaves the room like LEAVE does.
			lock (peers)
			{
				leave(peer);
				peers.Remove(peer);
			}
			tcp.Close();
		}

		void handle(Peer p, string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? string.Empty : line.Substring(space + 1);
			switch (command)
			{
				case "HELLO":
					p.name = arg;
					break;
				case "QUICK":
					if (waiting != null && waiting != p)
						pair(waiting, p);
					else
					{
						waiting = p;
						send(p, "PROGRESS 50");
					}
					break;
				case "INVITE":
					p.inviting = true;
					foreach (Peer other in peers)
						if (other != p && other.partner == null)
							send(other, "INVITE " + p.id + " " + p.name);
					send(p, "PROGRESS 50");
					break;
				case "ACCEPT":
					Peer inviter = peers.Find(o => o.id == arg && o.inviting && o.partner == null && o != p);
					if (inviter == null)
						send(p, "NOROOM");
					else
						pair(inviter, p);
					break;
				case "MSG":
					if (p.partner != null)
						send(p.partner, line);
					break;
				case "LEAVE":
					leave(p);
					send(p, "BYE");
					break;
			}
		}

		void pair(Peer a, Peer b)
		{
			foreach (Peer p in new[] { a, b })
			{
				if (waiting == p)
					waiting = null;
				p.inviting = false;
			}
			a.partner = b;
			b.partner = a;
			// The room is ready once its players have connected to each other, which takes a moment.
			System.Threading.Tasks.Task.Delay(roomSetupMilliseconds).ContinueWith(_ => {
				lock (peers)
				{
					if (a.partner == b)
					{
						send(a, "ROOM " + b.id + " " + b.name);
						send(b, "ROOM " + a.id + " " + a.name);
					}
				}
			});
		}

		void leave(Peer p)
		{
			if (p.partner != null)
			{
				send(p.partner, "LEFT " + p.id);
				p.partner.partner = null;
				p.partner = null;
			}
			if (waiting == p)
				waiting = null;
			p.inviting = false;
		}

		void send(Peer p, string line)
		{
			// A peer whose connection is gone is cleaned up by its own reading thread.
			try { p.writer.WriteLine(line); }
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}
	}
}
