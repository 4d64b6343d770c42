/*
 * Fills a paged shop menu category with items for buying or selling. SetItemEntity stores the item
 * list and works out the page count. RefreshElements clears every row, clamps the current page and
 * fills the rows of that page with name, icon, owned count, equipped mark and price. _isSell
 * chooses between the sell price and the buy price, and AbleToChangePage allows paging only with
 * more than one page while an element is focused. Every element in _elements must be a
 * MenuShopElement, because each one is cast to that type.
 */
using Pritavex.Core;
using Pritavex.Item;
using static Pritavex.Character.HumanEntity;
using Pritavex.Master;
using System.Collections.Generic;
using UnityEngine;
using static Pritavex.Character.VehicleEntity;

namespace Pritavex.UI
{
    public class MenuShopCategory : MenuCategoryBase
    {// メニューカテゴリーに上乗せする項目

        // アイテムのエンティティーリスト
        private List<ItemEntityBase> _itemEntities;
        // 要素にフォーカスしているかのフラグ
        private bool _isFocusElement = false;
        // 購入か売却か
        private bool _isSell;

        /// <summary>
        /// ページ遷移ができるかのフラグ
        /// </summary>
        public override bool AbleToChangePage
        {
            get
            {
                // 一ページのみ行けないし、要素にフォーカスしていなければ移動できないようにする
                return _pageCount != 1 && _isFocusElement;
            }
        }

        /// <summary>
        /// アイテムのエンティティーを登録する
        /// </summary>
        /// <param name="itemEntities"></param>
        /// <returns></returns>
        public void SetItemEntity(List<ItemEntityBase> itemEntities)
        {
            _itemEntities = itemEntities;
            // A positive _pageCountFixed overrides the computed count.
            if (0 < _pageCountFixed)
            {
                _pageCount = _pageCountFixed;
            }
            else
            {
                // Integer division already truncates. For example, if MAX_ELEMENTS_COUNT were 8,
                // 17 items give 1 + 16 / 8 = 3 pages, and an empty list still gives 1.
                _pageCount = _itemEntities.Count == 0 ? 1 : 1 + Mathf.FloorToInt((_itemEntities.Count - 1) / MAX_ELEMENTS_COUNT);
            }
        }

        /// <summary>
        /// 要素にフォーカスしているかのフラグを変える
        /// </summary>
        /// <param name="isFocusElement"></param>
        /// <returns></returns>
        public void SetIsFocusElement(bool isFocusElement)
        {
            _isFocusElement = isFocusElement;
        }

        /// <summary>
        /// 購入売却フラグをセットする
        /// </summary>
        /// <param name="isSell"></param>
        public void SetIsSell(bool isSell)
        {
            _isSell = isSell;
        }

        /// <summary>
        /// 要素をリフレッシュする
        /// </summary>
        /// <returns>要素の数</returns>
        public override int RefreshElements()
        {
            // Rows are reset first, so rows beyond the filled ones show nothing.
            var lastPage = _pageCount - 1;

            for (int i = 0; i < _elements.Count; i++)
            {
                ((MenuShopElement)_elements[i]).HideAll();
                _elements[i].Index = i;
                ((MenuShopElement)_elements[i]).SetItemEntity(null);
            }
            // A page index left over from a longer list is pulled back to the last page.
            if (lastPage < _currentPage) _currentPage = lastPage;

            int validCount;
            if (_currentPage == lastPage)
            {
                // 最後のページなら
                validCount = _itemEntities.Count % MAX_ELEMENTS_COUNT;
                // On the last page the row count is the remainder. A remainder of 0 with items
                // present means a full page: with 8 per page, 16 items give 8 rows on the last
                // page, and 17 give 1. An empty list gives 0 rows.
                if (validCount == 0 && 0 < _itemEntities.Count)
                    // 数が0とははならない。要素があり、商人がいるので。
                    validCount = MAX_ELEMENTS_COUNT;
            }
            else
            {
                validCount = MAX_ELEMENTS_COUNT;
            }

            for (int i = 0; i < validCount; i++)
            {
                // Row i on page p shows item p * MAX_ELEMENTS_COUNT + i.
                var itemEntity = _itemEntities[_currentPage * MAX_ELEMENTS_COUNT + i];
                // A null entry keeps its row but hides the row's icon, count and price.
                if (itemEntity != null)
                {
                    _elements[i].SetName(itemEntity.MasterData.PublicName);
                    ((MenuShopElement)_elements[i]).SetItemEntity(itemEntity);
                    ((MenuShopElement)_elements[i]).ShowIcon();
                    // アイコンのアトラス
                    ((MenuShopElement)_elements[i]).SetIcon(itemEntity.MasterData.IconFocusName, itemEntity.MasterData.IconDefocusName);
                    // カウントの表示
                    ((MenuShopElement)_elements[i]).RefreshCount();
                    // 装備中かの
                    ((MenuShopElement)_elements[i]).RefreshEquip();
                    // 値段の設定
                    int price = _isSell ? ShopItem.GetItemSellPrice(itemEntity.ItemId, itemEntity.Rarity) : ShopItem.GetItemBuyPrice(itemEntity.ItemId, itemEntity.Rarity);
                    ((MenuShopElement)_elements[i]).SetPrice(price);
                    ((MenuShopElement)_elements[i]).ShowPrice();
                }
                else
                {
                    ((MenuShopElement)_elements[i]).HideIcon();
                    ((MenuShopElement)_elements[i]).HideCount();
                    ((MenuShopElement)_elements[i]).HidePrice();
                }            
            }

            // The row count returned comes from the base class's SelectableElementsCount.
            return SelectableElementsCount;
        }
    }
}
