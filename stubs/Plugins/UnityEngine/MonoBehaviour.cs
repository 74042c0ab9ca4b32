// Stand-in for the Unity engine (UnityEngine.MonoBehaviour and the coroutine types): the lifecycle state of a
// script and its coroutines. Engine runs them; yields understood: null, WaitForSeconds (scaled time),
// WaitForEndOfFrame, a WWW (until done), anything else waits one frame.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool enabledState;
		internal bool started;

		// Brings the script in line with its object: Awake on first activation, then OnEnable/OnDisable.
		internal override void UpdateState()
		{
			if (gameObject.activated && !awoken)
			{
				awoken = true;
				Engine.Call(this, "Awake");
			}
			bool wanted = gameObject.activated && enabled && awoken;
			if (wanted != enabledState)
			{
				enabledState = wanted;
				Engine.Call(this, wanted ? "OnEnable" : "OnDisable");
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Engine.FindMethod(GetType(), methodName);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(gameObject, this, methodName);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal object waitingFor;
		internal double resumeAt;
		internal int frame;
		internal bool done;

		internal bool Ready()
		{
			if (waitingFor is WaitForSeconds)
			{
				return Time.exactTime >= resumeAt;
			}
			WWW www = waitingFor as WWW;
			return www == null || www.isDone;
		}

		// Runs the routine up to its next yield; an exception ends it and is logged.
		internal void Step()
		{
			frame = Engine.frame;
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
				waitingFor = routine.Current;
				WaitForSeconds wait = waitingFor as WaitForSeconds;
				if (wait != null)
				{
					resumeAt = Time.exactTime + wait.seconds;
				}
			}
			catch (System.Exception e)
			{
				done = true;
				Debug.LogException(e);
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
