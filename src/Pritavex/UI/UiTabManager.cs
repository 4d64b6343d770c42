/*
 * A singleton that sends the tab-previous and tab-next buttons to the listener pair pushed most
 * recently. Nested screens can take over tab switching and hand it back by popping. It also counts
 * hide requests and exposes the count without acting on it here.
 */
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.UI.MainMenu;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
    //タブを切り替えるためのクラス
    public class UiTabManager : Singleton<UiTabManager>
    {
        /// <summary>
        /// Listeners are pushed and popped in pairs, so both stacks stay the same depth.
        /// </summary>
        private Stack<UnityAction> _onButtonDownL = new Stack<UnityAction>();
        private Stack<UnityAction> _onButtonDownR = new Stack<UnityAction>();
        //UIタブを隠すためのカウントリクエスト数
        private int _hideRequestCount=0;
        public int HideRequestCount{
            get{
                return _hideRequestCount;
            }
        }
        private void Start()
        {
            Init();
        }

        private void Init()
        {
            _hideRequestCount =0;
        }

        //状態遷移に合わせて、RBLBの押下状態を登録する
        public void PushButtonDownLRInListener(UnityAction listenerL, UnityAction listenerR)
        {
            _onButtonDownL.Push(listenerL);
            _onButtonDownR.Push(listenerR);
        }

        public void PopButtonDownLRInListenerForLast(){
            // Stack.Pop throws on an empty stack, so each call must follow a matching push.
            _onButtonDownL.Pop();
            _onButtonDownR.Pop();
        }
        //UIタブを隠すカウントリクエスト
        public void RequestHideTab()
        {
            _hideRequestCount++;
        }

        //UIタブを隠すカウントリクエスト解除
        public void ReleasetHideTab()
        {
            _hideRequestCount--;
        }
        
        private void Update()
        {
            //メニューカーソルの入力ロック中は実行しない（RBLBキーによるタブ切り替えを抑止）
            if (MenuCursor.Instance.IsUserInputLocked) return;

            // Only the top pair acts, and previous wins if both buttons go down in the same frame.
            if (_onButtonDownL.Count > 0 && _onButtonDownR.Count > 0)
            {
                if (Input.GetButtonDown(MenuDefines.TabPrevKeyName))
                {
                    _onButtonDownL.Peek().Invoke();
                }
                else if (Input.GetButtonDown(MenuDefines.TabNextKeyName))
                {
                    _onButtonDownR.Peek().Invoke();
                }
            }

        }
    }
}
