using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
    public class VehicleCautionController : Singleton<VehicleCautionController>
    {
        [Header("警告オブジェクト")]
        [SerializeField] private GameObject _cautionPanel;
        [Header("警告文字列")]
        [SerializeField] private TextMeshProUGUI _cautionText;
        [SerializeField] private UiCameraController _uiCamera;

        // 非表示のリクエスト数
        private int _hideRequestCount;

        // 隠す前に表示されていたか
        private bool _wasVisibleBeforeHide;

        /// <summary>
        /// 開
        /// </summary>
        public void Open()
        {
            // The text is looked up again on each open, so it follows the current language.
            _cautionText.text = TextUtils.GetMessage("ui_popup_Not_Runnable");
            _cautionPanel.SetActive(true);
            _wasVisibleBeforeHide = true;
        }

        /// <summary>
        /// 閉
        /// </summary>
        public void Close()
        {
            _wasVisibleBeforeHide = false;
            _cautionPanel.SetActive(false);
        }

        public bool IsOpen() {
          bool isOpen = false;
          if (_cautionPanel.activeSelf ) {
            isOpen  = true;
          }
          return isOpen;
        }

        /// <summary>
        /// 隠すリクエスト
        /// </summary>
        public void RequestHide()
        {
            _hideRequestCount++;
            if (_hideRequestCount == 1)
            {
                _wasVisibleBeforeHide = _cautionPanel.activeSelf;
            }
            // This is always true after the increment, so every request hides the panel.
            if (_hideRequestCount > 0)
            {
                SetVisible(false);
            }
        }

        /// <summary>
        /// 隠したリクエストを解除
        /// </summary>
        public void ReleaseHide()
        {
            _hideRequestCount--;
            if (_hideRequestCount <= 0)
            {
                // The count is clamped at zero so an extra release cannot push it negative.
                // Releasing shows the panel only if it was open and not closed in the meantime.
                _hideRequestCount = 0;
                SetVisible(_wasVisibleBeforeHide);
            }
        }

        /// <summary>
        /// UIを表示 or 非表示
        /// </summary>
        public void SetVisible(bool visibleFlag)
        {
            _cautionPanel.SetActive(visibleFlag);
        }
    }
}
