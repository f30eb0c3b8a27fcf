// Stand-in for the Unity engine's player loop, driven by the host (the example or a test): scene
// loading, Awake/OnEnable/Start/Update/OnDisable by name, coroutines, 2D contacts and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool loading;
		internal static int frame;

		/// <summary>Set by Application.Quit: the run is over.</summary>
		public static bool quitRequested { get; internal set; }

		/// <summary>A fresh engine: no objects, time 0, progress kept in the file at prefsPath.</summary>
		public static void Reset(string prefsPath)
		{
			foreach (GameObject old in objects.ToList())
			{
				markTree(old);
			}
			coroutines.Clear();
			destroys.Clear();
			touching.Clear();
			frame = 0;
			quitRequested = false;
			Time.reset();
			Input.reset();
			Random.seed = Environment.TickCount;
			PlayerPrefs.load(prefsPath);
			ServicesHost.Reset();
		}

		/// <summary>Builds a scene as the engine loads one: fields are set first, then Awake and OnEnable run.</summary>
		public static void Load(Action build)
		{
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList())
			{
				awaken(root);
			}
		}

		/// <summary>Runs one frame of dt seconds: starts, updates, coroutines, contacts, then destroys.</summary>
		public static void Frame(float dt)
		{
			frame++;
			Time.advance(dt);
			Input.beginFrame();
			List<Behaviour> live = behaviours();
			foreach (Behaviour b in live.Where(b => !b.started))
			{
				if (isLive(b) && !b.started)
				{
					b.started = true;
					invoke(b, "Start");
				}
			}
			foreach (Behaviour b in live.Where(b => b.started))
			{
				if (isLive(b))
				{
					invoke(b, "Update");
				}
			}
			stepCoroutines(false);
			// Contacts are worked out after Update and the first coroutine step, whereas Unity
			// runs 2D physics and its contact messages in the fixed step before Update.
			Physics2D.contacts(ref touching);
			stepCoroutines(true);
			Input.endFrame();
			applyDestroys();
		}

		static List<Behaviour> behaviours()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabled).ToList();
		}

		static bool isLive(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		internal static void awaken(GameObject go)
		{
			if (loading || !go.activeInHierarchy)
			{
				return;
			}
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
			{
				awaken(b);
			}
			foreach (Transform child in go.transform)
			{
				awaken(child.gameObject);
			}
		}

		internal static void awaken(Behaviour b)
		{
			if (loading)
			{
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				invoke(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed)
			{
				invoke(b, "OnEnable");
			}
		}

		internal static void disableTree(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Behaviour b in go.components.OfType<Behaviour>().Where(b => b.awoken && b.enabled).ToList())
			{
				invoke(b, "OnDisable");
			}
			foreach (Transform child in go.transform)
			{
				disableTree(child.gameObject);
			}
		}

		/// <summary>Calls a message by name on the component's class or a base class, private ones included.</summary>
		internal static void invoke(Component target, string name, params object[] args)
		{
			var key = (target.GetType(), name);
			if (!methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = target.GetType(); method == null && t != null && t != typeof(Component); t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
				}
				methods[key] = method;
			}
			if (method != null && !target.destroyed)
			{
				try
				{
					method.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					// An exception thrown by a message leaves Frame and reaches the host, whereas
					// Unity logs such exceptions and carries on with the frame.
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			step(c);
			return c;
		}

		/// <summary>A stopped coroutine loses its owner, so the next step drops it.</summary>
		internal static void stopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner))
			{
				c.owner = null;
			}
		}

		static void step(Coroutine c)
		{
			coroutines.Remove(c);
			if (!c.routine.MoveNext())
			{
				return;
			}
			c.waitFor = c.routine.Current;
			c.resumeFrame = frame + 1;
			c.resumeTime = c.waitFor is WaitForSeconds w ? Time.time + w.seconds : Time.time;
			coroutines.Add(c);
		}

		static void stepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.owner == null)
				{
					coroutines.Remove(c);
				}
				else if (endOfFrame ? c.waitFor is WaitForEndOfFrame : (!(c.waitFor is WaitForEndOfFrame) && frame >= c.resumeFrame && Time.time >= c.resumeTime))
				{
					step(c);
				}
			}
		}

		internal static void scheduleDestroy(Object obj, float when)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, when));
		}

		static void applyDestroys()
		{
			foreach (var due in destroys.Where(d => d.Value <= Time.time).ToList())
			{
				destroys.Remove(due);
				destroyNow(due.Key);
			}
		}

		/// <summary>
		/// Only OnDisable runs on destroy here, and no OnDestroy message is sent to the destroyed
		/// components as Unity would send.
		/// </summary>
		static void destroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				disableTree(go);
				go.transform.setParent(null);
				markTree(go);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy)
				{
					invoke(b, "OnDisable");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void markTree(GameObject go)
		{
			foreach (Transform child in go.transform)
			{
				markTree(child.gameObject);
			}
			go.destroyed = true;
			go.components.ForEach(c => c.destroyed = true);
			objects.Remove(go);
		}
	}
}
