// Stand-in for the Unity engine's Transform: position through the parents (the parent's position plus
// its scale times the local position), scale, Euler angles on their own (rotation moves no children).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Vector3 localEulerAngles;

		internal Vector3 worldScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.worldScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.worldScale, localPosition); }
			set
			{
				if (parentTransform == null)
				{
					localPosition = value;
					return;
				}
				Vector3 scale = parentTransform.worldScale, offset = value - parentTransform.position;
				localPosition = new Vector3(divide(offset.x, scale.x), divide(offset.y, scale.y), divide(offset.z, scale.z));
			}
		}

		static float divide(float value, float by) { return by == 0 ? 0 : value / by; }

		/// <summary>Each angle from 0 to 360, as in Unity.</summary>
		public Vector3 eulerAngles
		{
			// The local angles are returned even under a rotated parent, where Unity gives the
			// world rotation.
			get { return localEulerAngles; }
			set { localEulerAngles = new Vector3(wrap(value.x), wrap(value.y), wrap(value.z)); }
		}

		static float wrap(float angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		public void Rotate(Vector3 angles) { eulerAngles = localEulerAngles + angles; }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				bool wasActive = gameObject.activeInHierarchy;
				if (wasActive && value != null && !value.gameObject.activeInHierarchy)
				{
					EngineHost.disableTree(gameObject);
				}
				setParent(value);
				// Only the world position is kept; unlike Unity, the local scale is not adjusted,
				// so the world scale changes with the new parent.
				position = world;
				if (!wasActive)
				{
					EngineHost.awaken(gameObject);
				}
			}
		}

		internal void setParent(Transform value)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}
}
