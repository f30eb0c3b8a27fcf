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

	/// <summary>A fresh scene whose progress file starts with these PlayerPrefs lines (key, tab, value).</summary>
	public static Play withProgress(params string[] prefs)
	{
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, prefs);
		return new Play(file);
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

	/// <summary>
	/// Flies the player's chopper with the arrow keys, as a player would, toward the lowest person it
	/// can still collect, until the level has the given points or the time is up.
	/// </summary>
	public void collect(int points, float seconds = 30)
	{
		ChopperLevel level = UnityEngine.Object.FindObjectsOfType<ChopperLevel>()[0];
		for (int i = 0; i < seconds * 60 && level.getCurrentPoints() < points && engine.currentChopper != null; i++)
		{
			Chopper chopper = engine.currentChopper;
			Victim next = UnityEngine.Object.FindObjectsOfType<Victim>().Where(v => v.canBeCollected(chopper)).OrderBy(v => v.transform.position.y).FirstOrDefault();
			if (next == null)
			{
				break;
			}
			Vector3 d = next.transform.position - chopper.transform.position;
			bool right = d.x >= 0, facingRight = (int)chopper.getCurrentState() >= (int)ChopperState.FLY_RIGHT;
			Input.SetKey(right ? KeyCode.RightArrow : KeyCode.LeftArrow, d.y > 0 || facingRight != right);
			Input.SetKey(right ? KeyCode.LeftArrow : KeyCode.RightArrow, false);
			driver.frame();
		}
		Input.SetKey(KeyCode.RightArrow, false);
		Input.SetKey(KeyCode.LeftArrow, false);
		driver.frame();
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}
}
