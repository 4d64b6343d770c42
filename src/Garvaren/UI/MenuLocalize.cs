/*
 * Exposes a component's inspector settings for text localisation: whether to swap its text,
 * whether to swap only the font asset without using the message master, and the master ID.
 * GetLocalizedText looks that ID up in the loaded message master. The two swap flags are only
 * returned here, not acted on.
 */
using UnityEngine;
using UnityEngine.UI;
using Dogs.Core;
using Garvaren.Core;

namespace Garvaren.UI
{
    /// <summary>
    /// MENUシーン用のテキストマスター情報を取得するコンポーネント。
    /// </summary>
    public class MenuLocalize : MonoBehaviour
    {
        /// <summary>
        /// 文言を対象のオブジェクトから取得して置き換えるか、　false・・・対象のオブジェクトを削除時のみ置き換え
        /// </summary>
        [SerializeField,Header("テキスト入れ替えを行う")]
        private bool _textSwap = true;

        /// <summary>
        /// フォントアセットのみを入れ替える。文言マスターを使わない
        /// </summary>
        [SerializeField,Header("フォントアセットのみを入れ替える。文言マスターを使わない")]
        private bool _fontAssetSwap = false;

        /// <summary>
        /// テキストマスターのデータ引いたきー情報
        /// </summary>
        [SerializeField,Header("文言マスターデータID")]
        private string _textMasterID;

        /// <summary>
        /// キーIDを取得
        /// </summary>
        /// <returns></returns>
        public string GetMasterID()
        {
            return _textMasterID;
        }
        /// <summary>
        /// 文言マスターを経由して文言を取得
        /// </summary>
        /// <returns></returns>
        public string GetLocalizedText()
        {
            // If the master is not loaded or the ID is empty, a readable error string is returned
            // in place of the text rather than failing.
            if (!MasterManagerBase.IsLoaded())
            {
                return "MaterManager is'nt loaded";
            }
            if (string.IsNullOrEmpty(_textMasterID))
            {
                return "textMasterID is Empty";
            }
            // The lookup runs only after both checks pass, and the entry's Text is returned as
            // stored.
            return MasterManager.MessageTexts.Find(_textMasterID).Text;
        }

        /// <summary>
        /// テキスト置き換え設定
        /// </summary>
        /// <returns></returns>
        public bool IsTextSwap()
        {
            return _textSwap;
        }

        /// <summary>
        /// フォントアセット置き換え設定
        /// </summary>
        /// <returns></returns>
        public bool IsFontAssetSwap()
        {
            return _fontAssetSwap;
        }
    }
}
