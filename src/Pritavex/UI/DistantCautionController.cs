/*
 * Shows and hides the distance warning panel with localized text, and lets several callers hide it
 * at once through a request count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.UI.MainMenu;
using Pritavex.Core;

namespace Pritavex.UI {
    /// <summary>
    /// 警告文表示・非表示コントローラ
    /// </summary>
	public class DistantCautionController : Singleton<DistantCautionController> {
        [Header("警告オブジェクト")]
        [SerializeField] private GameObject _cautionPanel;

        [Header("警告文字列")]
        [SerializeField] private TextMeshProUGUI _cautionText;
		[SerializeField] private UiCameraController _uiCamera;

		// 非表示リクエストの数
		private int _hideRequestCount = 0;

        /// <summary>
        /// 遠距離警告の表示
        /// </summary>
	    public void Open()
        {
            _cautionText.text = TextUtils.GetMessage("ui_popup_Distant");
            _cautionPanel.SetActive(true);
        }

        /// <summary>
        /// 遠距離警告の非表示
        /// </summary>
        public void Close()
        {
            _cautionPanel.SetActive(false);
        }

        /// <summary>
        /// 警告文をアクティブにしているか
        /// </summary>
        public bool IsOpen()
        {
            bool flag = false;
            if ( _cautionPanel.activeSelf) {
                flag = true;
            }

            return flag;
        }

		/// <summary>
		/// 警告文を非表示にするリクエスト
		/// </summary>
		public void RequestHide()
		{
			// Each request increments the count and hides the panel, but Open still shows the
			// panel regardless of the count.
			_hideRequestCount++;
			if( _hideRequestCount > 0)
			{
				SetVisible( false);
			}
		}

		/// <summary>
		/// 警告文を非表示にするリクエストをとりやめる
		/// </summary>
		public void ReleaseHide()
		{
			// The panel reappears only when the count falls to zero, so two requests need two
			// releases. An extra release resets the count to zero and shows the panel, even if
			// Close had hidden it before the first request.
			_hideRequestCount--;
			if( _hideRequestCount <= 0)
			{
				_hideRequestCount = 0;
				SetVisible( true);
			}
		}

		/// <summary>
		/// 表示設定
		/// </summary>
		public void SetVisible( bool visibleFlag)
		{
			_cautionPanel.SetActive( visibleFlag);
		}
			
	}
}
