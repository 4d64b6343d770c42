/*
 * Runs named events on PlayMaker state machines, always entering through a state named "Ready",
 * and records calls made while a machine is busy. It also grants an exclusive mode to one owner at
 * a time, which locks player control, pauses in-game time and hides HUD elements; later requesters
 * wait in first-come order. Separately, it pauses system time once per requesting object. Update
 * removes destroyed owners from these lists, hands on exclusivity when its holder is gone and
 * sends waiting events once their machine is back in Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using Pritavex.Core;
using Pritavex.UI.Hud;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.ScriptEngine
{
    public class EventScriptEngine : Singleton<EventScriptEngine>
    {
        private class EventInfo
        {
            public string m_eventName;
            public GameObject m_owner;
            public PlayMakerFSM m_fsm;
            public UnityAction<int> m_callback;

            public EventInfo(string eventName, GameObject owner, PlayMakerFSM fsm, UnityAction<int> callback)
            {
                m_eventName = eventName;
                m_owner = owner;
                m_fsm = fsm;
                m_callback = callback;
            }
        }
        private List<EventInfo> _eventInfos = new List<EventInfo>();
        private List<EventInfo> _readyEvents = new List<EventInfo>();

        private class ExclusiveReserveInfo
        {
            public GameObject m_owner;
            public UnityAction m_callback;
        }
        private List<ExclusiveReserveInfo> _exclusiveReservers = new List<ExclusiveReserveInfo>();
        private bool _isExclusiveMode = false;
        private GameObject _exclusiveOwner = null;

        public bool IsInExclusiveMode { get { return _isExclusiveMode; } }

        private List<GameObject> _systemTimeStoppers = new List<GameObject>();

        void Update()
        {
            // Each destroyed stopper releases the pause it took. This keeps Pause and Resume calls
            // balanced even when an object is destroyed without calling ResumeSystemTime.
            for (int i = _systemTimeStoppers.Count - 1; 0 <= i; --i)
            {
                if (_systemTimeStoppers[i] == null)
                {
                    _systemTimeStoppers.RemoveAt(i);
                    TimeManager.SystemTime.Resume();
                }
            }
            for (int i = _exclusiveReservers.Count - 1; 0 <= i; --i)
            {
                if (_exclusiveReservers[i].m_owner == null)
                {
                    _exclusiveReservers.RemoveAt(i);
                }
            }
            // A destroyed holder can never call ExitExclusive, so the mode is handed on or ended
            // here.
            if (_isExclusiveMode && _exclusiveOwner == null)
            {
                PassExclusiveToNextReserver();
            }
            // i advances only when nothing is removed, so no entry is skipped. An event is sent
            // only after its FSM has returned to Ready, and the entry is then dropped from
            // _readyEvents.
            for (int i = 0; i < _readyEvents.Count;)
            {
                if (_readyEvents[i].m_owner == null)
                {
                    _readyEvents.RemoveAt(i);
                    continue;
                }
                if (_readyEvents[i].m_fsm.ActiveStateName == "Ready")
                {
                    _readyEvents[i].m_fsm.SendEvent(_readyEvents[i].m_eventName);
                    _readyEvents.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// OutExclusive undoes each of these steps, so the two must be kept in step.
        /// </summary>
        private void IntoExclusive()
        {
            _isExclusiveMode = true;
            GameManager.Instance.LockPlayerControl();
            TimeManager.InGameTime.Pause();
            MiniMapController.Instance.RequestHide();
            QuestMarkerManager.Instance.RequestHide();
            MemberParameter.RequestHide();
        }

        private void OutExclusive()
        {
            _isExclusiveMode = false;
            GameManager.Instance.UnlockPlayerControl();
            TimeManager.InGameTime.Resume();
            MiniMapController.Instance.ReleaseHide();
            QuestMarkerManager.Instance.ReleaseHide();
            MemberParameter.ReleaseHide();
        }

        /// <summary>
        /// Reports 0 to the callback at once when owner has no PlayMakerFSM, the FSM has no Ready
        /// state, or Ready has no transition named eventName. If the FSM is enabled and not in
        /// Ready, the call is only recorded, and Finalize later moves it to _readyEvents. Otherwise
        /// the FSM is enabled, forced to Ready, recorded and sent the event. In both recorded cases
        /// the callback runs only when Finalize is called for this owner.
        /// </summary>
        public void Call(GameObject owner, string eventName, UnityAction<int> callback = null)
        {
            var fsm = owner?.GetComponent<PlayMakerFSM>();
            if(fsm == null)
            {
                callback?.Invoke(0);
                return;
            }
            var ready = fsm.FsmStates.Where(x => x.Name == "Ready").FirstOrDefault();
            if(ready == null)
            {
                callback?.Invoke(0);
                return;
            }
            if(fsm.enabled && fsm.ActiveStateName != "Ready")
            {
                _eventInfos.Add(new EventInfo(eventName, owner, fsm, callback));
                return;
            }
            fsm.enabled = true;
            fsm.SetState("Ready");
            if(ready.Transitions.Count(x => x.EventName == eventName) <= 0)
            {
                callback?.Invoke(0);
                return;
            }
            _eventInfos.Add(new EventInfo(eventName, owner, fsm, callback));
            fsm.SendEvent(eventName);
        }

        /// <summary>
        /// Acts only on the earliest recorded entry for owner: it removes the entry and invokes its
        /// callback with finishValue. If a later entry for the same owner exists, that entry is
        /// queued in _readyEvents and also stays in _eventInfos, so its own Finalize can find it.
        /// Otherwise the owner's FSM is disabled. Nothing happens when owner has no entry.
        /// </summary>
        public void Finalize(GameObject owner, int finishValue)
        {
            for (int i = 0; i < _eventInfos.Count; ++i)
            {
                if (_eventInfos[i].m_owner == owner)
                {
                    var callback = _eventInfos[i].m_callback;
                    _eventInfos.RemoveAt(i);
                    callback?.Invoke(finishValue);
                    bool notClear = false;
                    for (int l = i; l < _eventInfos.Count; ++l)
                    {
                        if (_eventInfos[l].m_owner == owner)
                        {
                            _readyEvents.Add(_eventInfos[l]);
                            notClear = true;
                            break;
                        }
                    }
                    if (notClear) break;
                    var fsm = owner?.GetComponent<PlayMakerFSM>();
                    fsm.enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// If owner has any recorded event, its exclusive hold or reservation is released first.
        /// Its earliest event is then finalized with -1.
        /// </summary>
        public void FinalizeForMapJump(GameObject owner)
        {
            for (int i = _eventInfos.Count - 1; 0 <= i; --i)
            {
                if (_eventInfos[i].m_owner == owner)
                {
                    ExitExclusive(owner);
                    break;
                }
            }
            Finalize(owner, -1);
        }

        /// <summary>
        /// When no one holds the mode, owner takes it and callback runs at once. Otherwise the
        /// request is appended to the queue, and its callback runs only when
        /// PassExclusiveToNextReserver reaches it. A holder that calls again is queued behind
        /// itself.
        /// </summary>
        public void EnterExclusive(GameObject owner, UnityAction callback)
        {
            if (!_isExclusiveMode)
            {
                _exclusiveOwner = owner;
                IntoExclusive();
                callback();
            }
            else
            {
                var reserver = new ExclusiveReserveInfo();
                reserver.m_owner = owner;
                reserver.m_callback = callback;
                _exclusiveReservers.Add(reserver);
            }
        }

        /// <summary>
        /// When owner holds the mode, it is passed to the next reserver or ended. Otherwise every
        /// reservation by owner is removed, and each removed reservation's callback is still
        /// invoked.
        /// </summary>
        public void ExitExclusive(GameObject owner)
        {
            if(owner == null) throw new System.ArgumentNullException("owner must not null.");
            if (_exclusiveOwner != owner)
            {
                for (int i = _exclusiveReservers.Count - 1; 0 <= i; --i)
                {
                    if (_exclusiveReservers[i].m_owner == owner)
                    {
                        _exclusiveReservers[i].m_callback();
                        _exclusiveReservers.RemoveAt(i);
                    }
                }
            }
            else
            {
                PassExclusiveToNextReserver();
            }
        }

        /// <summary>
        /// Takes reservers from the front and discards any whose owner is destroyed. The first live
        /// one becomes the holder and its callback runs while the mode stays on, without repeating
        /// IntoExclusive. If none is left, the holder is cleared and OutExclusive restores control,
        /// time and HUD.
        /// </summary>
        private void PassExclusiveToNextReserver()
        {
            ExclusiveReserveInfo reserver = null;
            while (0 < _exclusiveReservers.Count && reserver == null)
            {
                reserver = _exclusiveReservers[0];
                _exclusiveReservers.RemoveAt(0);
                if (reserver.m_owner == null) reserver = null;
            }
            if (reserver != null)
            {
                _exclusiveOwner = reserver.m_owner;
                reserver.m_callback();
            }
            else
            {
                _exclusiveOwner = null;
                OutExclusive();
            }
        }

        /// <summary>
        /// Each object can hold at most one pause, so repeated calls from the same object add
        /// nothing, and null is ignored. ResumeSystemTime releases that pause only for an object
        /// that holds one.
        /// </summary>
        public void PauseSystemTime(GameObject sendor)
        {
            if (sendor != null)
            {
                if (!_systemTimeStoppers.Contains(sendor))
                {
                    _systemTimeStoppers.Add(sendor);
                    TimeManager.SystemTime.Pause();
                }
            }
        }

        public void ResumeSystemTime(GameObject sendor)
        {
            if (sendor != null)
            {
                if (_systemTimeStoppers.Contains(sendor))
                {
                    _systemTimeStoppers.Remove(sendor);
                    TimeManager.SystemTime.Resume();
                }
            }
        }
    }
}
