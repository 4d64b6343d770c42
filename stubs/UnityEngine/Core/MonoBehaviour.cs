// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (run by EngineHost's frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		internal int order;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine);
		public Coroutine StartCoroutine(string methodName)
		{
			if (EngineHost.Call(this, methodName) is IEnumerator e) return EngineHost.StartRoutine(this, e);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		public void StopCoroutine(Coroutine routine) => EngineHost.StopRoutines(this, c => c == routine);
		public void StopCoroutine(IEnumerator routine) => EngineHost.StopRoutines(this, c => c.root == routine);
		public void StopAllCoroutines() => EngineHost.StopRoutines(this, c => true);
		public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int yieldFrame, yieldPhase;
		internal float resumeAt;
		internal bool done, stopped;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1f;
		readonly float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		// The coroutine that yields it starts the clock.
		internal void Begin() => until = Time.realtimeSinceStartup + waitTime;
		public override bool keepWaiting
		{
			get
			{
				if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup + 1e-5f < until) return true;
				until = -1f;
				return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Action work;
		public bool isDone { get; internal set; }
		internal void Finish()
		{
			if (isDone) return;
			try { work?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
			isDone = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object _asset;
		public Object asset => _asset;
	}

	public class Time
	{
		internal static float _time, _unscaled, _fixedTime, _delta = 1f / 60f;
		internal static int _frame;
		public static float deltaTime => _delta;
		/// <summary>
		/// Always one sixtieth of a second in this stub, unlike Unity, where it is the measured
		/// real duration of the last frame.
		/// </summary>
		public static float unscaledDeltaTime => 1f / 60f;
		public static float time => _time;
		public static float unscaledTime => _unscaled;
		/// <summary>
		/// Reads the same simulated clock as unscaledTime in this stub, unlike Unity, where it is
		/// wall-clock time since startup and keeps running while the game stalls.
		/// </summary>
		public static float realtimeSinceStartup => _unscaled;
		public static int frameCount => _frame;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		internal static void Reset() { _time = _unscaled = _fixedTime = 0f; _frame = 0; _delta = 1f / 60f; timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; }
	}
}
