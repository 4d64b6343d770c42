/*
 * Parses a language name and passes it to the game configuration only when it names a defined
 * Language value.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI
{
    public class MenuConfig : MonoBehaviour
    {
        #region public method

        /// <summary>
        /// 言語設定
        /// </summary>
        /// <param name="str"></param>
        public void SetLanguage(string str)
        {
            Master.Language lang;
            // TryParse also accepts numeric strings, so IsDefined filters out numbers that match
            // no member.
            System.Enum.TryParse(str, out lang);
            if (System.Enum.IsDefined(typeof(Master.Language), lang))
                GameManager.Instance.ConfigLanguage(lang);
        }

        #endregion
    }
}
