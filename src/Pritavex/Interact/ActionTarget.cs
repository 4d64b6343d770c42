/*
 * Lets an existing object react to an interaction call. Action(caller) first notifies the OnAction
 * listeners with the caller. Unless _sendMyself is set, it then asks the shared event script
 * engine to run the configured FSM event for this object. Both steps are skipped while
 * Interactable is false. HideCursor lets another component override the serialized flag through a
 * delegate, and Start disables any PlayMakerFSM on the same object.
 */
using Pritavex.Core;
using Pritavex.ScriptEngine;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    /// <summary>
    /// 既存の物体に後から動作を追加するコンポーネント。<br/>
    /// Interactableがセットされることでインタラクティブになる。
    /// </summary>
    [DisallowMultipleComponent]
    [SelectionBase]
    public class ActionTarget : MonoBehaviour
    {
        [SerializeField] bool _hideCursor;
        [SerializeField] bool _sendMyself;
        [SerializeField] bool _interactable = true;
        
        [Header("Listener"), SerializeField]
        ActionEvent _onAction;

        [Serializable]
        public class ActionEvent : UnityEvent<GameObject> { }

        [Header("Script"), SerializeField]
        string _fsmEvent = "INTERACT";



        /// <summary>
        /// Interactableフラグを設定・取得
        /// </summary>
        public bool Interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>
        /// Actionイベントを取得
        /// </summary>
        public ActionEvent OnAction
        {
            get
            {
                // The event is created on first access, so callers that add listeners never
                // receive null when none was serialized.
                if (_onAction == null)
                {
                    _onAction = new ActionEvent();
                }
                return _onAction;
            }
        }
        
        /// <summary>
        /// カーソルを非表示にするかどうか
        /// </summary>
        public bool HideCursor
        {
            get
            {
                // A delegate assigned by another component, as MapObject does, takes precedence
                // over the serialized flag.
                if (CustomHideCursorFunc != null)
                {
                    return CustomHideCursorFunc();
                }
                else
                {
                    return _hideCursor;
                }
            }
        }
        /// <summary>
        /// Leave this null to use the inspector value. A non-null delegate is evaluated every time
        /// HideCursor is read.
        /// </summary>
        public Func<bool> CustomHideCursorFunc;

        void Start()
        {
            //Playmaker判定コンポーネントが有る場合は無効にする
            var playmaker = GetComponent<PlayMakerFSM>();
            if (playmaker != null)
            {
                playmaker.enabled = false;
            }
        }

        bool CheckLayerError() { return gameObject.layer != LayerMask.NameToLayer("ActionTarget"); }

        /// <summary>
        /// インタラクション発生
        /// </summary>
        /// <param name="caller">発生元のゲームオブジェクト</param>
        public void Action(GameObject caller)
        {
            if (Interactable)
            {
                OnAction?.Invoke(caller);

                // _sendMyself skips only the script call; listeners still run and can call
                // CallEventScripts themselves.
                if (!_sendMyself)
                {
                    CallEventScripts();
                }
            }
        }
        public void CallEventScripts()
        {
            // Runs _fsmEvent, which defaults to INTERACT, with this object as the target.
            Singleton<EventScriptEngine>.Instance.Call(gameObject, _fsmEvent);
        }
    }
}
