/*
 * Shows a one- or two-choice popup of item names and reports which item ID the player picks. Open
 * stores three callbacks and the two IDs, links the menu cursor targets and moves the cursor to
 * the upper entry. DecideUp, DecideDown and Cancel then call the matching callback and hide the
 * object, while FocusUp and FocusDown only swap which highlight object is shown. Open must run
 * before any decide or cancel call, since those calls read the state that Open stores.
 */
using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    public class PopUpMaterials : MonoBehaviour
    {
        [SerializeField] [Header("上メッセージ用文字列")]
        private TextMeshProUGUI _messageTextUp;

        [SerializeField] [Header("上メッセージ用文字列アクティブ")]
        private TextMeshProUGUI _messageTextUpActive;

        [SerializeField] [Header("下メッセージ用文字列")]
        private TextMeshProUGUI _messageTextDown;

        [SerializeField] [Header("下メッセージ用文字列アクティブ")]
        private TextMeshProUGUI _messageTextDownActive;

        [SerializeField] [Header("ターゲット上")]
        private MenuCursorTarget _menuCursorTargetUp;

        [SerializeField] [Header("ターゲット下")]
        private MenuCursorTarget _menuCursorTargetDown;

        [SerializeField] [Header("上オブジェクトアクティブ")]
        private GameObject _upActiveObject;

        [SerializeField] [Header("上オブジェクト")]
        private GameObject _upObject;

        [SerializeField] [Header("下オブジェクトアクティブ")]
        private GameObject _downActiveObject;

        [SerializeField] [Header("下オブジェクト")]
        private GameObject _downObject;

        /// <summary>
        /// Set by Open and cleared by Close; IsOpenDialog reports it so callers can tell whether
        /// the popup is showing.
        /// </summary>
        private bool _openFlag;

        private string _upItemID = "";
        private string _downItemID = "";

        private Callback _upCallback;
        private Callback _downCallback;
        private Callback _cancelCallback;

        /// <summary>
        /// ダイアログを開きます
        /// </summary>
        /// <param name="upID">上メッセージ用IDとアイテムID</param>
        /// <param name="downID">下メッセージ用IDとアイテムID</param>
        /// <param name="upCallback">上選択時</param>
        /// <param name="downCallback">下選択時</param>
        /// <param name="cancelCallback">カンセル時</param>
        public void Open(string upID, string downID, Callback upCallback, Callback downCallback, Callback cancelCallback)
        {
            _openFlag = true;          
            gameObject.SetActive(true);
            _upCallback = upCallback;
            _downCallback = downCallback;
            _cancelCallback = cancelCallback;
            // An empty downID means a single-choice popup. With two entries each target points to
            // the other in both directions, so pressing up or down on either entry toggles between
            // them.
            if (downID != "")
            {
                _menuCursorTargetUp.Down = _menuCursorTargetDown;
                _menuCursorTargetUp.Up = _menuCursorTargetDown;
                _menuCursorTargetDown.Down = _menuCursorTargetUp;
                _menuCursorTargetDown.Up = _menuCursorTargetUp;
                _menuCursorTargetUp.gameObject.SetActive(true);
                // The plain and active texts get the same name; FocusUp and FocusDown decide which
                // variant is visible through the active objects.
                _messageTextUp.text = UiUtils.GetItemName(upID);
                _messageTextUpActive.text = UiUtils.GetItemName(upID);
                _menuCursorTargetDown.gameObject.SetActive(true);
                _messageTextDown.text = UiUtils.GetItemName(downID);
                _messageTextDownActive.text = UiUtils.GetItemName(downID);
            }
            else
            {
                // With one entry the upper target links to itself, so up and down keep the cursor
                // in place, and the lower target is hidden with its texts blanked.
                _menuCursorTargetUp.Up = _menuCursorTargetUp;
                _menuCursorTargetUp.Down = _menuCursorTargetUp;
                _menuCursorTargetUp.gameObject.SetActive(true);
                _messageTextUp.text = UiUtils.GetItemName(upID);
                _messageTextUpActive.text = UiUtils.GetItemName(upID);
                _menuCursorTargetDown.gameObject.SetActive(false);
                _messageTextDown.text = "";
                _messageTextDownActive.text = "";
            }

            _upItemID = upID;
            _downItemID = downID;
            // The cursor starts on the upper entry in both layouts.
            MenuCursor.Instance.Move(_menuCursorTargetUp);
        }

        /// <summary>
        /// 上を決定したとき
        /// </summary>
        public void DecideUp()
        {
            // Without a callback the press is ignored and the popup stays open.
            if (_upCallback == null)
            {
                return;
            }
            // The callback runs before Close, so during the callback the popup is still active and
            // IsOpenDialog still returns true.
            _upCallback(_upItemID);
            Close();
        }

        /// <summary>
        /// 下を決定したとき
        /// </summary>
        public void DecideDown()
        {
            if (_downCallback == null)
            {
                return;
            }
            if (_downItemID == null)
            {
                return;
            }
            _downCallback(_downItemID);
            Close();
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public void Cancel()
        {
            if (_cancelCallback == null)
            {
                return;
            }
            // Cancel reports an empty string in place of an item ID.
            _cancelCallback("");
            Close();
        }

        /// <summary>
        /// 上を選択アクティブ
        /// </summary>
        public void FocusUp()
        {
            // Only the active variants are toggled; the plain objects keep their state.
            _upActiveObject.SetActive(true);
            _downActiveObject.SetActive(false);
        }

        /// <summary>
        /// 下を選択アクティブ
        /// </summary>
        public void FocusDown()
        {
            _upActiveObject.SetActive(false);
            _downActiveObject.SetActive(true);
        }

        /// <summary>
        /// Hides the popup without calling any callback.
        /// </summary>
        public void ForceClose()
        {
            Close();
        }

        private void Close()
        {
            // Only the flag and the active state change; the stored callbacks and IDs remain until
            // the next Open replaces them.
            _openFlag = false;            
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
        }

        public bool IsOpenDialog()
        {
            return _openFlag;
        }

        /// <summary>
        /// Shared signature for all three callbacks; the argument is the chosen item ID, or an
        /// empty string on cancel.
        /// </summary>
        public delegate void Callback(string itemID);
    }

}
