/*
 * Runs a popup where the player picks a quantity between 1 and a maximum and sees the running
 * total price. OpenShopCount resets the count to 1, stores the price, limit and completion
 * callback, blocks left/right tab input and plays the in animation. The four directional handlers
 * then step the count by 1 or 10 within the limits, updating the text and the arrow animation.
 * OnDecide or OnCancel plays the out animation, after which Hide restores input and the cursor and
 * passes the count, or -1 on cancel, to the callback.
 */
using System.Collections;
using Pritavex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// 数量選択ダイアログ
    /// </summary>
    public class QuantitySelectionDialog : MonoBehaviour
    {
        /// <summary>
        /// ポップ中フラグ
        /// </summary>
        private static bool _isPopup;

        /// <summary>
        /// メニューの開閉アニメーション
        /// </summary>
        [SerializeField] protected Animator _menuInOutAnimator;

        /// <summary>
        /// オーダーカーソル
        /// </summary>
        [SerializeField] protected Animator _orderAnimator;

        /// <summary>
        /// カーソルターゲット
        /// </summary>
        [SerializeField] private MenuCursorTarget _menuCursorTargetDialog;

        /// <summary>
        /// メッセージを表示するテキスト
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textMessage;

        /// <summary>
        /// ショップの購入数
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textShopCount;

        /// <summary>
        /// ショップの値段
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textShopPrice;

        /// <summary>
        /// ショップ購入数
        /// </summary>
        private int _shopCount;

        /// <summary>
        /// ショップの値段
        /// </summary>
        private int _shopPrice;

        /// <summary>
        /// 最大選択可能数
        /// </summary>
        private int _maxSelect;

        /// <summary>
        /// 最小選択可能数
        /// </summary>
        private int _minSelect = 1;

        /// <summary>
        /// 終了時に来るコールバック
        /// </summary>
        private Callback _Callback;
        /// <summary>
        /// 商品選択
        /// </summary>
        /// <param name="messageText">文字列</param>
        /// <param name="maxSelect">最大値</param>
        /// <param name="price">値段</param>
        /// <param name="completed">コールバック</param>
        public void OpenShopCount(string messageText, int maxSelect, int price, Callback completed)
        {
            // The flag is static, so it is shared by every instance: opening any dialog before
            // Hide has cleared it throws.
            if (_isPopup)
            {
                throw new System.InvalidProgramException();
            }
            _isPopup = true;

            // Each opening starts at 1 whatever the previous result was; for example, price 150
            // shows a count of 1 and a total of 150.
            _shopCount = 1;
            _shopPrice = price;
            _maxSelect = maxSelect;
            _textShopCount.text = $"{_shopCount}";
            _textShopPrice.text = $"{_shopPrice * _shopCount}";
            _textMessage.text = messageText;
            _Callback = completed;
            // Both left/right tab actions are replaced with empty ones while the dialog is up;
            // Hide pops this entry, so the push and the pop must stay paired.
            UiTabManager.Instance.PushButtonDownLRInListener(() => { }, () => { }); // 何もしない方にしておく
            UpdateOrderAnimation();
            MenuIn();
            // Hide calls MoveBack to leave this target once the dialog closes.
            MenuCursor.Instance.MoveInto(_menuCursorTargetDialog);
        }

        /// <summary>
        /// メニューを動かす
        /// </summary>
        private void MenuIn()
        {
            _menuInOutAnimator?.SetTrigger(MenuDefines.MenuInAnimationName);
        }

        /// <summary>
        /// メニューを戻す
        /// </summary>
        private IEnumerator MenuOut(UnityAction completed)
        {
            _menuInOutAnimator?.SetTrigger(MenuDefines.MenuOutAnimationName);

            // The completed callback runs only after the coroutine resumes from these yields, not
            // in the frame the out trigger is set.
            yield return null;
            
            yield return _menuInOutAnimator.GetAnimatorTransitionInfo(0).normalizedTime < 1.0f;
            
            completed();
        }

        /// <summary>
        /// ボタンを押したときの処理
        /// </summary>
        public void OnUp_ShopCount()
        {
            // Up and down step by 10, left and right by 1. The guard skips the call, and with it
            // the sound, when the count is already at the limit. Example: with a maximum of 15, a
            // count of 8 becomes 18, which UpdateCount clamps to 15.
            if (_shopCount < _maxSelect)
            {
                UpdateCount(10);
            }
        }

        public void OnDown_ShopCount()
        {
            // Example: a count of 5 minus 10 gives -5, which UpdateCount raises to the minimum of
            // 1.
            if (_shopCount > _minSelect)
            {
                UpdateCount(-10);
            }
        }

        public void OnRight_ShopCount()
        {
            if(_shopCount < _maxSelect)
            {
                UpdateCount(1);
            }
        }

        public void OnLeft_ShopCount()
        {
            if (_shopCount > _minSelect)
            {
                UpdateCount(-1);
            }
        }


        /// <summary>
        /// 決定時の処理
        /// </summary>
        public void OnDecide()
        {
            // The current count is left as is and becomes the callback's argument.
            StartCoroutine(MenuOut(Hide));
        }

        /// <summary>
        /// キャンセルのイベント
        /// </summary>
        public void OnCancel()
        {
            // -1 lies below the minimum of 1 that the handlers keep, so the callback can tell a
            // cancel from any chosen quantity.
            _shopCount = -1;
            StartCoroutine(MenuOut(Hide));
        }

        /// <summary>
        /// ポップアップを終了する
        /// </summary>
        private void Hide()
        {
            // The flag is cleared and input restored before the callback runs, so the callback may
            // open another dialog right away.
            _isPopup = false;
            UiTabManager.Instance.PopButtonDownLRInListenerForLast();
            MenuCursor.Instance.MoveBack();
            _Callback(_shopCount);
        }

        /// <summary>
        /// 矢印アニメーションを更新
        /// </summary>
        private void UpdateOrderAnimation()
        {
            // Picks which arrows show. Both show when the count can move either way, plus only at
            // the minimum, and minus only at the maximum. None show when neither move is possible,
            // for example when the maximum is 1.
            if (_shopCount < _maxSelect && _shopCount > _minSelect)
            {
                _orderAnimator.Play("IB_OrderCursor_IdleAll");
            }
            else if (_shopCount < _maxSelect)
            {
                _orderAnimator.Play("IB_OrderCursor_IdlePlus");
            }
            else if (_shopCount > _minSelect)
            {
                _orderAnimator.Play("IB_OrderCursor_IdleMinus");
            }
            else
            {
                _orderAnimator.Play("IB_OrderCursor_IdleNone");
            }
        }

        /// <summary>
        /// 個数を変更する
        /// </summary>
        private void UpdateCount(int value)
        {
            // The sound plays before clamping, so a step that is cut short at the limit still
            // sounds.
            AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
            _shopCount += value;
            // Clamping keeps the count within the minimum and the maximum even for steps of 10.
            if (_shopCount > _maxSelect)
            {
                _shopCount = _maxSelect;
            }

            if (_shopCount < _minSelect)
            {                
                _shopCount = _minSelect;
            }
            _textShopCount.text = $"{_shopCount}";
            // The total is recomputed from the unit price on each change; for example, a count of
            // 3 at 150 shows 450.
            _textShopPrice.text = $"{_shopPrice * _shopCount}";
            UpdateOrderAnimation();
        }

        /// <summary>
        /// Receives the chosen quantity, or -1 when cancelled.
        /// </summary>
        public delegate void Callback(int num);
    }
}
