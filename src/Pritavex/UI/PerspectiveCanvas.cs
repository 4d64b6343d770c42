/*
 * Hides a canvas while at least one caller holds a hide request, counting the requests so that
 * nested hides and releases pair up.
 */
using UnityEngine;
using Pritavex.Core;

namespace Pritavex.UI
{
    public class PerspectiveCanvas : Singleton<PerspectiveCanvas>
    {
		[SerializeField]
		private Transform _root = null;
		[SerializeField]
        private UiCameraController _uiCameraController = null;
		[SerializeField]
		private CanvasGroup _canvasGroup = null;

		//キャンバスを隠すかどうかのリクエスト数．0以下の時は隠さない
		private int _hideRequestCount;

		public Transform Root
		{
			get {
				return _root;
			}
		}

		public UiCameraController UiCameraController
		{
			get
			{
				return _uiCameraController;
			}
		}

		/// <summary>
		/// PerspectiveCanvasを隠すようにリクエストする
		/// </summary>
		public void RequestCanvasHide()
		{
			// e.g. two requests followed by one release leave the count at 1 and the canvas
			// hidden; the second release shows it again.
			_hideRequestCount++;
			if(_hideRequestCount > 0)
			{
				SetHideCanvas(true);
			}
		}

		/// <summary>
		/// PerspectiveCanvasを隠すリクエストを解除する
		/// </summary>
		public void ReleaseCanvasHide()
		{
			_hideRequestCount--;
			if(_hideRequestCount <= 0)
			{
				// Extra releases are clamped at 0, so they cannot cancel out a later request.
				_hideRequestCount = 0;
				SetHideCanvas(false);
			}
		}

		/// <summary>
		/// Canvasの表示/非表示を指示する
		/// </summary>
		private void SetHideCanvas(bool hideFlag)
		{
			if(hideFlag)
			{
				// Hiding only sets the CanvasGroup's alpha.
				_canvasGroup.alpha = 0f;
			}
			else
			{
				_canvasGroup.alpha = 1f;
			}
		}
	}
}
