/*
 * A tab that only raises its open and close events, passing itself; all visual change is left to
 * the listeners. Awake calls Close, so every tab's close listeners run once when it loads.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
    public class MenuTab : MonoBehaviour
    {
        [Serializable]
        public class Event : UnityEvent<MenuTab> { }

        private const int SAFE_FRAME = 3;

        [SerializeField] private Event _onOpen = null;
        public Event OnOpen { get { return _onOpen; } }
        [SerializeField] private Event _onClose = null;
        public Event OnClose { get { return _onClose; } }

        private void Awake()
        {
            // 初期状態は非表示
            Close();
        }

        /// <summary>
        /// タブを開く
        /// </summary>
        public void Open()
        {
            _onOpen.Invoke(this);
        }

        /// <summary>
        /// タブを閉じる
        /// </summary>
        public void Close()
        {
            _onClose.Invoke(this);
        }
    }
}
