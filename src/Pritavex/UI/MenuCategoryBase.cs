/*
 * Base for a menu category: a fixed list of row elements navigated by a shared menu cursor, with
 * optional paging. A dummy cursor target is used when no row can take the cursor. Subclasses fill
 * rows in RefreshElements, and the base version links the rows into a vertical cursor ring over
 * the visible ones. ChangePage wraps the page number, refreshes, then moves the cursor to a row
 * that is still visible. The cursor's row is taken from the sibling index of the current cursor
 * target's transform, so rows are matched to elements by sibling order.
 */
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;
using System.Linq;

namespace Pritavex.UI
{
    public abstract class MenuCategoryBase : MonoBehaviour
    {
        [SerializeField]
        protected int MAX_ELEMENTS_COUNT;
        [SerializeField]
        protected List<MenuElementBase> _elements;
        [SerializeField]
        MenuCursorTarget _dummyCursor;

        public IReadOnlyList<MenuElementBase> Elements { get { return _elements; } }

        /// <summary>
        /// 実際にカーソルを移動できるElementの数
        /// IsHidden関数を介して判定する
        /// </summary>
        public int SelectableElementsCount
        {
            get
            {
                return _elements.Count(x => !x.IsHidden());
            }
        }

        protected int _pageCount;
        [Tooltip("ページ数固定(1以上なら入力したページ数に固定)")]
        [SerializeField]
        protected int _pageCountFixed;
        [Tooltip("trueならcursorの接続処理を行わない")]
        [SerializeField]
        protected bool _notCursorTarget;

        public virtual bool AbleToChangePage { get { return _pageCount != 1; } }
        public int PageCount { get { return _pageCount; } }
        public int PageCurrent { get { return _currentPage; } }
        protected int _currentPage;

        [System.NonSerialized]
        protected Character.HumanEntity _humanEntity;

        /// <summary>
        /// The dummy target starts inactive and is shown only when the cursor has nowhere else to
        /// go.
        /// </summary>
        private void Awake()
        {
            if (_dummyCursor)
                _dummyCursor.gameObject.SetActive(false);
        }

        protected void UpdatePageNumber(int diff = 0)
        {
            // Mathf.Repeat wraps in both directions. With 3 pages, going back from page 0 gives
            // page 2, and going forward from page 2 gives page 0.
            _currentPage = (int)Mathf.Repeat(_currentPage + diff, _pageCount);
        }

        public virtual void ChangePage(bool toForward)
        {
            UpdatePageNumber(toForward ? 1 : -1);
            int cnt = RefreshElements();    // ページめくりの動作を行ってリストの中を更新
                                            // カーソルが項目の外側にあった時はダミーカーソルを表示させる
            MenuCursorTarget cursorTarget = null;
            // If the cursor's row index is past the last visible row on the new page, the cursor
            // moves to that last row. When the page is empty, it moves to the dummy target
            // instead.
            if (cnt - 1 < MenuCursor.Instance.Current.transform.GetSiblingIndex())
            {
                // ページ内にアイテムが入っていないときもダミーカーソルを表示させる
                if (cnt == 0)
                {
                    if (_dummyCursor)
                    {
                        _dummyCursor.gameObject.SetActive(true);
                        cursorTarget = _dummyCursor;
                    }
                }
                else
                {
                    if (_dummyCursor)
                    {
                        _dummyCursor.gameObject.SetActive(false);
                    }
                    MenuCursor.Instance.Move(_elements[cnt - 1].CursorTarget);
                    cursorTarget = _elements[cnt - 1].CursorTarget;
                }
            }
            else
            {
                if (_dummyCursor)
                {
                    // When coming back from an empty page, where the dummy held the cursor, the
                    // cursor restarts at the first row. Otherwise it keeps its row index.
                    if (_dummyCursor.gameObject.activeSelf)
                    {
                        cursorTarget = _elements[0].CursorTarget;
                    }
                    else
                    {
                        cursorTarget = _elements[MenuCursor.Instance.Current.transform.GetSiblingIndex()].CursorTarget;
                    }
                    _dummyCursor.gameObject.SetActive(false);
                }
                else
                {
                    cursorTarget = _elements[MenuCursor.Instance.Current.transform.GetSiblingIndex()].CursorTarget;
                }
            }
            MenuCursor.Instance.Move(cursorTarget);
            // Fires the focus event by hand so the newly targeted row updates as if it had been
            // focused.
            MenuCursor.Instance.Current.OnFocus.Invoke(MenuCursor.Instance.Current);
        }

        public void OnCancelDummyCursor()
        {
            _dummyCursor.gameObject.SetActive(false);
        }


        /// <summary>
        /// カテゴリに合わせた要素の初期化
        /// </summary>
        /// <param name="page">初期ページ</param>
        /// <returns>初期化できたかどうか</returns>
        public virtual int InitElements(int page = 0)
        {
            _currentPage = page;
            return RefreshElements();
        }

        public virtual int RefreshElements()
        {
            // カテゴリ内の要素をindestsetしてカーソルを繋げていく
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].Index = i;
                // Neighbouring rows are linked up and down, and the ring is then closed over the
                // visible rows only, which assumes the visible rows come first. For example, with
                // 5 rows and 3 visible, row 0's Up becomes row 2, and row 2's Down, earlier set to
                // row 3, becomes row 0.
                if (0 < i && !_notCursorTarget)
                {
                    _elements[i].CursorTarget.Up = _elements[i - 1].CursorTarget;
                    _elements[i - 1].CursorTarget.Down = _elements[i].CursorTarget;
                }
            }
            int cnt = _elements.Count(x => !x.IsHidden());    // 末端同士をくっつける用

            if (cnt > 0 && !_notCursorTarget)
            {
                _elements[0].CursorTarget.Up = _elements[cnt - 1].CursorTarget;
                _elements[cnt - 1].CursorTarget.Down = _elements[0].CursorTarget;
            }

            return cnt;
        }
        public void SetActor(Character.HumanEntity actor)
        {
            _humanEntity = actor;
        }

        /// <summary>
        /// カテゴリに入った直後に自動でカーソルがどこに行くか
        /// </summary>
        /// <param name="index">基本的にはElementのindexが入ると思う</param>
        public void IntoThisCategory(int index)
        {
            // 空っぽのアイテムカテゴリに入っても大丈夫なようにダミーカーソルを処理に入れた
            if (_elements.Count(x => !x.IsHidden()) == 0)
            {
                // With no visible rows the cursor goes to the dummy target. If there is no dummy
                // target, the cursor is left where it was.
                if (_dummyCursor)
                {
                    _dummyCursor.gameObject.SetActive(true);
                    MenuCursor.Instance.MoveInto(_dummyCursor);
                }
                return;
            }
            MenuCursor.Instance.MoveInto(_elements[index].CursorTarget);
        }

        /// <summary>
        /// The base version only stores the actor and returns page 0 and row 0.
        /// </summary>
        public virtual void RecoveryLastSelect(Character.HumanEntity humanEntity, out int page, out int index, bool option)
        {
            _humanEntity = humanEntity;
            page = 0;
            index = 0;
        }
    }
}
