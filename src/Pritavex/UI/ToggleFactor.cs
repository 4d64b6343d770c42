/*
 * Drives one entry of a toggle list. It shows one label in two text components and a pair of focus
 * and defocus sprites, and swaps their visibility on focus, defocus and decide. It forwards left,
 * right, decide, cancel and focus input to callbacks, passing the entry's ID. Initialize sets the
 * ID, text and sprites, but input reaches nobody until SetCallBack is called, because each
 * callback is invoked with ?. and is skipped while unset. Until Initialize runs, callbacks receive
 * -1.
 */
using Pritavex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class ToggleFactor : MonoBehaviour
    {
        // Objects
        [SerializeField] private GameObject _forcusObject;
        // UI
        [SerializeField] private Image _imageIconFocus;
        [SerializeField] private Image _imageIconDefocus;
        [SerializeField] private TextMeshProUGUI _textIconFocus;
        [SerializeField] private TextMeshProUGUI _textIconDefocus;

        // Factor ID
        private int _factorID = -1;
        // Callback
        private CallbackID _callBackLeft;
        private CallbackID _callBackRight;
        private CallbackID _callBackCancel;
        private CallbackID _callBackDecide;
        private CallbackID _callBackFocus;

        /// <summary>
        /// UIのタイプ
        /// </summary>
        public enum IconType
        {
            /// <summary>
            /// ToggleListController uses these integer values as indices into its sprite arrays, so
            /// QUEST picks element 0 and TANK element 3.
            /// </summary>
            QUEST = 0,
            TRAVEL = 1,
            HUMAN = 2,
            TANK = 3,
        }

        /// <summary>
        /// コールバックデリゲート
        /// </summary>
        public delegate void Callback();
        public delegate void CallbackID(int id);

        /// <summary>
        /// ファクターを初期化を行う
        /// </summary>
        public void Initialize(int id, IconType type, string text, Sprite defocusSprite, Sprite focusSprite)
        {
            _factorID = id;
            // The same text goes to both the focus and defocus labels, so the entry reads the same
            // whichever one is visible.
            _textIconFocus.text = text;
            _textIconDefocus.text = text;

            SetSprite(defocusSprite, focusSprite);
        }

        /// <summary>
        /// ファクターのIDを設定する
        /// </summary>
        public void SetID(int id)
        {
        }

        /// <summary>
        /// 各コールバックを設定する
        /// </summary>
        public void SetCallBack(CallbackID left, CallbackID right, CallbackID dicide, CallbackID cancel, CallbackID focus)
        {
            _callBackLeft = left;
            _callBackRight = right;
            _callBackDecide = dicide;
            _callBackCancel = cancel;
            _callBackFocus = focus;
        }

        /// <summary>
        /// 設定したスプライトを当てる
        /// </summary>
        public void SetSprite(Sprite defocusSprite, Sprite focusSprite)
        {
            _imageIconDefocus.sprite = defocusSprite;
            _imageIconFocus.sprite = focusSprite;
        }

        /// <summary>
        /// onFocus値を強制設定する
        /// </summary>
        public void ForceSelect(bool flag)
        {
            // Passing true shows the focus object and hides the defocus label, like OnFocus but
            // without calling the focus callback. Passing false hides only the focus object and
            // leaves the defocus label as it was.
            _forcusObject.SetActive(flag);
            if (flag) _textIconDefocus.gameObject.SetActive(false);
        }

        /// <summary>
        /// フォーカスが当たったら
        /// </summary>
        public void OnFocus()
        {
            _forcusObject.SetActive(true);
            _textIconDefocus.gameObject.SetActive(false);

            // Reports focus with this entry's ID. ToggleListController's handler ignores a repeat
            // of the last focused ID.
            _callBackFocus?.Invoke(_factorID);
        }

        /// <summary>
        /// フォーカスが外れたら
        /// </summary>
        public void OnDeFocus()
        {
            // Reverses OnFocus's visuals. No callback is invoked on defocus.
            _forcusObject.SetActive(false);
            _textIconDefocus.gameObject.SetActive(true);
        }

        /// <summary>
        /// 上
        /// </summary>
        public void OnUp()
        {
        }

        /// <summary>
        /// 下
        /// </summary>
        public void OnDown()
        {
        }

        /// <summary>
        /// 左
        /// </summary>
        public void OnLeft()
        {
            _callBackLeft?.Invoke(_factorID);
        }

        /// <summary>
        /// 右
        /// </summary>
        public void OnRight()
        {
            _callBackRight?.Invoke(_factorID);
        }

        /// <summary>
        /// 決定
        /// </summary>
        public void OnDecide()
        {
            // Applies the same highlight as OnFocus, so a decided entry stays visibly selected,
            // then reports the ID through the decide callback instead of the focus callback.
            _forcusObject.SetActive(true);
            _textIconDefocus.gameObject.SetActive(false);

            _callBackDecide?.Invoke(_factorID);
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public void OnCancel()
        {
            _callBackCancel?.Invoke(_factorID);
        }
    }
}
