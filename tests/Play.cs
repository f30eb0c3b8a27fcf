using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene of the example, driven as the example drives it (frames at a fixed 60 a second), with
/// progress kept in a temporary file. The engine stand-in's state belongs to one run, so tests run one
/// at a time.
/// </summary>
public sealed class Play : IDisposable
{
	public readonly Driver driver = new Driver(false);
	public readonly string prefs;
	public GameEngine engine;
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	public Play(string prefsPath = null)
	{
		prefs = prefsPath ?? Path.GetTempFileName();
		Console.SetOut(log);
		engine = Scene.load(prefs);
		driver.frame();
	}

	/// <summary>Runs input lines as the example reads them; returns the screen after them.</summary>
	public string run(params string[] lines)
	{
		foreach (string line in lines)
		{
			driver.run(line);
		}
		return Driver.screen();
	}

	/// <summary>What the game logged so far (Debug.Log lines), emptied on each read.</summary>
	public string logged()
	{
		string text = log.ToString();
		log.GetStringBuilder().Clear();
		return text;
	}

	public T field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}
}
