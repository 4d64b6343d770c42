/*
 * Base for components that run an event script when the player character touches them. OnContact
 * rejects other objects and blocked states, then fires the OnInteractEnter listeners. It raises a
 * global disable count for as long as the script runs and hands the script's integer result to
 * OnScriptCallback before lowering the count again. Subclasses feed OnContact and OnExit from
 * their own physics callbacks. They may call LockToExit to ignore contact until the player leaves.
 */
using Pritavex.Core;
using Pritavex.ScriptEngine;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    /// <summary>
    /// 触れたりすれ違ったりしたとき反応するコンポーネント。<br/>
    /// 実際はキャラクターが接触したときのみ反応する。
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [DisallowMultipleComponent]
    [SelectionBase]
    public abstract class ContactableBase : MonoBehaviour
    {
        [SerializeField] bool _interactable = true;

        /// <summary>
        /// Shared by every instance: while it is above zero, no contactable reacts. Calls must be
        /// paired, so two DisableAll calls need two EnableAll calls before contact resumes.
        /// </summary>
        static int _disableCount;
        
        [Header("Listener"), SerializeField]
        UnityEvent _onInteract; 
        [SerializeField]
        ScriptCallbackEvent _onScriptCallback;

        [Serializable]
        public class ScriptCallbackEvent : UnityEvent<object> { }

        [Header("Script"), SerializeField]
        string _fsmEvent = "INTERACT";

        Collider _collider;

        int _lastContact;
        bool _lockedToExit;

        /// <summary>
        /// 全体に対するコンタクトの無効化がされているかどうか
        /// </summary>
        public static bool IsDisableAll { get { return _disableCount > 0; } }

        /// <summary>
        /// 全体に対するコンタクトの無効化。EnableAllでカウントが戻るまで続く。
        /// </summary>
        public static void DisableAll() { _disableCount++; }

        /// <summary>
        /// 全体に対するコンタクトの無効化を元に戻す
        /// </summary>
        public static void EnableAll() { _disableCount--; }

        /// <summary>
        /// Interactableフラグを設定・取得
        /// </summary>
        public bool Interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>
        /// 初回接触時のイベント
        /// </summary>
        public UnityEvent OnInteractEnter { get { return _onInteract; } }

        /// <summary>
        /// Luaスクリプトのコールバックイベント
        /// </summary>
        public ScriptCallbackEvent OnScriptCallback { get { return _onScriptCallback; } }

        /// <summary>
        /// Colliderコンポーネントの再取得を避けるため
        /// </summary>
        public Collider BaseCollider { get { return _collider; } }

        protected virtual void Awake()
        {
            _collider = GetComponent<Collider>();
        }
        void Start()
        {
            //Playmaker判定コンポーネントが有る場合は無効にする
            var playmaker = GetComponent<PlayMakerFSM>();
            if (playmaker != null)
            {
                playmaker.enabled = false;
            }
        }

        protected void OnContact(GameObject other)
        {
            if (IsDisableAll) return;
            if (!Interactable || _lockedToExit) return;
            // Prevents enter and stay callbacks in the same frame from firing twice.
            if (_lastContact == Time.frameCount) return;
            if (Singleton<EventScriptEngine>.Instance.IsInExclusiveMode || TimeManager.SystemTime.IsStopped) return;
            // Only the player's own transform passes this check; any other touching object is
            // ignored.
            if (Singleton<GameManager>.Instance.GetPlayerTransform(false) != other.transform) return;

            _lastContact = Time.frameCount;
            _onInteract.Invoke();
            // The count is raised before the script starts and lowered in its completion callback,
            // so no contactable, this one included, fires while the script runs.
            ContactableBase.DisableAll();

            // Luaスクリプトを動かす
            Singleton<EventScriptEngine>.Instance.Call(gameObject, _fsmEvent, (int luaResult) =>
                {
                    _onScriptCallback.Invoke(luaResult);
                    ContactableBase.EnableAll();
                });
        }
        protected void OnExit(GameObject other)
        {
            // Any exiting object clears the lock, because other is not checked.
            _lockedToExit = false;
        }
        protected void LockToExit()
        {
            _lockedToExit = true;
        }
    }
}
