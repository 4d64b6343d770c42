// Stand-in for Unity's UnitySynchronizationContext: the main thread's context, whose posted work (await
// continuations, from any thread) runs on the frame thread in the Update pass, after the coroutines.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	sealed class UnitySynchronizationContext : SynchronizationContext
	{
		readonly Queue<(SendOrPostCallback call, object state)> posted = new Queue<(SendOrPostCallback, object)>();
		internal Thread thread;
		int running;

		/// <summary>An async void method started on the frame thread has not ended yet.</summary>
		internal bool Awaiting => Volatile.Read(ref running) > 0;

		public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == thread) { d(state); return; }
			using (var done = new ManualResetEventSlim())
			{
				Post(s => { try { d(s); } finally { done.Set(); } }, state);
				done.Wait();
			}
		}

		public override void OperationStarted() => Interlocked.Increment(ref running);
		public override void OperationCompleted() => Interlocked.Decrement(ref running);
		public override SynchronizationContext CreateCopy() => this;

		/// <summary>The work posted before this call, in order; an exception is logged and the rest goes on.</summary>
		internal void Execute()
		{
			int n;
			lock (posted) n = posted.Count;
			while (n-- > 0)
			{
				(SendOrPostCallback call, object state) w;
				lock (posted) w = posted.Dequeue();
				try { w.call(w.state); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
