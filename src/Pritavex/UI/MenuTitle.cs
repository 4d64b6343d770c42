/*
 * Keeps an ordered list of title parts and shows them joined with " - " in one TextMeshPro label,
 * rewriting the label after every change to the list.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Pritavex.UI
{
    public class MenuTitle : MonoBehaviour
    {
        [SerializeField]
        private GameObject _rootObject = null;
        [SerializeField]
        private TextMeshProUGUI _textTitle = null;

        private List<string> _title = new List<string>();

        public void Initialize(List<string> list)
        {
            // Keeps the caller's list object itself, not a copy, so edits the caller makes to it
            // later appear at the next UpdateTitle call.
            _title = list;

            UpdateTitle();
        }

        public void Clear()
        {
            _title.Clear();

            UpdateTitle();
        }

        public void Add(string text)
        {
            _title.Add(text);

            UpdateTitle();
        }

        public void Change(string text, int index)
        {
            _title[index] = text;
            
            UpdateTitle();
        }

        /// <summary>An entry counted from the end of the history: LAST_PREV is the one added last.</summary>
        public enum HistoryPosition { LAST_PREV = 1 }

        /// <summary>
        /// With LAST_PREV (1) the index is Count - 1, so for ["Menu", "Items"] this replaces
        /// "Items".
        /// </summary>
        public void Change(string text, HistoryPosition position)
        {
            Change(text, _title.Count - (int)position);
        }

        public void RemoveLastTitle()
        {
            // On an empty list the index is -1 and RemoveAt throws.
            _title.RemoveAt(_title.Count - 1);

            UpdateTitle();
        }

        public void RemoveAt(int index)
        {
            _title.RemoveAt(index);

            UpdateTitle();
        }
        
        public int GetCount()
        {
            return _title.Count;
        }

        public void SetVisible(bool visible)
        {
            _rootObject.SetActive(visible);
        }

        private void UpdateTitle()
        {
            string text = "";
            // An empty first part keeps text empty, so the next part starts without a separator:
            // ["", "A"] shows "A", while ["A", "", "B"] shows "A -  - B".
            foreach(string title in _title)
            {
                if (string.IsNullOrEmpty(text))
                {
                    text = title;
                }
                else
                {
                    text += " - " + title;
                }
            }

            _textTitle.text = text;
        }
    }
}
