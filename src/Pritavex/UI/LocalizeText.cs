/*
 * Replaces the text of the TextMeshProUGUI on the same object when the object starts. The new text
 * is the localized message for _msgid, but only if the master message table contains that id. A
 * missing id, or any exception along the way, leaves the text set in the editor unchanged.
 */
using UnityEngine;
using TMPro;
using Pritavex.Core;

namespace Pritavex.UI
{
    public class LocalizeText : MonoBehaviour
    {
        [SerializeField]
        private string _msgid;

        private TextMeshProUGUI _text;

        private void Start()
        {
            try
            {
                _text = gameObject.GetComponent<TextMeshProUGUI>();
                if (Singleton<MasterManager>.Instance.MessageTexts.Find(_msgid) != null)
                {
                    _text.text = TextUtils.GetMessage(_msgid);
                }
                else
                {
                    // Throwing here jumps to the catch below, so the text is left as it was.
                    throw new System.ArgumentException(_msgid);
                }
            }
            catch (System.Exception)
            {
                //翻訳TAGがないので、元になっていた文字列をそのまま流す
                return;
            }
        }
    }
}
