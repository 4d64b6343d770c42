/*
 * Drives a single-use modal dialog in three looks: an OK box, a yes/no box, and caution variants
 * of each. Every public Open method first sets which buttons or backgrounds are visible, then goes
 * through the shared Open. Open activates the object, stores the two callbacks, links the yes/no
 * cursor targets and writes the message. Decide or Cancel runs its stored callback, hides the
 * object and destroys it through Close, so a dialog instance is shown at most once. ForceClose
 * takes the same Close path without running any callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// 汎用ダイアログ
    /// </summary>
    public class CommonDialog : MonoBehaviour
    {
        // ダイアログの種類
        public enum DialogType
        {
            OK,
            YES_NO,
            CLOSE
        }

        /// <summary>
        /// Parameterless callback run when the dialog is confirmed or cancelled.
        /// </summary>
        public delegate void Callback();

        [SerializeField]
        [Header("メッセージ用文字列")]
        private TextMeshProUGUI _messageText;

        [SerializeField]
        [Header("メッセージ用文字列サブ")]
        private TextMeshProUGUI _messageTextSub;

        /// <summary>
        /// Cursor target for the dialog body; OpenOK moves the cursor here because the yes/no
        /// buttons are hidden in that mode.
        /// </summary>
        [SerializeField]
        [Header("ターゲットダイヤログ自体")]
        private MenuCursorTarget _menuCursorTargetDialog;

        [SerializeField]
        [Header("ターゲットYES")]
        private MenuCursorTarget _menuCursorTargetYes;

        [SerializeField]
        [Header("ターゲットNO")]
        private MenuCursorTarget _menuCursorTargetNo;

        [SerializeField]
        [Header("YESオブジェクトアクティブ")]
        private GameObject _yesActiveObject;

        [SerializeField]
        [Header("YESオブジェクト")]
        private GameObject _yesObject;

        [SerializeField]
        [Header("NOオブジェクトアクティブ")]
        private GameObject _noActiveObject;

        [SerializeField]
        [Header("NOオブジェクト")]
        private GameObject _noObject;

        [SerializeField]
        [Header("YesNo通常背景")]
        private Image _imageYesNoNormal = null;

        [SerializeField]
        [Header("YesNo警告背景")]
        private Image _imageYesNoCaution = null;

        [SerializeField]
        [Header("YesNo親オブジェクト")]
        private GameObject _yesNoRootObject = null;

        [SerializeField]
        [Header("警告親オブジェクト")]
        private GameObject _cautionRootObject = null;

        [SerializeField]
        [Header("警告メッセージ")]
        private TextMeshProUGUI _messageTextCaution = null;


        /// <summary>
        /// True from Open until Close; IsOpenDialog reports it.
        /// </summary>
        bool _openFlag = false;
        bool _yesFlag = false;
        /// <summary>
        /// A null callback makes the matching Decide or Cancel do nothing, which leaves the dialog
        /// open.
        /// </summary>
        CommonDialog.Callback _yesCallback = null;
        CommonDialog.Callback _noCallback = null;

        // ダイアログのOpen処理(OK用)
        public void OpenOK(string titleText, string messageText, Callback noCallback)
        {
            _yesObject.SetActive(false);
            _noObject.SetActive(false);

            // The same callback is passed as both yes and no, so confirming and cancelling an OK
            // dialog behave identically.
            Open(DialogType.OK, titleText, messageText, noCallback, noCallback);

            Singleton<MenuCursor>.Instance.Move(_menuCursorTargetDialog); // プレフォーカスが戦闘不能になったときようのブレ補正
        }

        // ダイアログのOpen処理(YesNo用)
        public void OpenYesNo(string titleText, string messageText, Callback yesCallback, Callback noCallback)
        {
            _yesObject.SetActive(true);
            _noObject.SetActive(true);

            Open(DialogType.YES_NO, titleText, messageText, yesCallback, noCallback);

            // A yes/no dialog opens with the cursor on No, so an immediate confirm chooses No.
            Singleton<MenuCursor>.Instance.Move(_menuCursorTargetNo); // プレフォーカスが戦闘不能になったときようのブレ補正
        }

        public void OpenCaution(string titleText, string messageText, Callback noCallback)
        {
            _yesNoRootObject.SetActive(false);
            _cautionRootObject.SetActive(true);
            // Redirects the message field to the caution text, so Open writes the message there;
            // the swap lasts for the life of this instance, which ends at Close.
            _messageText = _messageTextCaution;
            // Reuses OpenOK, so the caution dialog also hides the yes/no buttons and uses one
            // callback for both actions.
            OpenOK(titleText, messageText, noCallback);
        }

        public void OpenCautionYesNo(string titleText, string messageText, Callback yesCallback, Callback noCallback)
        {
            // Swaps the normal yes/no background for the caution one, then opens exactly as
            // OpenYesNo does.
            _imageYesNoNormal.gameObject.SetActive(false);
            _imageYesNoCaution.gameObject.SetActive(true);
            OpenYesNo(titleText, messageText, yesCallback, noCallback);
        }

        void Open(DialogType type, string titleText, string messageText, Callback yesCallback, Callback noCallback)
        {
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true); // ダイアログを消したときに次の決定を準備する

            _openFlag = true;
            _yesFlag = false;
            gameObject.SetActive(true);
            _yesCallback = yesCallback;
            _noCallback = noCallback;
            // The targets are linked in both directions so left/right cursor movement alternates
            // between the two buttons.
            _menuCursorTargetYes.Right = _menuCursorTargetNo;
            _menuCursorTargetNo.Left = _menuCursorTargetYes;
            _messageText.text = messageText;
        }

        public void Decide()
        {
            // Without a yes callback the dialog ignores Decide and stays open.
            if (_yesCallback == null) return;

            // The callback runs before the object is hidden and destroyed, so the dialog is still
            // active while it executes.
            _yesCallback();
            gameObject.SetActive(false);
            Close();
        }

        public void Cancel()
        {
            if (_noCallback == null) return;

            _noCallback();
            // Destroy only takes effect at the end of the frame, so the object is deactivated
            // first to hide it at once.
            gameObject.SetActive(false);
            Close();
        }

        public void FocusYes()
        {
            _yesActiveObject.SetActive(true);
            _noActiveObject.SetActive(false);
        }

        public void FocusNo()
        {
            _yesActiveObject.SetActive(false);
            _noActiveObject.SetActive(true);
        }

        /// <summary>
        /// ダイアログを強制的に閉じる
        /// ダイアログが残っているのにシーンチェンジしようとしたときとか用
        /// </summary>
        public void ForceClose()
        {
            // Closes without running either callback.
            Close();
        }

        void Close()
        {
            _openFlag = false;

            // Destroys the whole dialog GameObject, so the instance cannot be reopened afterwards.
            Destroy(gameObject);
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// SubMessageセッター
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        public void SetSubMessage(string message)
        {
            // The sub-message text is optional; when it is not assigned, the call has no effect.
            if (_messageTextSub != null) _messageTextSub.text = message;
        }

        /// <summary>
        /// OpenFlagゲッター
        /// </summary>
        /// <returns>ダイアログが出ているかどうか</returns>
        public bool IsOpenDialog()
        {
            return _openFlag;
        }
    }
}
