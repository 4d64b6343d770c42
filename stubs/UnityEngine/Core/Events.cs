// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and the view's persistent calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> calls = new List<Delegate>();
		internal void Add(Delegate d) { if (d != null) calls.Add(d); }
		internal void Remove(Delegate d) { int i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }
		internal Delegate[] Snapshot() => calls.ToArray();
		public void RemoveAllListeners() => calls.Clear();
		[SerializeField] internal PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
		public int GetPersistentEventCount() => m_PersistentCalls.m_Calls.Count;
		/// <summary>The calls set in the view: a target object ("./path" in the view), its component class and a method, called as Unity's
		/// m_Mode says: 1 with no argument; 2 with m_Arguments' object (its GameObject or the component of m_ObjectArgumentAssemblyTypeName
		/// on it), 3 its int, 4 its float, 5 its string, 6 its bool; 0 with the event's own arguments.</summary>
		internal void InvokePersistent(object[] eventArgs)
		{
			// Every listed call with a target and a method name runs here, whereas Unity skips a
			// persistent call whose call state is Off.
			foreach (var pc in m_PersistentCalls.m_Calls)
			{
				var go = pc.m_Target as GameObject ?? (pc.m_Target as Component)?.gameObject;
				if (go == null || string.IsNullOrEmpty(pc.m_MethodName)) continue;
				var ac = pc.m_Arguments;
				var o = ac.m_ObjectArgument as Component;
				var ty = !string.IsNullOrEmpty(ac.m_ObjectArgumentAssemblyTypeName) ? Assets.ResolveType(ac.m_ObjectArgumentAssemblyTypeName) : null;
				var args = pc.m_Mode switch
				{
					1 => new object[0],
					2 => new object[] { o == null || ty == null ? ac.m_ObjectArgument : ty == typeof(GameObject) ? o.gameObject : o.GetComponent(ty) },
					3 => new object[] { ac.m_IntArgument },
					4 => new object[] { ac.m_FloatArgument },
					5 => new object[] { ac.m_StringArgument },
					6 => new object[] { ac.m_BoolArgument },
					_ => eventArgs
				};
				var types = pc.m_Mode == 2 ? new[] { ty ?? args[0]?.GetType() ?? typeof(Object) } : Array.ConvertAll(args, a => a?.GetType() ?? typeof(object));
				// Unity calls the method on the exact target object, but here the target is
				// widened to its GameObject. The first component of the named type (of any type
				// when none is named) that has a matching method gets the call, so with two such
				// components only the first is called.
				foreach (var c in go.GetComponents<Component>())
				{
					if (!string.IsNullOrEmpty(pc.m_TargetAssemblyTypeName) && c.GetType().FullName != pc.m_TargetAssemblyTypeName) continue;
					var m = c.GetType().GetMethod(pc.m_MethodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, types, null);
					if (m == null) continue;
					try { m.Invoke(c, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); } catch (Exception e) { Debug.LogException(e); }
					break;
				}
			}
		}
	}
	[Serializable] public class PersistentCall { public Object m_Target; public string m_TargetAssemblyTypeName; public string m_MethodName; public int m_Mode; public ArgumentCache m_Arguments = new ArgumentCache(); }
	[Serializable] public class ArgumentCache { public Object m_ObjectArgument; public string m_ObjectArgumentAssemblyTypeName; public int m_IntArgument; public float m_FloatArgument; public string m_StringArgument; public bool m_BoolArgument; }
	[Serializable] public class PersistentCallGroup { public List<PersistentCall> m_Calls = new List<PersistentCall>(); }

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction d in Snapshot()) d(); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> d in Snapshot()) d(arg0); }
	}
	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(new object[] { arg0, arg1 }); foreach (UnityAction<T0, T1> d in Snapshot()) d(arg0, arg1); }
	}
	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(new object[] { arg0, arg1, arg2 }); foreach (UnityAction<T0, T1, T2> d in Snapshot()) d(arg0, arg1, arg2); }
	}
}
