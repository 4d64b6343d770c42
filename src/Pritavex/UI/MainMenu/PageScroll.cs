/*
 * Shows one page indicator per page from a serialized list and focuses the indicator of the
 * current page. Zero or one page hides every indicator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    public class PageScroll : MonoBehaviour
    {
        [SerializeField]
        private List<MenuCursorTarget> _Scrolls;

        int _pageCount;
        int _pageCurrent;

        public void Show(int pageCount, int pageCurrent = 0)
        {
            _pageCount = pageCount;
            // Hide also resets _pageCurrent to 0, so the next SetPage defocuses indicator 0.
            if (pageCount <= 1)
            {
                Hide();
                return;
            }

            // Indicators beyond the page count are hidden; pages beyond the list length get no
            // indicator.
            for (int i = 0; i < _Scrolls.Count; i++)
            {
                if (i < _pageCount)
                {
                    _Scrolls[i].gameObject.SetActive(true);
                }
                else
                {
                    _Scrolls[i].gameObject.SetActive(false);
                }
            }
            SetPage(pageCurrent);
        }

        public void Hide()
        {
            _pageCount = 0;
            _pageCurrent = 0;
            foreach (MenuCursorTarget element in _Scrolls)
            {
                element.gameObject.SetActive(false);
            }
        }

        public void SetPage(int page)
        {
            // The previous page is defocused through the stored index before the new one is
            // focused; page must be a valid list index.
            _Scrolls[_pageCurrent].gameObject.GetComponent<SelectableElement>().Defocus();
            _Scrolls[page].gameObject.GetComponent<SelectableElement>().Focus();
            _pageCurrent = page;
        }
    }
}
