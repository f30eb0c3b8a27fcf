// Stand-in for the Unity engine's Time, Input, Screen, Camera, Application and SystemInfo. The host
// sets keys, the mouse and touches; each frame works out what went down and up since the last one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>0 stops game time.</summary>
		public static float timeScale = 1;

		internal static void reset() { time = 0; deltaTime = 0; timeScale = 1; }

		internal static void advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public enum KeyCode { Space, P, Escape, LeftArrow, RightArrow }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static bool mouseHeld, mouseHeldBefore, mouseDown, mouseUp;
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; }
		public static Touch[] touches { get { return touchList; } }
		public static int touchCount { get { return touchList.Length; } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		/// <summary>Host side: a key held or let go from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld)
			{
				held.Add(key);
			}
			else
			{
				held.Remove(key);
			}
		}

		/// <summary>Host side: the left button held or let go at a screen point (pixels, origin bottom left).</summary>
		public static void SetMouse(bool isHeld, Vector3 screenPosition)
		{
			mouseHeld = isHeld;
			mousePosition = screenPosition;
		}

		/// <summary>Host side: the touches of the next frames.</summary>
		public static void SetTouches(params Touch[] current) { touchList = current; }

		internal static void reset()
		{
			held.Clear();
			heldBefore.Clear();
			mouseHeld = mouseHeldBefore = false;
			touchList = new Touch[0];
			multiTouchEnabled = false;
			beginFrame();
		}

		internal static void beginFrame()
		{
			down = new HashSet<KeyCode>(held.Except(heldBefore));
			up = new HashSet<KeyCode>(heldBefore.Except(held));
			mouseDown = mouseHeld && !mouseHeldBefore;
			mouseUp = !mouseHeld && mouseHeldBefore;
		}

		internal static void endFrame()
		{
			heldBefore = new HashSet<KeyCode>(held);
			mouseHeldBefore = mouseHeld;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	/// <summary>An orthographic camera; Camera.main is the active one tagged "MainCamera".</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			float aspect = (float)Screen.width / Screen.height;
			Vector3 centre = transform.position;
			return new Vector3(centre.x + (screen.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
				centre.y + (screen.y / Screen.height - 0.5f) * 2 * orthographicSize, screen.z + centre.z);
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>Ends the run: the host stops running frames.</summary>
		public static void Quit() { EngineHost.quitRequested = true; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
