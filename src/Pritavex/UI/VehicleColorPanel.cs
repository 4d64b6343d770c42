/*
 * Represents one palette slot for a vehicle chassis. Initialize stores the optional callbacks and
 * tints the panel with the palette entry at _paletteNumber. Each action method passes
 * _paletteNumber to its callback when one was given.
 */
using Pritavex.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class VehicleColorPanel : MonoBehaviour
    {
        [Header("パレット番号")]
        [SerializeField]
        private int _paletteNumber;

        [Header("パレット適用先")]
        [SerializeField]
        private Image _colorPanel;

        public delegate void Callback(int id);

        // Decideコールバック
        private Callback _decideCallBack;
        private Callback _focusCallBack;
        private Callback _decideCallBackYButton;
        private Callback _undoCallBack;

        public void Initialize(string vehicleChassisID, Callback callback = null, Callback callbackY = null, Callback undoCallback = null, Callback focusCallback = null)
        {
            // コールバックを登録
            _decideCallBack = callback;
            _decideCallBackYButton = callbackY;
            _focusCallBack = focusCallback;
            _undoCallBack = undoCallback;

            // パレットカラー取得
            var palette = MasterManager.Instance.ColorPalette.Find(vehicleChassisID).ColorInfos[_paletteNumber];

            // 色を適用
            if (_colorPanel != null)
            {
                // Palette components run from 0 to 255 and are scaled to Color's 0 to 1 range. For
                // example, R 255, G 128, B 0 gives about (1, 0.502, 0), and alpha defaults to 1.
                _colorPanel.color = new Color(palette.UiColorR / 255f, palette.UiColorG / 255f, palette.UiColorB / 255f);
            }
        }

        public void Decide(){
            if( _decideCallBack != null ){
                _decideCallBack(_paletteNumber);
            }
        }

        public void Focus(){
            if( _focusCallBack != null ){
                _focusCallBack(_paletteNumber);
            }

        }
        public void Cancel(){

        }

    // カラー決定適用を反映
        public void DecideYButton(){
            // Calls the callback passed as callbackY, which is separate from the one Decide calls.
            if( _decideCallBackYButton != null ){
                _decideCallBackYButton(_paletteNumber);
            }
                
        }
    // カラー決定適用の取消
		public void Undo(){
			// Undo reports the same palette number and leaves it to the caller to revert whatever
			// it applied.
			if (_undoCallBack != null) {
				_undoCallBack(_paletteNumber);
			}
		}

    }
}
