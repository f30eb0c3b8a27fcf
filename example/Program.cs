/*
 * Configures the game from arguments, then either runs a relay server until standard input ends or
 * loads the scene and drives it. A background thread queues input lines, and the main loop handles
 * one line at a time or runs a frame when no line is waiting. All console output passes through
 * CollapsingWriter, which folds runs of identical lines.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using RealtimeMultiplayer;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would: builds the scene, runs frames at real time and reads input
/// lines from standard input (see README.md). Settings come from the command line or the environment.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = setting(args, "--prefs", "GAME_PREFS", Path.Combine(Path.GetTempPath(), "helicopter-rescue.prefs"));
		RealtimeClient.playerName = setting(args, "--name", "PLAYER_NAME", Environment.UserName);
		RealtimeClient.address = setting(args, "--mp-address", "MP_ADDRESS", RealtimeClient.address);
		RealtimeClient.port = int.Parse(setting(args, "--mp-port", "MP_PORT", RealtimeClient.port.ToString()));
		Console.SetOut(new CollapsingWriter(Console.Out));
		if (Array.IndexOf(args, "--serve") >= 0)
		{
			var server = new RelayServer(RealtimeClient.port);
			server.Start();
			Console.WriteLine("multiplayer service on " + RealtimeClient.address + ":" + server.Port + "; end with Ctrl-D");
			// Only the end of input stops the server here; a typed quit line is read and ignored.
			while (Console.In.ReadLine() != null) { }
			server.Stop();
			return 0;
		}

		Scene.load(prefs);
		var driver = new Driver(true);
		driver.frame();
		var lines = new BlockingCollection<string>();
		// The thread runs in the background, so the process can exit while it is still blocked in
		// ReadLine. CompleteAdding at end of input makes IsCompleted true once the queue is empty.
		new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				lines.Add(line);
			}
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!EngineHost.quitRequested && !lines.IsCompleted)
		{
			// TryTake does not block, so every queued line is handled before the next frame runs.
			if (lines.TryTake(out string line))
			{
				if (line.Trim() == "quit")
				{
					break;
				}
				try
				{
					string shown = driver.run(line);
					if (shown != null)
					{
						Console.WriteLine(shown);
					}
				}
				catch (ArgumentException e)
				{
					Console.WriteLine(e.Message);
				}
			}
			else
			{
				driver.frame();
			}
		}
		Console.Out.Flush();
		return 0;
	}

	/// <summary>
	/// An option followed by a value wins, then the environment variable, then the fallback. For
	/// example, "--mp-port 7000" yields "7000"; an option given as the last argument is ignored.
	/// </summary>
	static string setting(string[] args, string option, string variable, string fallback)
	{
		int at = Array.IndexOf(args, option);
		if (at >= 0 && at + 1 < args.Length)
		{
			return args[at + 1];
		}
		return Environment.GetEnvironmentVariable(variable) ?? fallback;
	}

	/// <summary>Prints a line that repeats frame after frame once, with the number of repeats.</summary>
	class CollapsingWriter : TextWriter
	{
		readonly TextWriter output;
		readonly StringBuilder pending = new StringBuilder();
		string last;
		int repeats;

		public CollapsingWriter(TextWriter output) { this.output = output; }

		public override Encoding Encoding { get { return output.Encoding; } }

		public override void Write(char value)
		{
			if (value != '\n')
			{
				pending.Append(value);
				return;
			}
			string line = pending.ToString();
			pending.Clear();
			// Example: lines A, A, A, B print A; on B, Flush prints "(the line above 2 more
			// times)" and then B is printed.
			if (line == last)
			{
				repeats++;
				return;
			}
			Flush();
			output.WriteLine(line);
			last = line;
		}

		public override void Flush()
		{
			if (repeats > 0)
			{
				output.WriteLine("  (the line above " + repeats + " more times)");
			}
			repeats = 0;
			output.Flush();
		}
	}
}
