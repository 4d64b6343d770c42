/*
 * Lets a weapon break an object. A trigger contact from a collider tagged Weapon marks the object
 * broken and disables its own collider, so later hits raise no more trigger events. It then
 * invokes the OnBreak listeners and, unless _sendMyself is set, runs the configured FSM event
 * through the event script engine. Subclasses can read the identity and the broken state, and any
 * override of Awake must call the base to keep the components cached.
 */
using Pritavex.Core;
using Pritavex.ScriptEngine;
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    [RequireComponent(typeof(IdentifiedObject))]
    [RequireComponent(typeof(Collider))]
    [DisallowMultipleComponent]
    public class BreakableTarget : MonoBehaviour
    {
        [SerializeField] bool _sendMyself;

        [Header("Listener"), SerializeField]
        BreakEvent _onBreak;

        // 破られたIdentifiedObject
        IdentifiedObject _identity;
        protected IdentifiedObject Identity { get { return _identity; } }

        Collider _collider;

        bool _broken;
        protected bool IsBroken { get { return _broken; } }

        [Serializable]
        public class BreakEvent : UnityEvent { }
        
        [Header("Script"), SerializeField]
        string _fsmEvent = "INTERACT";

        public BreakEvent OnBreak
        {
            get
            {
                return _onBreak;
            }
        }


        protected virtual void Awake()
        {
            _identity = GetComponent<IdentifiedObject>();
            _collider = GetComponent<Collider>();
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Weapon"))
            {
                // The broken state is set before Break, so OnBreak listeners already see IsBroken
                // as true.
                _broken = true;
                _collider.enabled = false;
                Break();
            }
        }

        void Break()
        {
            _onBreak.Invoke();

            if (!_sendMyself)
            {
                CallEventScripts();
            }
        }
        public void CallEventScripts()
        {
            Singleton<EventScriptEngine>.Instance.Call(gameObject, _fsmEvent);
        }
    }
}
