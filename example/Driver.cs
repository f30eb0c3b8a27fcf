/*
 * Drives a running scene from text lines: run parses each line and turns keys, clicks, drags and
 * named buttons into input held across frames, or returns a text picture of the screen. Each input
 * step advances the game through frame, which either sleeps to keep about sixty frames a second
 * and passes the measured gap, or passes a fixed sixtieth of a second. press and screen are static
 * and search the live scene for components, so they need no Driver instance. The screen text walks
 * the topmost panels, then reports money, sounds, the menu chopper and the race.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Does the engine's part for a running scene: runs frames (at real time, or at a fixed 60 a second
/// for tests), turns input lines into keys, clicks and button presses, and prints the screen as text.
/// </summary>
public class Driver
{
	/// <summary>
	/// fixedStep is the frame length in fixed mode and the target gap between frames in real-time
	/// mode.
	/// </summary>
	const float fixedStep = 1 / 60f;
	readonly bool realTime;
	readonly Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// Stopwatch seconds at the previous real-time frame; starts at 0.
	/// </summary>
	double lastFrame;

	public Driver(bool realTime)
	{
		this.realTime = realTime;
	}

	public void frame()
	{
		float dt = fixedStep;
		if (realTime)
		{
			// Sleeps for what is left of one step since the last frame. If the frame is already
			// late the value is negative and Max clamps it to zero; with lastFrame 1.000 and now
			// 1.010 it sleeps about 6 ms.
			Thread.Sleep(Math.Max(0, (int)((lastFrame + fixedStep - clock.Elapsed.TotalSeconds) * 1000)));
			double now = clock.Elapsed.TotalSeconds;
			// The 0.1 s cap keeps a long stall from reaching the engine as one huge step.
			dt = (float)Math.Min(now - lastFrame, 0.1);
			lastFrame = now;
		}
		EngineHost.Frame(dt);
	}

	/// <summary>Lets the given seconds pass, frame by frame.</summary>
	public void frames(float seconds)
	{
		double end = realTime ? clock.Elapsed.TotalSeconds + seconds : 0;
		// Fixed mode runs round(seconds / fixedStep) frames, so 0.5 s gives 30. Real-time mode
		// runs frames until the stopwatch passes end.
		for (int i = 0; realTime ? clock.Elapsed.TotalSeconds < end : i < Math.Round(seconds / fixedStep); i++)
		{
			frame();
		}
	}

	static float number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	/// <summary>Runs one input line; returns what it prints (the screen), or null.</summary>
	public string run(string line)
	{
		// Empty entries are dropped, so repeated spaces between arguments do no harm.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return null;
		}
		switch (words[0])
		{
			case "hold":
				// "hold left+space 0.5" holds both keys for half a second, and with no duration
				// they are held for one step. The release is followed by one frame so the game
				// sees the keys go up.
				KeyCode[] keys = words[1].Split('+').Select(key).ToArray();
				Array.ForEach(keys, k => Input.SetKey(k, true));
				frames(words.Length > 2 ? number(words[2]) : fixedStep);
				Array.ForEach(keys, k => Input.SetKey(k, false));
				frame();
				break;
			case "click":
				// A click is a drag that stays in place for one step: steps is 1, giving two
				// pressed frames and then a release.
				drag(number(words[1]), number(words[2]), number(words[1]), number(words[2]), fixedStep);
				break;
			case "drag":
				drag(number(words[1]), number(words[2]), number(words[3]), number(words[4]), words.Length > 5 ? number(words[5]) : 0.5f);
				break;
			case "button":
				press(string.Join(" ", words.Skip(1)));
				// The extra frame lets the game act on the press before the next line runs.
				frame();
				break;
			case "wait":
				frames(number(words[1]));
				break;
			case "screen":
				return screen();
			default:
				throw new ArgumentException("unknown input: " + line);
		}
		return null;
	}

	static KeyCode key(string name)
	{
		switch (name.ToLowerInvariant())
		{
			case "left": return KeyCode.LeftArrow;
			case "right": return KeyCode.RightArrow;
			case "space": return KeyCode.Space;
			case "p": return KeyCode.P;
			case "escape": return KeyCode.Escape;
			default: throw new ArgumentException("unknown key: " + name);
		}
	}

	void drag(float x1, float y1, float x2, float y2, float seconds)
	{
		// steps is at least 1, so a zero duration still presses once and the divisions below never
		// divide by zero. The loop includes both ends, giving steps + 1 pressed frames.
		int steps = Math.Max(1, (int)(seconds / fixedStep));
		for (int i = 0; i <= steps; i++)
		{
			Input.SetMouse(true, new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0));
			frame();
		}
		// The release happens at the end point, followed by one frame so it is seen.
		Input.SetMouse(false, new Vector3(x2, y2, 0));
		frame();
	}

	/// <summary>
	/// A UI button by name, as a touch on the screen reaches it: a UIButton3D on a shown object of that
	/// name (or a level button with that number). A shown child's button covers its parent's.
	/// </summary>
	public static void press(string name)
	{
		// Object names are searched first, then level buttons named "level" plus their label, such
		// as "level3".
		UIButton3D button = UnityEngine.Object.FindObjectsOfType<UIButton3D>().FirstOrDefault(b => b.name == name)
			?? UnityEngine.Object.FindObjectsOfType<SelectLevelButton>().FirstOrDefault(b => "level" + b.buttonLabel.Text == name)?.button;
		if (button == null)
		{
			throw new ArgumentException("no button " + name + " on the screen");
		}
		covering(button).Press();
	}

	/// <summary>
	/// Follows the first active child that carries a UIButton3D, repeatedly, so the deepest such
	/// descendant gets the press.
	/// </summary>
	static UIButton3D covering(UIButton3D button)
	{
		foreach (Transform child in button.transform)
		{
			if (child.gameObject.activeSelf && child.GetComponent<UIButton3D>() != null)
			{
				return covering(child.GetComponent<UIButton3D>());
			}
		}
		return button;
	}

	/// <summary>
	/// The screen as text: each panel shown with its labels, images, buttons and level buttons; the
	/// money; the sounds playing; the player's chopper with its position, state and points.
	/// </summary>
	public static string screen()
	{
		var text = new StringBuilder();
		text.AppendLine(string.Format(CultureInfo.InvariantCulture, "-- screen at {0:F1} s", Time.time));
		UIPanel[] panels = UnityEngine.Object.FindObjectsOfType<UIPanel>();
		// Lists only panels with no other panel among their ancestors; nested panels show up
		// inside their parent's description.
		foreach (UIPanel panel in panels.Where(p => !panels.Any(q => q != p && isAbove(q.transform, p.transform))))
		{
			text.Append("[" + panel.name + "]");
			describe(panel.transform, text);
			text.AppendLine();
		}
		GUIController gui = GameEngine.getInstance().guiController;
		text.AppendLine("money: " + gui.moneyLabel.Text);
		var sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null).Select(a => a.name + " plays " + a.clip.name);
		text.AppendLine("sounds: " + string.Join(", ", sounds));
		Vector3 spot = GameEngine.getInstance().mainMenuChopper.position;
		// Takes the grandparent of a RotorScale that is a root object standing exactly at
		// mainMenuChopper's position.
		GameObject menuChopper = UnityEngine.Object.FindObjectsOfType<RotorScale>().Select(r => r.transform.parent.parent).FirstOrDefault(c => c != null && c.parent == null && c.position == spot)?.gameObject;
		if (menuChopper != null)
		{
			text.AppendLine("menu chopper: " + menuChopper.name.Replace("(Clone)", ""));
		}
		Chopper chopper = GameEngine.getInstance().currentChopper;
		ChopperLevel level = UnityEngine.Object.FindObjectsOfType<ChopperLevel>().FirstOrDefault();
		// The race lines are written only while both a current chopper and a level exist.
		if (chopper != null && level != null)
		{
			text.AppendLine("chopper " + chopper.name + " at " + chopper.transform.position + " " + chopper.getCurrentState() + ", points " + level.getCurrentPoints() + "/" + level.getDestPoints());
			foreach (Chopper other in UnityEngine.Object.FindObjectsOfType<Chopper>().Where(c => c != chopper))
			{
				text.AppendLine("other chopper " + other.name + " at " + other.transform.position + " " + other.getCurrentState());
			}
			// People still to collect; a flag stays up and shows the colours that took it.
			var people = UnityEngine.Object.FindObjectsOfType<Victim>().Select(v => (v is Flag ? "flag " : "person ") + v.transform.position
				+ (v is Flag f ? string.Concat(Enumerable.Range(0, 2).Where(i => f.flags[i].color.g < 1).Select(i => " " + (PlayerColor)i)) : ""));
			text.AppendLine("people: " + string.Join(", ", people));
		}
		// TrimEnd drops the final line break.
		return text.ToString().TrimEnd();
	}

	static bool isAbove(Transform upper, Transform lower)
	{
		// The walk starts at lower's parent, so a transform is never above itself.
		for (Transform t = lower.parent; t != null; t = t.parent)
		{
			if (t == upper)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Inactive children are skipped together with their subtrees. Level buttons, two-state images
	/// and chopper circles print one token and are not descended into. Any other child prints its
	/// label or button, then its own children.
	/// </summary>
	static void describe(Transform parent, StringBuilder text)
	{
		foreach (Transform child in parent)
		{
			GameObject o = child.gameObject;
			if (!o.activeSelf)
			{
				continue;
			}
			SelectLevelButton level = o.GetComponent<SelectLevelButton>();
			TwoStateImage image = o.GetComponent<TwoStateImage>();
			ChopperCircle circle = o.GetComponent<ChopperCircle>();
			SpriteText label = o.GetComponent<SpriteText>();
			if (level != null)
			{
				int stars = level.stars.Count(s => s.isEnabled());
				// Two enabled stars print "**.", and a shown lock object prints "locked" instead.
				text.Append(" level " + level.buttonLabel.Text + (level.lockedObject.activeSelf ? " locked" : " " + new string('*', stars) + new string('.', 3 - stars)));
			}
			else if (image != null)
			{
				text.Append(" " + o.name + ":" + (image.isEnabled() ? "on" : "off"));
			}
			else if (circle != null)
			{
				text.Append(" " + o.name + (circle.circleDisabled.activeSelf ? ":locked" : ":owned"));
			}
			else
			{
				// Line breaks in a label become spaces. An empty label falls through to the button
				// check.
				if (label != null && !string.IsNullOrEmpty(label.Text))
				{
					text.Append(" " + o.name + "=\"" + label.Text.Replace("\n", " ") + "\"");
				}
				else if (o.GetComponent<UIButton3D>() != null)
				{
					text.Append(" <" + o.name + ">");
				}
				describe(child, text);
			}
		}
	}
}
