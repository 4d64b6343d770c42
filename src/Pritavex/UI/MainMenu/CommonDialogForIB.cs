/*
 * Extends the common dialog with a price display. OpenOK and OpenYesNo hide the price panel before
 * opening, and OpenYesNo_Shop shows and fills it. These methods hide the base methods with new
 * rather than override, so calls made through a CommonDialog reference, including the base
 * OpenCaution path, leave the price panel untouched.
 */
using UnityEngine;
using TMPro;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// IB用の汎用ダイアログ
    /// </summary>
    public class CommonDialogForIB : CommonDialog
    {
        /// <summary>
        /// 値段表示親オブジェクト
        /// </summary>
        [SerializeField]
        [Header("値段表示親オブジェクト")]
        private GameObject _price;

        /// <summary>
        /// 値段表示用文字列
        /// </summary>
        [SerializeField]
        [Header("値段表示用文字列")]
        private TextMeshProUGUI _priceText;

        /// <summary>
        /// 値段セット
        /// </summary>
        public void SetPrice(int price)
        {
            _priceText.text = price.ToString();
        }

        /// <summary>
        /// Hides the base OpenOK only when called on a CommonDialogForIB-typed reference;
        /// base.OpenCaution still calls the base version.
        /// </summary>
        public new void OpenOK(string titleText, string messageText, Callback noCallback)
        {
            _price.SetActive(false);
            base.OpenOK(titleText, messageText, noCallback);
        }

        public new void OpenYesNo(string titleText, string messageText, Callback yesCallback, Callback noCallback)
        {
            _price.SetActive(false);
            base.OpenYesNo(titleText, messageText, yesCallback, noCallback);
        }

        public void OpenYesNo_Shop(string titleText, string messageText, int price, Callback yesCallback, Callback noCallback)
        {
            _price.SetActive(true);
            // The price is written as a plain integer string, for example 1500 becomes "1500",
            // before the yes/no dialog opens.
            SetPrice(price);
            base.OpenYesNo(titleText, messageText, yesCallback, noCallback);
        }
    }
}
