/*
 * Base for objects that start an event script on contact. OnContact checks a set of gates, invokes
 * the interact listeners, disables every contactable through a shared static counter and calls the
 * named script. The script's completion callback reports the result and re-enables them.
 * Subclasses decide which physics events call OnContact and OnExit.
 */
using UnityEngine;
using UnityEngine.Events;
using Garvaren.ScriptEngine;
using Garvaren.Core;




namespace Garvaren.Interact {

    [DisallowMultipleComponent]
    [SelectionBase]
    [RequireComponent(typeof(Collider))]
    public abstract class ContactableBase : MonoBehaviour {

        [System.Serializable] public class ScriptCallbackEvent : UnityEvent<object> { }

        /// <summary>
        /// Shared by all instances and nested: two DisableAll calls need two EnableAll calls before
        /// contacts work again.
        /// </summary>
        private static int _disableCount;

        [SerializeField]
        private bool _interactable = true;

        [HeaderAttribute("Script")]
        [SerializeField]
        private string _scriptName;

        [HeaderAttribute("Listener")]
        [SerializeField]
        private UnityEvent _onInteract;

        [SerializeField]
        private ScriptCallbackEvent _onScriptCallback;




        private Collider _collider;
        private int _lastContact;
        private bool _lockedToExit;

        public static bool IsDisableAll { get { return _disableCount > 0; } }

        public static void DisableAll() { _disableCount++; }
        public static void EnableAll() { _disableCount--; }

        public bool Interactable {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public UnityEvent OnInteractEnter {
            get { return _onInteract; }
        }

        public ScriptCallbackEvent OnScriptCallback {
            get { return _onScriptCallback; }
        }

        public Collider BaseCollider {
            get { return _collider; }
        }




        #region MonoBehaviour functions

        protected virtual void Awake() {
            _collider = GetComponent<Collider>();
        }


        /// <summary>
        /// A PlayMakerFSM on the same object is disabled at start.
        /// </summary>
        void Start() {
            
            var fsm = this.GetComponent<PlayMakerFSM>();
            if(fsm != null)
                fsm.enabled = false;
        }

        protected void OnContact(GameObject other) {

            // The frame check stops several contacts in one frame from starting the script twice.
            if(!IsDisableAll &&
                Interactable && 
                !_lockedToExit && 
                _lastContact != Time.frameCount &&
                !ScriptEngine.EventScriptEngine.IsInExclusiveMode &&
                !TimeManager.SystemTime.IsStopped) {

                _lastContact = Time.frameCount;

                _onInteract.Invoke();

                // Disabled before the call, so every other contactable ignores contacts until the
                // script's callback runs EnableAll.
                DisableAll();
                ScriptEngine.EventScriptEngine.Call(
                    _scriptName, 
                    delegate(int luaResult) {
                        _onScriptCallback.Invoke(luaResult);
                        EnableAll();
                    });
                
            }
        }

        protected void OnExit(GameObject other) {
            // Clears a lock set by LockToExit once the contacting object leaves.
            _lockedToExit = false;
        }

        protected void LockToExit() {
            _lockedToExit = true;
        }

        #endregion // MonoBehaviour functions
    }






}
