// Stand-in for UnityEngine.ResourceManagement's operation handles: every load completes at once (a scene load when SceneManager's operation is done).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public enum AsyncOperationStatus { None, Succeeded, Failed }

	/// <summary>The shared state behind a handle and its copies.</summary>
	internal sealed class ResourceOperation
	{
		internal object Result;
		internal bool Failed;
		internal Func<bool> Pending;
		internal List<Action> Callbacks;

		/// <summary>Done unless a poll says it is still pending; callbacks run once when it becomes done.</summary>
		internal bool IsDone
		{
			get
			{
				if (Pending != null)
				{
					if (Pending()) return false;
					Pending = null;
				}
				if (Callbacks != null)
				{
					var list = Callbacks;
					Callbacks = null;
					foreach (var c in list) c();
				}
				return true;
			}
		}

		internal AsyncOperationStatus Status
		{
			get { return !IsDone ? AsyncOperationStatus.None : Failed ? AsyncOperationStatus.Failed : AsyncOperationStatus.Succeeded; }
		}

		internal void OnDone(Action callback)
		{
			if (IsDone) { callback(); return; }
			(Callbacks ??= new List<Action>()).Add(callback);
		}
	}

	/// <summary>Usable with <c>yield return</c>: MoveNext is false once the operation is done.</summary>
	public struct AsyncOperationHandle : IEnumerator
	{
		internal readonly ResourceOperation Op;
		internal AsyncOperationHandle(ResourceOperation op) { Op = op; }

		public bool IsDone { get { return Op == null || Op.IsDone; } }
		public AsyncOperationStatus Status { get { return Op == null ? AsyncOperationStatus.None : Op.Status; } }
		public object Result { get { return Op != null && IsDone ? Op.Result : null; } }

		public AsyncOperationHandle<T> Convert<T>() { return new AsyncOperationHandle<T>(Op); }

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !IsDone; }
		void IEnumerator.Reset() { }
	}

	/// <summary>Usable with <c>yield return</c>: MoveNext is false once the operation is done.</summary>
	public struct AsyncOperationHandle<TObject> : IEnumerator
	{
		internal readonly ResourceOperation Op;
		internal AsyncOperationHandle(ResourceOperation op) { Op = op; }

		public bool IsDone { get { return Op == null || Op.IsDone; } }
		public AsyncOperationStatus Status { get { return Op == null ? AsyncOperationStatus.None : Op.Status; } }
		public TObject Result { get { return Op != null && IsDone && Op.Result is TObject r ? r : default(TObject); } }

		/// <summary>Raised when the operation is done; a handler added after that runs at once.</summary>
		public event Action<AsyncOperationHandle<TObject>> Completed
		{
			add
			{
				if (Op == null || value == null) return;
				var self = this;
				Op.OnDone(() => value(self));
			}
			remove { }
		}

		public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) { return new AsyncOperationHandle(handle.Op); }

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !IsDone; }
		void IEnumerator.Reset() { }
	}
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
	/// <summary>The scene that an Addressables scene load opened.</summary>
	public struct SceneInstance
	{
		internal string name;
	}
}
