/*
 * Shows a paged list of characters: SetList stores the list and works out the page count, and
 * RefreshElements fills the element slots for the current page, using the player's name for the
 * entry whose PcId matches the player-character constant.
 */
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Character;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu {
    /// <summary>
    /// メニューキャラクターカテゴリ
    /// </summary>
    public class MenuHumanCategory : MenuCategoryBase {

        #region プライベート変数定義
        /// <summary>
        /// キャラクター
        /// </summary>
        private IReadOnlyList<HumanEntity> _entity = null;

        private bool _isFocusElement = false;
        #endregion // プライベート変数定義

        #region パブリック変数定義
        public override bool AbleToChangePage
        {
            get
            {
                // Paging is allowed only with more than one page and while an element has focus,
                // as set by SetIsFocusElement.
                return _pageCount != 1 && _isFocusElement;
            }
        }

        /// <summary>
        /// リスト情報設定
        /// </summary>
        /// <param name="list"></param>
        public void SetList(IReadOnlyList<HumanEntity> list) {
            _entity = list;
            // A positive fixed page count overrides the computed one. Otherwise an empty list
            // still gets one page, and with a page size of 10, 25 entities give 1 + 24/10 = 3
            // pages.
            if (_pageCountFixed > 0) _pageCount = _pageCountFixed;
            else _pageCount = _entity.Count == 0 ? 1 : 1 + Mathf.FloorToInt((_entity.Count - 1) / MAX_ELEMENTS_COUNT);        // 表示するリストからページ数の計算
        }

        /// <summary>
        /// フォーカスしているかの設定
        /// </summary>
        /// <param name="isFocusElement"></param>
        public void SetIsFocusElement(bool isFocusElement)
        {
            _isFocusElement = isFocusElement;
        }

        /// <summary>
        /// リストの再表示
        /// </summary>
        public override int RefreshElements() {
            // [最終ページ]
            int lastPage = _pageCount - 1;

            // Every slot is hidden and renumbered first, so slots past the filled count stay
            // hidden.
            for (int i = 0; i < _elements.Count; i++) {
                _elements[i].HideAll();
                _elements[i].Index = i;
            }

            // [生成件数] 最終ページなら最終ページの総数 それ以外なら最大ページ分
            int generateCount = 0;
            if (_currentPage == lastPage) {
                // 最終ページの場合
                generateCount = _entity.Count % MAX_ELEMENTS_COUNT;
                // A remainder of 0 on a non-empty list means the last page is full: with a page
                // size of 10, 20 entities fill 10 slots, while an empty list fills none.
                if(generateCount == 0 && _entity.Count != 0) {
                    generateCount = MAX_ELEMENTS_COUNT;
                }
            } else {
                generateCount = MAX_ELEMENTS_COUNT;
            }

            for (int i = 0; i < generateCount; i++) {
                // ページから一覧に表示するキャラクターを取得
                HumanEntity entity = _entity[_currentPage * MAX_ELEMENTS_COUNT + i];
                if(entity != null) {
                    if (entity.MasterData.PcId == Const.TARIS_PCID) {
                        _elements[i].SetName(GameManager.Instance.PlayerName);
                    } else {
                        _elements[i].SetName(entity.PublicName);
                    }
                } else {
                    // A null entry gets an empty name and a null entity on its slot.
                    _elements[i].SetName("");
                }
                ((MainMenuElement)_elements[i]).HideIcon();
                ((MainMenuElement)_elements[i]).HideCount();
                ((MenuHumanElement)_elements[i]).SetEntity(entity);
            }
            return base.RefreshElements();
        }
        #endregion // パブリック変数定義
    }
}
