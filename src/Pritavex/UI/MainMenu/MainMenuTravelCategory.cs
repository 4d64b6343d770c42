/*
 * Pages through a list of travel-point IDs. SetTravelList stores the list and computes the page
 * count, or uses the fixed count if one is set. RefreshElements clears every element and fills
 * those on the current page with public names and IDs.
 */
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    public class MainMenuTravelCategory : MenuCategoryBase
    {
        private List<string> _travels;
        private bool _isFocusElement;

        public override bool AbleToChangePage
        {
            // Paging is allowed only when there is more than one page and an element has focus.
            get { return _pageCount != 1 && _isFocusElement; }
        }

        public void SetTravelList(List<string> list)
        {
            _travels = list;

            if (_pageCountFixed > 0)
            {
                _pageCount = _pageCountFixed;
                return;
            }

            // With a page size of 8, a list of 17 gives 1 + floor(16 / 8) = 3 pages, and an empty
            // list gives 1 page. The division is already integer.
            _pageCount = (_travels.Count == 0) ? 1 : 1 + Mathf.FloorToInt((_travels.Count - 1) / MAX_ELEMENTS_COUNT);
        }

        public void SetIsFocusElement(bool isFocusElement)
        {
            _isFocusElement = isFocusElement;
        }

        public override int RefreshElements()
        {
            int maxPageIndex = _pageCount - 1;

            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].HideAll();
                _elements[i].Index = i;
            }

            int count = 0;
            if (_currentPage == maxPageIndex)
            {
                // On the last page, 17 items with a page size of 8 leave 17 % 8 = 1 element. 16
                // items give 0, which becomes a full page of 8. An empty list stays at 0.
                count = _travels.Count % MAX_ELEMENTS_COUNT;
                if (count == 0 && _travels.Count != 0)
                {
                    count = MAX_ELEMENTS_COUNT;
                }
            }
            else
            {
                count = MAX_ELEMENTS_COUNT;
            }


            for (int i = 0; i < count; i++)
            {
                string id = _travels[(_currentPage * MAX_ELEMENTS_COUNT) + i];
                // A null ID gets an empty name but is still stored on the element.
                if (id != null)
                {
                    _elements[i].SetName(Singleton<MasterManager>.Instance.TravelPoint.Find(id).PublicName);
                }
                else
                {
                    _elements[i].SetName("");
                }

                ((MainMenuTravelElement)_elements[i]).SetEntity(id);
                ((MainMenuTravelElement)_elements[i]).HideIcon();
                ((MainMenuTravelElement)_elements[i]).HideCount();
            }
            return base.RefreshElements();
        }
    }
}
