// Stand-in for the Unity engine (UnityEngine): what a coroutine can wait for (Coroutine, WaitForSeconds,
// WaitForEndOfFrame, AsyncOperation, CustomYieldInstruction, WaitForSecondsRealtime), resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int readyFrame;
		internal double until;
		internal bool atEndOfFrame;
		internal bool done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Done when isDone answers true; the code that makes one (scene loads, web requests) says when.
	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneWhen;

		public virtual bool isDone { get { return doneWhen == null || doneWhen(); } }
	}

	// Waits while keepWaiting answers true (an IEnumerator, as the engine treats it).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// The clock has no time scale, so real time is the frame clock.
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float until;
		public WaitForSecondsRealtime(float seconds) { until = Time.realtimeSinceStartup + seconds; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
}
