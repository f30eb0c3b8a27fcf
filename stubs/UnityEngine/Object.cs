// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// a plain scene graph with Unity's lifecycle, its destroyed-equals-null rule and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>Copies a whole hierarchy; a component's copy is the same component on the copied object.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = GameObject.cloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component from)
				{
					GameObject.copyFields(from, (Component)pair.Value, map);
				}
			}
			copy.transform.localPosition = source.transform.position;
			// The root of the copy is always made active, unlike Unity, where the copy of an
			// inactive object stays inactive.
			copy.setActiveFlag(true);
			EngineHost.awaken(copy);
			return map[original];
		}

		public static void Destroy(Object obj, float seconds = 0)
		{
			if (obj != null)
			{
				EngineHost.scheduleDestroy(obj, Time.time + seconds);
			}
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)attach(typeof(Transform));
			EngineHost.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == active)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			if (!value)
			{
				EngineHost.disableTree(this);
			}
			active = value;
			if (!wasActive && activeInHierarchy)
			{
				EngineHost.awaken(this);
			}
		}

		internal void setActiveFlag(bool value) { active = value; }

		internal Component attach(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.owner = this;
			// As the engine's serializer leaves them: public arrays, lists and strings are empty, not null.
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(component) == null))
			{
				Type t = field.FieldType;
				field.SetValue(component, t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
					: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) : null);
			}
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			Component component = attach(typeof(T));
			if (activeInHierarchy && component is Behaviour b)
			{
				EngineHost.awaken(b);
			}
			return (T)component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			collect(found);
			return found.ToArray();
		}

		void collect<T>(List<T> found)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform)
			{
				child.gameObject.collect(found);
			}
		}

		public static GameObject Find(string name)
		{
			// The name must match in full; unlike Unity, a name containing slashes is not followed
			// as a path through the hierarchy.
			return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SendMessage(string methodName)
		{
			foreach (Component component in components.ToList())
			{
				EngineHost.invoke(component, methodName);
			}
		}

		internal static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component component in source.components.Skip(1))
			{
				map[component] = copy.attach(component.GetType());
			}
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.eulerAngles = source.transform.localEulerAngles;
			foreach (Transform child in source.transform)
			{
				cloneTree(child.gameObject, map).transform.setParent(copy.transform);
			}
			return copy;
		}

		internal static void copyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b)
			{
				((Behaviour)to).enabledFlag = b.enabledFlag;
			}
			// Only public fields are copied, and a field that holds an instance of a plain class
			// is shared with the original. Unity also copies private serialized fields and gives
			// the copy its own instances of such classes.
			foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				field.SetValue(to, remap(field.GetValue(from), map));
			}
		}

		static object remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object obj)
			{
				return map.TryGetValue(obj, out Object copy) ? copy : obj;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(remap(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(remap(item, map));
				}
				return copy;
			}
			return value;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken, started;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value != enabledFlag)
				{
					enabledFlag = value;
					if (awoken && gameObject.activeInHierarchy)
					{
						EngineHost.invoke(this, value ? "OnEnable" : "OnDisable");
					}
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.startCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.stopCoroutines(this);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal float resumeTime;
		internal int resumeFrame;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
