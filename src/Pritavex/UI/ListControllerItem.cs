/*
 * Adapts the base ListController to lists of item parameters. Initialize keeps a typed copy of the
 * items and passes a base-typed copy, together with its own three handlers, to the base
 * Initialize. When the base list reports an id, each handler uses that id as an index into the
 * typed copy and forwards both the id and the item to the caller's typed callback, if one was
 * given.
 */
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Item;

namespace Pritavex.UI
{
    public class ListControllerItem : ListController
    {
        List<ListControllerParameterItem> _listParamItem = new List<ListControllerParameterItem>();

        /// <summary>
        /// Receives the row id together with the item parameter stored at that position.
        /// </summary>
        public delegate void CallbackItem(int id, ListControllerParameterItem param);
        private CallbackItem _dicideCallbackItem;
        private CallbackItem _cancelCallbackItem;
        private CallbackItem _focusCallbackItem;

        /// <summary>
        /// リストコントローラーアイテム
        /// </summary>
        /// <param name="listData"></param>
        /// <param name="cursorPosition"></param>
        /// <param name="listFactorMax"></param>
        /// <param name="callBack"></param>
        /// <param name="cancelCallback"></param>
        /// <param name="focusCallback"></param>
        /// <param name="functionCallBackX">IONのX入力コールバック（表示物自身にコールバックを登録可能）</param>
        /// <param name="functionCallBackY">IONのY入力コールバック（表示物自身にコールバックを登録可能）</param>
        public void Initialize(
            List<ListControllerParameterItem> listData,
            int cursorPosition,
            int listFactorMax,
            CallbackItem callBack,
            CallbackItem cancelCallback,
            CallbackItem focusCallback = null,
            FunctionCallback functionCallBackX = null,
            FunctionCallback functionCallBackY = null)
        {
            _dicideCallbackItem = callBack;
            _cancelCallbackItem = cancelCallback;
            _focusCallbackItem = focusCallback;

            //アイテム一覧が必要
            _listParamItem.Clear();
            // Copying into a list owned by this object keeps the lookup table independent of later
            // changes to the caller's list.
            _listParamItem.AddRange(listData);

            List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
            // A new base-typed list is built because a List of the derived type cannot be passed
            // where a List of the base type is expected.
            list.AddRange(_listParamItem);

            Initialize(list, cursorPosition, listFactorMax, DecideCallBack, CancelCallBack, FocusCallBack, functionCallBackX, functionCallBackY, null);
        }

        void DecideCallBack(int id)
        {
            if (null == _dicideCallbackItem)
            {
                return;
            }
            // The id is used directly as the position in _listParamItem. An id outside the list
            // throws an out-of-range exception.
            _dicideCallbackItem(id, _listParamItem[id]);
        }

        void CancelCallBack(int id)
        {
            if (null == _cancelCallbackItem)
            {
                return;
            }
            _cancelCallbackItem(id, _listParamItem[id]);
        }

        void FocusCallBack(int id)
        {
            if (null == _focusCallbackItem)
            {
                return;
            }
            _focusCallbackItem(id, _listParamItem[id]);
        }
    }
}
