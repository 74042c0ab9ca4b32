// Stand-in for the Unity engine: the player loop (host-facing Engine.Tick), Time, Input and KeyCode.
// Lifecycle methods (Awake, OnEnable, OnDisable, Start, Update) are private or protected in scripts: they are
// found by reflection, most-derived declaration first, and called once; exceptions are logged, not thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		internal static int frame;

		// Host-facing: runs one frame: Start for newly enabled scripts, Update, coroutines, end of frame.
		public static void Tick()
		{
			frame++;
			Time.Advance();
			Input.BeginFrame();
			MonoBehaviour[] scripts = behaviours.ToArray();
			foreach (MonoBehaviour b in scripts)
			{
				if (b.enabledState && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in scripts)
			{
				if (b.enabledState && b.started)
				{
					Call(b, "Update");
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.frame < frame && !(c.waitingFor is WaitForEndOfFrame) && c.Ready())
				{
					c.Step();
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.waitingFor is WaitForEndOfFrame)
				{
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
			Input.EndFrame();
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
			{
				for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = method;
			}
			return method;
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			MethodInfo method = FindMethod(b.GetType(), name);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Starts a coroutine and runs its first step at once, as Unity does; refused on an inactive object.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			coroutines.Add(c);
			c.Step();
			return c;
		}

		// Stops the coroutines of an object, or of one script (owner), or only those started by name.
		internal static void StopCoroutines(GameObject gameObject, MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.owner.gameObject == gameObject && (owner == null || c.owner == owner) && (methodName == null || c.methodName == methodName))
				{
					c.done = true;
				}
			}
		}
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch wall = System.Diagnostics.Stopwatch.StartNew();
		static double lastWall;
		static double scaled;
		static double unscaled;

		// Host-facing: the engine clock runs at clockRate times the wall clock (a speed hack when above 1).
		public static float clockRate = 1f;

		public static float timeScale { get; set; } = 1f;

		public static float deltaTime { get; private set; }

		public static float time
		{
			get { return (float)scaled; }
		}

		public static float unscaledTime
		{
			get { return (float)unscaled; }
		}

		internal static double exactTime
		{
			get { return scaled; }
		}

		internal static void Advance()
		{
			double now = wall.Elapsed.TotalSeconds;
			double step = (now - lastWall) * clockRate;
			lastWall = now;
			unscaled += step;
			deltaTime = (float)(step * timeScale);
			scaled += step * timeScale;
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		// Host-facing: GetKeyDown(key) is true during the next frame only.
		public static void PressKey(KeyCode key)
		{
			lock (pressed)
			{
				pressed.Add(key);
			}
		}

		internal static void BeginFrame()
		{
			lock (pressed)
			{
				down.UnionWith(pressed);
				pressed.Clear();
			}
		}

		internal static void EndFrame()
		{
			down.Clear();
		}
	}
}
