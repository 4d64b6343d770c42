/*
 * Splits a list of item entities into pages and fills the category's menu elements from it. The
 * elements are cast to MainMenuItemElement. SetItemEntity stores the list and works out the page
 * count, and the SetIs methods set flags that decide how slots are labelled and what they show.
 * RefreshElements then clears every element and fills the slots of the current page, treating null
 * list entries as empty slots. Page changes are reported as not allowed.
 */
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Item;
using UnityEngine;

namespace Pritavex.UI
{
    public class StatusVehicleItemCategory : MenuCategoryBase
    {
        private bool _isNoHole = false;
        private bool _isNotDoubleEngine = false;
        private List<ItemEntityBase> _itemEntities;
        private bool _isFocusElement = false;
        private bool _isIconView = false;
        private bool _isCountView = false;
        private float _timeleft = 0f;
        private int _currentIndex = 0;
        public override bool AbleToChangePage
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// The list is kept by reference, not copied. A later change to the list shows up on the
        /// next RefreshElements call, but the page count is not updated.
        /// </summary>
        public void SetItemEntity (List<ItemEntityBase> itemEntities) {
            this._itemEntities = itemEntities;
            // A fixed page count greater than zero takes priority. Otherwise pages = 1 +
            // floor((count − 1) / MAX_ELEMENTS_COUNT). For example, 10 items at 4 per page gives 1
            // + 2 = 3 pages, and an empty list still gets one page.
            if (this._pageCountFixed > 0) {
                this._pageCount = this._pageCountFixed;
            }
            else {
                this._pageCount = ((this._itemEntities.Count == 0) ? 1 : (1 + Mathf.FloorToInt((this._itemEntities.Count - 1)/MAX_ELEMENTS_COUNT)));
            }
            return;
        }
        public void SetIsFocusElement (bool isFocusElement) {
            this._isFocusElement = isFocusElement;
            return;
        }
        public void SetIsIconView (bool isIconView) {
            this._isIconView = isIconView;
            return;
        }
        public void SetIsCountView (bool isCountView) {
            this._isCountView = isCountView;
            return;
        }
        public void SetIsNoHole (bool  set) {
            this._isNoHole = set;
        }
        public void SetIsNotDoubleEngine (bool  set) {
            this._isNotDoubleEngine = set;
        }
        /// <summary>
        /// Every element is hidden, re-indexed and given a null item first, so slots past the
        /// filled count end up blank.
        /// </summary>
        public override int RefreshElements() {
            int lastPage = this._pageCount - 1;
            for ( int i = 0; i < this._elements.Count; i = i + 1 ) {
                this._elements[i].HideAll();
                this._elements[i].Index = i;
                (this._elements[i] as MainMenuItemElement).SetItemEntity(null);
            }
            int filledCount;
            // On the last page the slot count is the remainder. For example, 10 items at 4 per
            // page leaves 2 on page 2. A full last page has remainder 0 and is corrected to a full
            // page, while an empty list keeps 0.
            if ((this._currentPage == lastPage)) {
                filledCount = (this._itemEntities.Count % this.MAX_ELEMENTS_COUNT);
                if ((filledCount == 0 && this._itemEntities.Count != 0)) {
                    filledCount = this.MAX_ELEMENTS_COUNT;
                }
            }
            else {
                filledCount = this.MAX_ELEMENTS_COUNT;
            }

            for ( int j = 0; j < filledCount; j = j + 1 ) {
                // List index = page × page size + slot. For example, page 2 slot 1 at 4 per page
                // reads index 9.
                ItemEntityBase itemEntityBase = this._itemEntities[((this._currentPage * this.MAX_ELEMENTS_COUNT) + j)];
                if ((itemEntityBase != null)) {
                    this._elements[j].SetName(itemEntityBase.MasterData.PublicName);
                }
                else {
                    // A null entry is an empty slot: it is labelled "No Hole" when that flag is
                    // set, and otherwise left blank.
                    if ((this._isNoHole == true)) {
                        this._elements[j].SetName(string.Format("No Hole"));
                    }
                    else {
                        this._elements[j].SetName(string.Format(""));
                    }
                }
                // With this flag set, every slot after the first is relabelled, replacing the name
                // or empty-slot text written above.
                if ((this._isNotDoubleEngine == true && j != 0)) {
                    this._elements[j].SetName(string.Format("Not Double Engine"));
                }
                // Icons need both the flag and a real item. Otherwise the icon is hidden.
                if ((this._isIconView == true && itemEntityBase != null)) {
                    (this._elements[j] as MainMenuItemElement).ShowIcon();
                    (this._elements[j] as MainMenuItemElement).SetIcon(itemEntityBase.MasterData.IconFocusName, itemEntityBase.MasterData.IconDefocusName);
                }
                else {
                    (this._elements[j] as MainMenuItemElement).HideIcon();
                }
                if ((this._isCountView == true && itemEntityBase != null)) {
                    // Count view only reads filled slots; an empty slot hides the count.
                    float itemCount = GameManager.Instance.GetItemCount(itemEntityBase.ItemId);
                    string countString = itemEntityBase.GetCountString((float)(itemCount));
                    (this._elements[j] as MainMenuItemElement).ShowCount(countString);
                }
                else {
                    (this._elements[j] as MainMenuItemElement).HideCount();
                }
                (this._elements[j] as MainMenuItemElement).SetItemEntity(itemEntityBase);
            }
            // The count returned is whatever the base class reports as selectable, not
            // filledCount.
            return this.SelectableElementsCount;
        }
    }
}
