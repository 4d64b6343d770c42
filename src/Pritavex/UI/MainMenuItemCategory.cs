/*
 * Fills a category's rows from a list of item entities, one page at a time. SetItemEntity stores
 * the list and derives the page count, and the SetIs flags choose whether icons and owned counts
 * are drawn. RefreshElements clears every row, then writes the current page's items into the first
 * rows. Every row must be a MainMenuItemElement, because each one is cast to that type.
 */
using System.Collections.Generic;
using Pritavex.Item;
using UnityEngine;
using Pritavex.Character;
using Pritavex.Core;

namespace Pritavex.UI
{
    public class MainMenuItemCategory : MenuCategoryBase
    {
        private List<ItemEntityBase> _itemEntities;
        private bool _isFocusElement;
        private bool _isIconView;
        private bool _isCountView;

        /// <summary>
        /// Besides needing more than one page, paging needs the focus flag set through
        /// SetIsFocusElement.
        /// </summary>
        public override bool AbleToChangePage { get { return _pageCount != 1 && _isFocusElement; } }

        public void SetItemEntity(List<ItemEntityBase> itemEntities)
        {
            _itemEntities = itemEntities;
            // A fixed page count wins. Otherwise the page count is the item count divided by
            // MAX_ELEMENTS_COUNT and rounded up, with a minimum of one. For example, 11 items at 5
            // per page give 1 + 10/5 = 3 pages, and an empty list gives 1.
            if (_pageCountFixed > 0)
                _pageCount = _pageCountFixed;
            else
                _pageCount = _itemEntities.Count == 0 ? 1 : 1 + Mathf.FloorToInt((_itemEntities.Count - 1)/ MAX_ELEMENTS_COUNT);
            return;
        }

        public void SetIsFocusElement(bool isFocusElement)
        {
            _isFocusElement = isFocusElement;
        }

        public void SetIsIconView(bool isIconView)
        {
            _isIconView = isIconView;
        }

        public void SetIsCountView(bool isCountView)
        {
            _isCountView = isCountView;
        }

        public override int RefreshElements()
        {
            int indexMax = _pageCount - 1;
            int listCount;
            // カテゴリ内の要素をindestsetして非表示にしておく
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].HideAll();
                _elements[i].Index = i;
                // メニュー用のカスタムコードを要素に挿入する
                ((MainMenuItemElement)_elements[i]).SetItemEntity(null);
            }

            // ページめくりしてリストの末尾まで行ったときは残りのリスト表示しないといけなくなるための処理
            if (_currentPage == indexMax)
            {
                // On the last page only the remainder is shown. For example, 11 items at 5 per
                // page leave 1, while 10 items leave 0, which is raised to a full page of 5.
                listCount = _itemEntities.Count % MAX_ELEMENTS_COUNT;
                if (listCount == 0 && _itemEntities.Count != 0) listCount = MAX_ELEMENTS_COUNT;
            }
            else
            {
                listCount = MAX_ELEMENTS_COUNT;
            }
            // リストに拾ったアイテムを入れて表示する
            for (int i = 0; i < listCount; i++)
            {
                // Items are indexed by page offset, so page 2 with 5 rows starts at item 10. Null
                // entries are allowed and leave the row blank.
                ItemEntityBase item = _itemEntities[_currentPage * MAX_ELEMENTS_COUNT + i];

                // アイテムの名前を表示
                if(item != null)
                {
                    _elements[i].SetName(item.MasterData.PublicName);
                }
                else
                {
                    _elements[i].SetName("");
                }

                // アイテムのアイコンを表示
                if (_isIconView && item != null)
                {
                    ((MainMenuItemElement)_elements[i]).ShowIcon();
                    ((MainMenuItemElement)_elements[i])
                         .SetIcon(item.MasterData.IconFocusName, item.MasterData.IconDefocusName);
                }
                else
                {
                    ((MainMenuItemElement)_elements[i]).HideIcon();
                }

                // 所持数を表示
                if (_isCountView && item != null)
                {
                    // The count comes from the inventory, and the item itself decides how that
                    // count is formatted.
                    var count = GameManager.Instance.GetItemCount(item.ItemId);
                    var text = item.GetCountString(count);
                    ((MainMenuItemElement)_elements[i]).ShowCount(text);
                }
                else
                {
                    ((MainMenuItemElement)_elements[i]).HideCount();
                }

                // メニューで使用する用にアイテムを登録
                ((MainMenuItemElement)_elements[i]).SetItemEntity(item);
            }
            // Returns how many rows are not hidden after filling; the base ChangePage uses this
            // number to place the cursor.
            return SelectableElementsCount;
        }
    }
}
