/*
 * Drives the menu that opens when an item does not fit: the rejected item arrives as startup data,
 * and the player either discards something held to make room or gives up the new item. MenuStart
 * builds a sorted list of every unowned bag entry and keeps _listInfo row-for-row with the list
 * module, so callback ids index it directly. Focusing a row compares it with the incoming item,
 * and deciding asks for confirmation; a yes removes the chosen entry, adds the new item and
 * closes. The sort order is stored per menu ID in MenuManager when the menu ends and read back
 * when it starts.
 */
using System.Collections.Generic;
using Dogs.Character;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine;
using static Garvaren.UI.InventoryManager;

namespace Garvaren.UI
{
    public class InventroyItemManagement : MenuSequenceBase
    {
        public enum ListType
        {
            ITEM,
            OPERATION,
        }

        #region メンバ変数

        //リストモジュール
        [SerializeField, Header("リストモジュール：アイテム")] MenuListModule _menuListModuleItem;

        //取得アイテム名
        [SerializeField, Header("取得アイテム名")] MenuText _addItemName;

        //アイテム比較パネル
        [SerializeField, Header("アイテム比較プレート")] ItemCompareMenu _itemCompareMenu;

        //ソート順表示枠
        [SerializeField, Header("ソート順表示枠")] MenuText _sortTitleText;

        /// <summary>
        /// The incoming item taken from _startUpData; every dialog and the compare panel read it.
        /// </summary>
        ItemEntity addItem;

        /// <summary>
        /// Row chosen in DecideCallback, read later by DialogCallBackYes once the player confirms.
        /// </summary>
        int _selectIndex;

        //リスト順
        private List<InventoryInfo> _listInfo;

        //リストのソート順
        private UiUtils.SortType _sortType;

        #endregion

        #region メンバ関数

        /// <summary>
        /// Registers the current sort type only when this menu ID has none yet, so GetListSortType
        /// in StartManageMentMenu finds a value and a stored choice is not overwritten.
        /// </summary>
        void Initialize()
        {
            if(MenuManager.Instance.IsRegisteredListSortType(GetMenuID().ToString()) == false)
            {
                MenuManager.Instance.SetListSortType(GetMenuID().ToString(), _sortType);
            }
        }

        /// <summary>
        /// メニュー表示開始
        /// </summary>
        private void StartManageMentMenu()
        {
            _listInfo = new List<InventoryInfo>();
            // The cast expects the ItemEntity the inventory passed when it opened this menu.
            addItem = (ItemEntity)_startUpData;
            _sortType = MenuManager.Instance.GetListSortType(GetMenuID().ToString());

            //なぜか無いので通らなくする
            if (addItem == null)
            {
                return;
            }

            _addItemName.SetText(addItem.PublicName);

            MakeListItem();
        }

        void MakeListItem()
        {
            // Cleared on every rebuild so indices stay aligned after F4 re-sorts.
            _listInfo.Clear();
            
            var itemInfos = InventoryManager.Instance.GetAllInventoryInfo();

            // Sorting happens before rows are built, so row order equals sort order.
            itemInfos = UiUtils.GetSortList(_sortType, itemInfos);

            _sortTitleText.SetText(UiUtils.GetSortTitle(_sortType));

            //リスト要素作成------------------------------------------
            List<MenuListModuleParameterBase> list = new List<MenuListModuleParameterBase>();

            list.Clear();

            // An empty bag gives one placeholder row that only handles cancel and has no _listInfo
            // entry.
            if (itemInfos.Count <= 0)
            {
                MenuListModuleParameterBase nulllistData = new MenuListModuleParameterBase();
                nulllistData.SetName(UiUtils.GetTextMessageMaster("COMMON_LIST_NULL"));
                nulllistData.cancelCallback = CancelCallBack;
                list.Add(nulllistData);
            }
            else
            {
                for (int i = 0; i < itemInfos.Count; i++)
                {
                    var listData = new MenuListModuleParameterBase();
                    // Slot 0 of the extension text is always the item ID, and every row is padded
                    // to the same number of slots after it.
                    listData.extensionText.Add(itemInfos[i].id);
                    if(itemInfos[i].stack == true)
                    {
                        // Stack rows show the name and count combined in one label.
                        listData.SetName(UiUtils.GetStackItemListName(itemInfos[i].name, itemInfos[i].count));
                        //拡張テキストの順番チェックを通すため
                        listData.extensionText.Add(null);
                        listData.extensionText.Add(null);
                        listData.extensionText.Add(null);
                    }
                    else
                    {
                        listData.SetName(itemInfos[i].name);
                        ItemEntity item = null;
                        // The entity is looked up by ID for the owner and mod score columns.
                        item = InventoryManager.Instance.GetInventoryItem(itemInfos[i].entityID); 

                        if(itemInfos[i].owned == true)
                        {
                            if(item != null)
                            {
                                var owner = ((CharacterEntity.IItemOwnership)item).GetOwner();
                                if(owner != null)
                                {
                                    listData.extensionText.Add(owner.CharacterId);
                                }
                            }
                        }
                        else
                        {
                            listData.extensionText.Add(null);
                        }

                        listData.extensionText.Add(item.GetModTotalScore().ToString());
                        //アイテムの使用回数初期値保持
                        listData.extensionText.Add(null);

                    }

                    //コールバック設定
                    listData.cancelCallback = CancelCallBack;
                    listData.decideCallback = DecideCallback;
                    listData.focusCallback = FocusCallback;
                    listData.function4CallBack = Function4Callback;

                    // Rows whose item has an owner are left out, and each kept row is added to
                    // list and _listInfo together, so both stay in the same order.
                    if(itemInfos[i].owned == false)
                    {
                        //候補に追加
                        list.Add(listData);
                        _listInfo.Add(itemInfos[i]);
                    }
                }
            }

            //リストモジュールに渡して序列初期化
            _menuListModuleItem.Initialize(list, 10);
        }

        private void FocusCallback(int id)
        {
            ItemEntity equipItem = null;

            // Stack rows have no held instance, so a fresh entity is built from the ID for the
            // comparison.
            if (_listInfo[id].stack == true)
            {
                equipItem = new ItemEntity(_listInfo[id].id);
            }
            else
            {
                equipItem = InventoryManager.Instance.GetInventoryItem(_listInfo[id].entityID);
            }

            //アイテム比較パネルを表示
            _itemCompareMenu.SetItems(equipItem, addItem);
        }

        private void DecideCallback(int id)
        {
            // Stored for DialogCallBackYes, which runs only if the player confirms.
            _selectIndex = id;
            string addItemName = addItem.PublicName;

            MenuManager.Instance.DialogOpen(
                string.Format(UiUtils.GetTextMessageMaster("INVENTROY_ITEM_MANAGEMENT_DIALOG_DECIDE"), _listInfo[id].name, addItemName),
                DialogCallBackYes, DialogCallBackNo,
                "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        /// <param name="id"></param>
        private void CancelCallBack(int id)
        {
            // Confirming this dialog closes the menu without adding the item.
            string addItemName = addItem.PublicName;

            MenuManager.Instance.DialogOpen(
                string.Format(UiUtils.GetTextMessageMaster("INVENTROY_ITEM_MANAGEMENT_DIALOG_CANCEL"), addItemName),
                MenuClose, DialogCallBackNo,
                "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// F1
        /// </summary>
        /// <param name="id"></param>
        private void Function1Callback(int id)
        {

        }

        /// <summary>
        /// F2
        /// </summary>
        /// <param name="id"></param>
        private void Function2Callback(int id)
        {

        }

        /// <summary>
        /// F3
        /// </summary>
        /// <param name="id"></param>
        private void Function3Callback(int id)
        {
        }

        /// <summary>
        /// F4
        /// </summary>
        /// <param name="id"></param>
        private void Function4Callback(int id)
        {
            // Advances to the next sort order and rebuilds the whole list with it.
            _sortType = UiUtils.ChangeNextSortType(_sortType);

            MakeListItem();

        }



        /// <summary>
        /// Discards before adding: removing the whole stack count shown on the row, or the entity,
        /// frees a slot so the add that follows passes the capacity check. Example: with 42 of 42
        /// slots used, discarding a stack of 5 potions drops its count to 0 and leaves 41 slots
        /// used.
        /// </summary>
        private void DialogCallBackYes()
        {
            //アイテムのロスト処理
            if (_listInfo[_selectIndex].stack == true)
            {
                //スタックアイテム
                InventoryManager.Instance.RemoveStackInventoryItem(_listInfo[_selectIndex].id, _listInfo[_selectIndex].count);
            }
            else
            {
                // Entity rows are resolved back to the held instance by ID because removal matches
                // by reference.
                var item = InventoryManager.Instance.GetInventoryItem(_listInfo[_selectIndex].entityID);
                InventoryManager.Instance.RemoveInventoryItem(item);
            }

            //アイテム格納処理
            if(addItem.ItemType == ItemType.DISPOSABLE || addItem.ItemType == ItemType.OTHER)
            {
                // Stacked types go to the counts, which accept them once a slot is free or when
                // their ID is already held.
                InventoryManager.Instance.SendToStackInventory(addItem);
            }
            else
            {
                InventoryManager.Instance.SendToInventory(addItem);
            }

            MenuClose();
        }

        private void DialogCallBackNo()
        {

        }

        private void CancelCallBackOperation(int id)
        {

        }

        private void CancelDialog()
        {
            return;
        }

        #endregion

        #region メニューシーケンス

        /// <summary>
        /// 初期化
        /// </summary>
        public override void MenuInitualize()
        {
            // Registering the sort type here runs before MenuStart reads it.
            Initialize();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// 開始待機
        /// </summary>
        public override void MenuStartWait()
        {
            // Unlike the other stages, this one does not call MenuSequenceNext.
            return;
        }

        /// <summary>
        /// メニュー開始
        /// </summary>
        public override void MenuStart()
        {
            // Builds the list before advancing, so the entry stage starts with the rows in place.
            StartManageMentMenu();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー入場演出開始
        /// </summary>
        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// 操作更新
        /// </summary>
        public override void MenuUpdate()
        {
            // Input is handled by the list module, which fires the callbacks set in MakeListItem.
            _menuListModuleItem.ModuleUpdate();
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public override void MenuEnd()
        {
            // Saves the sort order so the next opening starts with it.
            MenuManager.Instance.SetListSortType(GetMenuID().ToString(), _sortType);
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー退場演出開始
        /// </summary>
        public override void MenuOut()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー破棄
        /// </summary>
        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        #endregion
    }
}
