// Stand-in for the Unity engine (UnityEngine.GameObject): an object with components and a place in the
// Transform hierarchy. SetActive runs the lifecycle as Unity does: Awake on the first activation in the
// hierarchy, OnEnable/OnDisable when the active-in-hierarchy state changes (children included); deactivation
// stops the object's coroutines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		// The state the lifecycle was last run for (OnEnable done = true).
		internal bool activated = true;

		public GameObject(string name)
		{
			this.name = name;
			// Every object carries a RectTransform, so GetComponent<RectTransform>() works as on a UI object.
			RectTransform t = new RectTransform();
			t.gameObject = this;
			components.Add(t);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			active = value;
			UpdateActivation();
		}

		internal void UpdateActivation()
		{
			bool now = activeInHierarchy;
			if (now == activated)
			{
				return;
			}
			activated = now;
			if (!now)
			{
				Engine.StopCoroutines(this, null, null);
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (!ReferenceEquals(b, null))
				{
					b.UpdateState();
				}
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.UpdateActivation();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (!ReferenceEquals(b, null))
			{
				Engine.behaviours.Add(b);
				b.UpdateState();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		// Depth first, this object first; inactive objects are skipped unless includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}
	}
}
