/*
 * Runs named event scripts as PlayMaker FSMs, each on its own GameObject, and passes their finish
 * value to a caller. It also queues owners for exclusive sections. Call loads a template from
 * Resources, runs it under one persistent parent object, and stores the callback under the new
 * object's instance ID. The running script later calls Finalize with that object, which fires the
 * callback and destroys the object. EnterExclusive runs the first owner's callback at once,
 * locking player control and pausing in-game time, and queues later owners. ExitExclusive passes
 * the section on, or unlocks and resumes when no owner is left.
 */
using System;
using System.Collections.Generic;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.Library;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.ScriptEngine
{
	public static class EventScriptEngine
	{
		private class ExclusiveReserveInfo
		{
			public GameObject m_owner;

			public UnityAction m_callback;
		}

		private static Dictionary<int, UnityAction<int>> s_callbacks = new Dictionary<int, UnityAction<int>>();

		private static GameObject s_parent;

		private static bool _isExclusiveMode;

		private static GameObject _exclusiveOwner;

		private static List<ExclusiveReserveInfo> _exclusiveReservers = new List<ExclusiveReserveInfo>();

		private static Transform GetParent()
		{
			if (s_parent == null)
			{
				s_parent = new GameObject("[EventScriptEngine]");
				// The parent survives scene loads, so running scripts do too. If the parent is
				// destroyed, it is created again on the next call.
				UnityEngine.Object.DontDestroyOnLoad(s_parent);
			}
			return s_parent.transform;
		}

		public static bool IsInExclusiveMode
		{
			get
			{
				return _isExclusiveMode;
			}
		}

		public static void Call(string scriptName, UnityAction<int> callback = null)
		{
			FsmTemplate fsmTemplate = Resources.Load("EventScript/" + scriptName) as FsmTemplate;
			if (fsmTemplate == null)
			{
				// When no template exists, the callback gets -1 at once and no object is created.
				Callback(callback, -1, null);
			}
			else
			{
				// The random suffix keeps object names distinct when the same script runs more
				// than once at the same time.
				GameObject gameObject = new GameObject($"{scriptName} ({Utils.GetRandomString(16)})");
				gameObject.transform.SetParent(GetParent());
				PlayMakerFSM playMakerFSM = gameObject.AddComponent<PlayMakerFSM>();
				playMakerFSM.SetFsmTemplate(fsmTemplate);
				playMakerFSM.Fsm.Start();
				s_callbacks.Add(gameObject.GetInstanceID(), callback);
			}
		}

		public static void Finalize(GameObject owner, int finishValue)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("Argument 'owner' must not null.");
			}
			UnityAction<int> callback;
			// For an object that was not started through Call, TryGetValue leaves the callback
			// null. Nothing is called, but the object is still destroyed.
			s_callbacks.TryGetValue(owner.GetInstanceID(), out callback);
			Callback(callback, finishValue, owner);
			UnityEngine.Object.Destroy(owner);
		}

		private static void Callback(UnityAction<int> callback, int returnCode, GameObject scriptPlayer)
		{
			// Skips callbacks whose target is null or a destroyed Unity object.
			if (callback != null && callback.Target != null && !(callback.Target is UnityEngine.Object && (UnityEngine.Object)callback.Target == null))
			{
				callback(returnCode);
			}
		}

		public static void EnterExclusive(GameObject owner, UnityAction callback)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("Argument 'owner' must not null.");
			}
			if (callback == null)
			{
				throw new ArgumentNullException("Argument 'callback' must not null.");
			}
			if (!_isExclusiveMode)
			{
				_isExclusiveMode = true;
				_exclusiveOwner = owner;
				GameManager.LockPlayerControl();
				TimeManager.InGameTime.Pause();
				callback();
			}
			else
			{
				ExclusiveReserveInfo exclusiveReserveInfo = new ExclusiveReserveInfo();
				exclusiveReserveInfo.m_owner = owner;
				exclusiveReserveInfo.m_callback = callback;
				_exclusiveReservers.Add(exclusiveReserveInfo);
			}
		}

		public static void ExitExclusive(GameObject owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("Argument 'owner' must not null.");
			}
			if (_exclusiveOwner != owner)
			{
				// An owner that is only queued has each of its queued callbacks run and removed,
				// and the exclusive state does not change. The loop scans backward so that
				// RemoveAt does not skip entries.
				for (int i = _exclusiveReservers.Count - 1; i >= 0; i--)
				{
					if (_exclusiveReservers[i].m_owner == owner)
					{
						_exclusiveReservers[i].m_callback();
						_exclusiveReservers.RemoveAt(i);
					}
				}
				return;
			}
			ExclusiveReserveInfo exclusiveReserveInfo = null;
			// Takes queued entries in first-in order and drops those whose owner has been
			// destroyed, until a live one is found or the queue is empty.
			while (_exclusiveReservers.Count > 0 && exclusiveReserveInfo == null)
			{
				exclusiveReserveInfo = _exclusiveReservers[0];
				_exclusiveReservers.RemoveAt(0);
				if (exclusiveReserveInfo.m_owner == null)
				{
					exclusiveReserveInfo = null;
				}
			}
			if (exclusiveReserveInfo != null)
			{
				// Player control stays locked and time stays paused while the section passes to
				// the next owner.
				_exclusiveOwner = exclusiveReserveInfo.m_owner;
				exclusiveReserveInfo.m_callback();
				return;
			}
			_isExclusiveMode = false;
			_exclusiveOwner = null;
			GameManager.UnlockPlayerControl();
			TimeManager.InGameTime.Resume();
		}
	}
}
