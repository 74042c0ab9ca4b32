// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, Transform, RectTransform): components live on
// a GameObject; Transform holds the hierarchy; Behaviour.enabled runs OnEnable/OnDisable on a MonoBehaviour.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					UpdateState();
				}
			}
		}

		internal virtual void UpdateState()
		{
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		// Accumulated by Rotate (degrees).
		public Vector3 localEulerAngles { get; set; }

		public Transform parent { get; private set; }

		/// <summary>
		/// Local values are kept here. Unity's SetParent keeps the world position instead.
		/// </summary>
		public void SetParent(Transform newParent)
		{
			if (!ReferenceEquals(parent, null))
			{
				parent.children.Remove(this);
			}
			parent = newParent;
			if (!ReferenceEquals(newParent, null))
			{
				newParent.children.Add(this);
			}
			gameObject.UpdateActivation();
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// This sums axis times angle without wrapping. Unity rotates by quaternion and reports
		/// angles from 0 to 360.
		/// </summary>
		public void Rotate(Vector3 axis, float angle)
		{
			Vector3 e = localEulerAngles;
			localEulerAngles = new Vector3(e.x + axis.x * angle, e.y + axis.y * angle, e.z + axis.z * angle);
		}
	}

	public class RectTransform : Transform
	{
	}
}
