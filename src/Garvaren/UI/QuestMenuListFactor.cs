/*
 * A quest list row that shows or hides a New icon and a Clear icon according to the tag strings
 * passed to SetExtensionText.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Garvaren.UI
{
    public class QuestMenuListFactor : MenuListFactor
    {
        /// <summary>
        /// Exact, case-sensitive keys compared with each entry of the list given to
        /// SetExtensionText.
        /// </summary>
        public static readonly string _newKey = "NEW";
        public static readonly string _clearKey = "CLEAR";
        [SerializeField, Header("Newアイコン")]
        private GameObject _newIcon;
        [SerializeField, Header("クリアアイコン")]
        private GameObject _clearIcon;

        public void ClearIconSetActive(bool active)
        {
            _clearIcon.SetActive(active);
        }

        public void NewIconSetActive(bool active)
        {
            _newIcon.SetActive(active);
        }

        /// <summary>
        /// Both icons are hidden first, so a row reused for another quest drops its old state. Then
        /// any entry equal to a key turns its icon on; other strings are ignored.
        /// </summary>
        public override void SetExtensionText(List<string> textList)
        {
            ClearIconSetActive(false);
            NewIconSetActive(false);
            foreach (var text in textList)
            {
                if (text == _newKey)
                {
                    NewIconSetActive(true);
                }
                if (text == _clearKey)
                {
                    ClearIconSetActive(true);
                }
            }
        }
    }
}
