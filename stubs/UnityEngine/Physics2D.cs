// Stand-in for the Unity engine's 2D contacts: box colliders that begin to overlap send
// OnTriggerEnter2D or OnCollisionEnter2D. No gravity or bounce: the scripts move everything.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		internal (Vector2 min, Vector2 max) bounds
		{
			get
			{
				Vector3 scale = transform.worldScale, centre = transform.position;
				float w = Mathf.Abs(size.x * scale.x) / 2, h = Mathf.Abs(size.y * scale.y) / 2;
				float cx = centre.x + offset.x * scale.x, cy = centre.y + offset.y * scale.y;
				return (new Vector2(cx - w, cy - h), new Vector2(cx + w, cy + h));
			}
		}
	}

	public sealed class Rigidbody2D : Component
	{
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public sealed class Collision2D
	{
		public Collider2D collider;
		public ContactPoint2D[] contacts;
	}

	static class Physics2D
	{
		/// <summary>Sends the enter messages for pairs that overlap now and did not on the last frame.</summary>
		internal static void contacts(ref HashSet<(Collider2D, Collider2D)> touching)
		{
			// Any two enabled boxes make contact here even when neither has a Rigidbody2D, unlike
			// Unity, which needs one on at least one of the pair.
			List<BoxCollider2D> all = Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					var (a, b) = (all[i].bounds, all[j].bounds);
					float minX = Mathf.Max(a.min.x, b.min.x), maxX = Mathf.Min(a.max.x, b.max.x);
					float minY = Mathf.Max(a.min.y, b.min.y), maxY = Mathf.Min(a.max.y, b.max.y);
					if (minX > maxX || minY > maxY)
					{
						continue;
					}
					now.Add((all[i], all[j]));
					if (!touching.Contains((all[i], all[j])))
					{
						var point = new Vector2((minX + maxX) / 2, (minY + maxY) / 2);
						send(all[i], all[j], point);
						send(all[j], all[i], point);
					}
				}
			}
			touching = now;
		}

		static void send(BoxCollider2D self, BoxCollider2D other, Vector2 point)
		{
			if (self.destroyed || other.destroyed)
			{
				return;
			}
			bool trigger = self.isTrigger || other.isTrigger;
			object message = trigger ? (object)other : new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = point } } };
			var receivers = new List<GameObject> { self.gameObject };
			for (Transform t = self.transform; t != null; t = t.parent)
			{
				if (t.GetComponent<Rigidbody2D>() != null)
				{
					if (t.gameObject != self.gameObject)
					{
						receivers.Add(t.gameObject);
					}
					break;
				}
			}
			foreach (GameObject receiver in receivers)
			{
				foreach (Behaviour b in receiver.components.OfType<Behaviour>().ToList())
				{
					EngineHost.invoke(b, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", message);
				}
			}
		}
	}
}
