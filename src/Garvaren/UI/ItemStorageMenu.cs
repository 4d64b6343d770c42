/*
 * Drives a two-level menu for moving items between the character's carried inventory and the
 * storage. A root list offers store or take. Picking one selects a StorageState: Store moves from
 * inventory to storage, and Take moves from storage to inventory. The state builds the item list
 * and handles decide, bulk-select, compare and sort input. Transfers go through the abstract
 * source and destination hooks, which each subclass maps onto InventoryManager calls. The
 * MenuSequenceBase overrides each call MenuSequenceNext so the MenuManager can advance the menu's
 * lifecycle, and the chosen sort type is saved in MenuManager between openings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Cinemachine;
using UnityEngine;
using Dogs.Core;
using Dogs.Item;
using Dogs.Character;
using Dogs.Master;
using Cysharp.Threading.Tasks;
using Garvaren.Core;
using Garvaren.UI;
using TMPro;

namespace Garvaren.UI
{
    /// <summary>
    /// Owns the serialized UI parts and the two StorageState instances, and routes input to
    /// whichever list is current.
    /// </summary>
    public class ItemStorageMenu : MenuSequenceBase
    {
        static readonly string storageDone = "STORE_ITEM_MOVE";
        [SerializeField, Header("ルートメニュー")]
        MenuListModule _rootMenu;
        [SerializeField, Header("アイテム表示リスト")]
        MenuListModule _itemList;
        [SerializeField, Header("アイテム詳細")]
        DogsItemDescription _itemDescription;
        [SerializeField, Header("メニュー位置調整コンポーネント")]
        MenuListPosition _menuListPosition;
        [SerializeField, Header("消耗品数表示ルート")]
        protected GameObject _disposableItemCountRoot;
        [SerializeField, Header("消耗品手持ち数")]
        protected MenuText _disposableItemInventoryCount;
        [SerializeField, Header("消耗品倉庫格納数")]
        protected MenuText _disposableItemStorageCount;
        [SerializeField, Header("ソート順表テキストルート")]
        GameObject _sortTitle;
        [SerializeField, Header("ソート順表テキスト")]
        MenuText _sortTitleText;
        [SerializeField, Header("インベントリ所持数")]
        MenuText _inventoryCount;
        [SerializeField, Header("メニュー出し入れアニメーター")]
        Animator _menuInOutAnimator;
        /// <summary>
        /// The list that MenuUpdate ticks each frame. It is _rootMenu until OpenItemList switches
        /// it to _itemList, and OnItemListCancel switches it back.
        /// </summary>
        MenuListModule _currentLsit;
        /// <summary>
        /// Loaded from MenuManager in MenuStart, cycled by OnFunction3, and written back in
        /// MenuEnd, so the order survives closing the menu.
        /// </summary>
        protected UiUtils.SortType _sortType;
        /// <summary>
        /// Both states are built once in Initialize and kept for the menu's lifetime; _currentState
        /// points at one of them after ChangeState.
        /// </summary>
        StorageState _takeState;
        StorageState _storeState;
        StorageState _currentState;
        /// <summary>
        /// Passed to _itemList.Initialize. Rebuilds made while the list is open (bulk mark, sort
        /// change, finished transfer) set it true. Opening the list from the root menu or leaving
        /// it resets it to false.
        /// </summary>
        protected bool _isItemListResume;
        /// <summary>
        /// One shared buffer for building row names; UpdateItemList clears it before each stack
        /// row, so rows never share text.
        /// </summary>
        StringBuilder _itemNameBuilder = new StringBuilder();

        /// <summary>
        /// Template for one transfer direction. The list building, dialogs, space checks and
        /// transfer order live here. Subclasses only say which container is the source, which is
        /// the destination and what each one holds. ItemsInfo is the source list in the current
        /// sort order, and every int id received from the list UI is an index into it.
        /// </summary>
        abstract class StorageState
        {
            public StorageCommand Command { get; private set; }
            public IReadOnlyList<InventoryManager.InventoryInfo> ItemsInfo { get; protected set; }
            protected ItemStorageMenu _itemStorageMenu;
            protected int _selectedId;
            protected string _sendDisposableItemMessage;
            protected string _sendItemMessage;
            protected string _sendBulkItemMessage;
            protected string _sendEquipedItemMessage;
            protected string _diposableItemFullMessage;
            protected string _itemFullMessage;

            /// <summary>
            /// Items marked for bulk transfer. Its CanAdd is wired to CanItemBulk so that a mark
            /// can be refused when the destination lacks room.
            /// </summary>
            protected ItemBulk<InventoryManager.InventoryInfo> _itemBulk = new ItemBulk<InventoryManager.InventoryInfo>();
            public StorageState(ItemStorageMenu itemStorageMenu, StorageCommand storageCommand)
            {
                Command = storageCommand;
                _itemStorageMenu = itemStorageMenu;
                _itemBulk.CanAdd = CanItemBulk;
            }

            /// <summary>
            /// Rebuilds the item list from the source container. It refreshes ItemsInfo, applies
            /// the sort, updates the sort title and the count text, and then creates one row per
            /// entry in the same order, so a row's index equals its ItemsInfo index. An empty
            /// source gets a single placeholder row that only supports cancel, and the description
            /// and consumable count panels are hidden.
            /// </summary>
            public void UpdateItemList()
            {
                ItemsInfo = GetInfo();
                // Sorting replaces ItemsInfo itself, not just the display order, because the
                // callbacks below index ItemsInfo with the row index.
                ItemsInfo = UiUtils.GetSortList(_itemStorageMenu._sortType, ItemsInfo);
                _itemStorageMenu._sortTitle.SetActive(true);
                _itemStorageMenu._sortTitleText?.SetText(UiUtils.GetSortTitle(_itemStorageMenu._sortType));
                _itemStorageMenu._inventoryCount.SetText(GetInventoryCounts());
                List<MenuListModuleParameterBase> _list =
                    new List<MenuListModuleParameterBase>();

                if (ItemsInfo.Count == 0)
                {
                    var _emptyParam = new MenuListModuleParameterBase();
                    // Placeholder row with no decide or focus callback, so ItemsInfo is never
                    // indexed while it is empty.
                    _emptyParam.SetName((string)MasterManager.MessageTexts.Find("COMMON_LIST_NULL").Text);
                    _emptyParam.cancelCallback = OnCancel;
                    _list.Add(_emptyParam);
                    _itemStorageMenu._itemDescription.gameObject.SetActive(false);
                    _itemStorageMenu._disposableItemCountRoot.SetActive(false);
                }
                else
                {
                    for (int i = 0; i < ItemsInfo.Count; i++)
                    {
                        MenuListModuleParameterBase _param = new MenuListModuleParameterBase();
                        var _itemInfo = ItemsInfo[i];
                        string _addtionText = " ×";
                        _itemStorageMenu._itemNameBuilder.Clear();

                        // extensionText starts with the item id. An owned item whose entity and
                        // owner are found then adds the owner's CharacterId, and an unowned item
                        // adds null in that place.
                        _param.extensionText.Add(_itemInfo.id);
                        if (_itemInfo.owned)
                        {
                            var _item = GetItem(_itemInfo.entityID);
                            if (_item != null)
                            {
                                CharacterEntity _owner = _item.GetOwner();
                                if (_owner != null)
                                {
                                    _param.extensionText.Add(_owner.CharacterId);
                                }
                            }
                        }
                        else
                        {
                            _param.extensionText.Add(null);
                        }

                        // Stacked consumables show as "name ×count", for example "Potion ×5", and
                        // carry null in place of a score. Non-stacked items show the plain name
                        // plus GetModTotalScore as text.
                        if (ItemsInfo[i].stack)
                        {
                            _param.SetName(_itemStorageMenu._itemNameBuilder.AppendFormat("{0}{1}{2}", _itemInfo.name, _addtionText, _itemInfo.count).ToString());
                            _param.extensionText.Add(null);
                        }
                        else
                        {
                            _param.SetName(_itemInfo.name);
                            // Non-stacked entries are looked up as entities here, and the result
                            // is used without a null check.
                            var _itemEntity = GetItem(_itemInfo.entityID);
                            _param.extensionText.Add(_itemEntity.GetModTotalScore().ToString());
                        }

                        // Rows already in the bulk set get an extra "Bulk" marker after the other
                        // extension entries.
                        if (_itemBulk.Contains(ItemsInfo[i]))
                        {
                            _param.extensionText.Add("Bulk");
                        }

                        _param.cancelCallback = OnCancel;
                        _param.decideCallback = OnDecide;
                        _param.focusCallback = OnFocus;
                        _param.function1CallBack = OnFunction1;
                        // Compare (function2) is attached only to equipment-like types;
                        // consumables and OTHER rows get no compare callback.
                        if (ItemsInfo[i].type != ItemType.DISPOSABLE && ItemsInfo[i].type != ItemType.OTHER)
                        {
                            _param.function2CallBack = OnFucntion2;
                        }
                        // The sort-cycling handler is bound to the function4 slot.
                        _param.function4CallBack = OnFunction3;

                        _list.Add(_param);
                    }
                }
                // The resume flag lets a rebuild during use keep the list's state. The fresh open
                // from the root menu passes false.
                _itemStorageMenu._itemList.Initialize(_list, 11, _itemStorageMenu._isItemListResume);
            }

            /// <summary>
            /// Handles a decide press. When anything is marked for bulk, the pressed row is ignored
            /// and a list dialog of all marked items, sorted by item type, asks to confirm
            /// SendBulkItem. Otherwise only the pressed entry is moved. A stack gets a count
            /// dialog, and a single item gets a direct move, or a confirm dialog first if the item
            /// is owned.
            /// </summary>
            protected void OnDecide(int id)
            {
                if (_itemBulk != null && _itemBulk.Count() > 0)
                {
                    List<MenuListModuleParameterBase> _bulkItemList =
                    new List<MenuListModuleParameterBase>();
                    foreach (var _bulkitem in UiUtils.GetSortList(UiUtils.SortType.ITEM_TYPE, _itemBulk.Items))
                    {
                        MenuListModuleParameterBase _param = new MenuListModuleParameterBase();

                        if (_bulkitem.stack)
                        {
                            _param.SetName(UiUtils.GetStackItemListName(_bulkitem.name, _bulkitem.count));

                            _param.extensionText.Add(_bulkitem.id);
                        }
                        else
                        {
                            _param.SetName(_bulkitem.name);

                            _param.extensionText.Add(_bulkitem.id);
                            var _item = GetItem(_bulkitem.entityID);
                            if (_bulkitem.owned)
                            {
                                CharacterEntity _owner = _item.GetOwner();
                                if (_owner != null)
                                {
                                    _param.extensionText.Add(_owner.CharacterId);
                                }
                                else
                                {
                                    _param.extensionText.Add(null);
                                }
                            }
                            else
                            {
                                _param.extensionText.Add(null);
                            }
                            _param.extensionText.Add(_item.GetModTotalScore().ToString());
                        }
                        _bulkItemList.Add(_param);
                    }
                    var _p = new MenuDialogList.MenuDialogListParam(_sendBulkItemMessage, SendBulkItem, DialogDummyCancel, _bulkItemList);

                    Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.DIALOG_LIST, MenuManager.MenuOpenType.OVERRAY, _p);
                    return;
                }

                // Stored so the dialog callbacks, which receive no row index, know which ItemsInfo
                // entry to move.
                _selectedId = id;

                var _info = ItemsInfo[id];

                if (_info.stack)
                {
                    // Shows its own OK dialog and stops when the destination cannot take this
                    // consumable.
                    if (!DisposableItemSpaceCheck(_info.id, _info.name))
                    {
                        return;
                    }
                    // The count dialog ranges from 1 to the amount that fits. For example, with
                    // Take, 20 stored, a master max of 99 and 90 already carried, the range is 1
                    // to 9.
                    int _addableValue = MaxDisposableMoveCount(_info.id, _info.count);

                    Singleton<MenuManager>.Instance.DialogOpenValue(_sendDisposableItemMessage + "\n", OnDisposableItemDialog, DialogDummyCancel, 1, _addableValue);
                }
                else
                {
                    if (!ItemSpaceCheck())
                    {
                        return;
                    }

                    // Owned means equipped by a character, so the player is asked first, because
                    // SendItem will unequip it before moving it.
                    if (_info.owned)
                    {
                        Singleton<MenuManager>.Instance.DialogOpen
                        (_sendEquipedItemMessage + "\n" + ItemsInfo[id].name, OnItemDialog, DialogDummyCancel);
                    }
                    else
                    {
                        OnItemDialog();
                    }
                }
            }

            /// <summary>
            /// Clears bulk marks before returning to the root menu, so they never carry over into
            /// the other direction's list.
            /// </summary>
            public virtual void OnCancel(int id)
            {
                _itemBulk.Clear();
                _itemStorageMenu.OnItemListCancel(id);
            }

            /// <summary>
            /// Adds the row's entry through _itemBulk.SetItem, which may be refused by CanItemBulk.
            /// Then it rebuilds with resume on so the "Bulk" marker appears in place.
            /// </summary>
            protected virtual void OnFunction1(int id)
            {
                SetItemBulk(id);
                _itemStorageMenu._isItemListResume = true;
                UpdateItemList();
            }

            /// <summary>
            /// Opens an equipment comparison overlay between the row's item and what the active
            /// character wears. A weapon is compared against all three weapon slots. A protector or
            /// collar is compared against its one slot, and any other type compares against null.
            /// Afterwards the close button is cleared and the item list suspended;
            /// ResumeMenuOverRay restores both.
            /// </summary>
            protected virtual void OnFucntion2(int id)
            {
                // Repeats the type filter from UpdateItemList, so a call through another path
                // still ignores consumables and OTHER items.
                if (ItemsInfo[id].type == ItemType.DISPOSABLE || ItemsInfo[id].type == ItemType.OTHER) { return; }

                var _pc = GameManager.GetActivePc();
                var _item = GetItem(ItemsInfo[id].entityID);
                // Nothing opens without an active character or a resolvable entity.
                if (_pc == null || _item == null)
                {
                    return;
                }

                if (_item.ItemType == ItemType.WEAPON)
                {
                    var _paramThreeToOne = new ItemCompareMenuThreeToOne.ItemCompareInfoThreeToOne
                    (_pc.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT),
                    _pc.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER),
                    _pc.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT),
                    _item, true);
                    Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.ITEM_COMPARE_THREE_TO_ONE,
                       MenuManager.MenuOpenType.OVERRAY,
                       _paramThreeToOne);
                }
                else
                {
                    ItemEntity _selectedItem = null;
                    switch (_item.ItemType)
                    {
                        case ItemType.PROTECTOR:
                            _selectedItem = _pc.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR);
                            break;
                        case ItemType.COLLAR:
                            _selectedItem = _pc.GetEquipment(CharacterEntity.EquipSlot.COLLAR);
                            break;
                    }
                    var _param = new ItemCompareMenu.ItemCompareInfo(_selectedItem, _item, false);
                    Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.ITEM_COMPARE_THREE_TO_ONE,
                       MenuManager.MenuOpenType.OVERRAY,
                       _param);
                }
                // Both steps stop input reaching this menu while the overlay is on top.
                Singleton<MenuManager>.Instance.SetCloseButtonCallBack(null);
                _itemStorageMenu._itemList.Suspend(true);
            }

            /// <summary>
            /// Steps to the next sort type and rebuilds with resume on, so ItemsInfo is re-sorted
            /// together with the rows.
            /// </summary>
            protected virtual void OnFunction3(int id)
            {
                _itemStorageMenu._sortType = UiUtils.ChangeNextSortType(_itemStorageMenu._sortType);
                _itemStorageMenu._isItemListResume = true;
                UpdateItemList();
            }

            protected virtual void OnFocus(int id)
            {
                ShowItemDetail(id);
            }

            /// <summary>
            /// Resolves an entity id from the source container; Take reads storage and Store reads
            /// the inventory.
            /// </summary>
            protected abstract ItemEntity GetItem(ulong entityId);
            /// <summary>
            /// Moves one non-stacked item. An owned item is unequipped first, so nothing stays
            /// equipped after it leaves the inventory. Then it is added to the destination and
            /// afterwards removed from the source. A missing entity means nothing happens.
            /// </summary>
            protected void SendItem(InventoryManager.InventoryInfo itemInfo)
            {

                var _item = GetItem(itemInfo.entityID);

                if (_item == null) { return; }

                if (itemInfo.owned)
                {
                    UnEquipItem(_item);
                }

                SendToDestination(_item);
                RemoveInventoryItem(_item);
            }
            /// <summary>
            /// Moves a consumable one entity at a time. If the source runs out before count, the
            /// loop stops early, so asking for 5 when 3 remain moves 3.
            /// </summary>
            protected void SendDisposableitem(string itemId, int count)
            {
                for (int i = 0; i < count; i++)
                {
                    ItemEntity _item = PopDisposableInventoryItem(itemId);
                    if (_item == null) { break; }

                    SendDisposableItemToDestination(_item);
                }
            }

            /// <summary>
            /// Moves every marked item. Stacks move as many as fit (MaxDisposableMoveCount), not a
            /// chosen count, and single items go through SendItem. Completion clears the marks and
            /// rebuilds the list once, after the whole set.
            /// </summary>
            protected void SendBulkItem()
            {
                if (_itemBulk == null) { return; }
                foreach (var _item in _itemBulk.Items)
                {
                    if (_item.stack)
                    {
                        SendDisposableitem(_item.id, MaxDisposableMoveCount(_item.id, _item.count));
                    }
                    else
                    {
                        SendItem(_item);
                    }
                }
                OnStorageActionCompleted();
            }


            /// <summary>
            /// Confirm or direct path for a single item; _selectedId must have been set by
            /// OnDecide.
            /// </summary>
            protected void OnItemDialog()
            {
                SendItem(ItemsInfo[_selectedId]);
                OnStorageActionCompleted();
            }

            /// <summary>
            /// Receives the count picked in the value dialog for the entry saved in _selectedId.
            /// </summary>
            protected void OnDisposableItemDialog(int count)
            {
                SendDisposableitem(ItemsInfo[_selectedId].id, count);
                OnStorageActionCompleted();

            }
            /// <summary>
            /// Returns how many units of a consumable the destination can still take, capped by how
            /// many the source offers. That is min(itemCount, max - destinationCount), floored at
            /// 0. With a max of 99 and a destination holding 100, it gives -1, which becomes 0.
            /// Store's max is int.MaxValue, so storing is limited only by itemCount.
            /// </summary>
            protected int MaxDisposableMoveCount(string itemId, int itemCount)
            {
                int _count = Mathf.Min(itemCount, (GetItemMaxCount(itemId) - GetDestinationDisposableCount(itemId)));
                if (_count < 0)
                {
                    _count = 0;
                }
                return _count;
            }

            /// <summary>
            /// Common ending for every transfer. It clears bulk marks, sets the menu's resume flag
            /// so the rebuild keeps its list state, and then refreshes rows from the new container
            /// contents.
            /// </summary>
            protected void OnStorageActionCompleted()
            {
                _itemBulk.Clear();
                _itemStorageMenu.OnStorageActionCompleted();
                UpdateItemList();
            }

            protected void UnEquipItem(ItemEntity item)
            {
                _itemStorageMenu.UnEquipItem(item);
            }

            /// <summary>
            /// Fills the description panel for a focused row. Stacks use the master item record and
            /// show the carried and stored counts. Single items use the live entity and hide the
            /// count panel.
            /// </summary>
            void ShowItemDetail(int id)
            {
                _itemStorageMenu._itemDescription.gameObject.SetActive(true);
                var _itemInfo = ItemsInfo[id];
                if (_itemInfo.stack)
                {
                    _itemStorageMenu._itemDescription.SetItemDescription(MasterManager.Items.Find(_itemInfo.id), true);
                    _itemStorageMenu.SetDisopsableCountActive(true);
                    _itemStorageMenu.SetBelongingDisposableItemCount(_itemInfo.id);
                }
                else
                {
                    _itemStorageMenu.SetDisopsableCountActive(false);
                    var _item = GetItem(_itemInfo.entityID);
                    _itemStorageMenu._itemDescription.SetItemDescription(_item, true);
                }
            }

            /// <summary>
            /// Blocks a consumable move in two cases: the destination's per-item stack is full
            /// (never true for Store), or the destination is full and holds none of this item. When
            /// the destination already holds some, a full destination does not block, because the
            /// units join the existing stack.
            /// </summary>
            protected bool DisposableItemSpaceCheck(string itemId, string itemName)
            {
                if (IsDisposableInventoryMax(itemId))
                {
                    Singleton<MenuManager>.Instance.DialogOpenOK(itemName + _diposableItemFullMessage);
                    return false;
                }
                else if (IsMax() && GetDestinationDisposableCount(itemId) == 0)
                {
                    Singleton<MenuManager>.Instance.DialogOpenOK(_itemFullMessage);
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Shows the full message when the destination is at capacity, and returns false in
            /// that case.
            /// </summary>
            protected bool ItemSpaceCheck()
            {
                if (IsMax())
                {
                    Singleton<MenuManager>.Instance.DialogOpenOK(_itemFullMessage);
                }
                return !IsMax();
            }
            void SetItemBulk(int id)
            {
                _itemBulk.SetItem(ItemsInfo[id]);
            }
            /// <summary>
            /// Gate used by _itemBulk before adding an entry. It refuses the entry when the
            /// destination's stack for a consumable is at int.MaxValue, or when free slots are not
            /// more than RequiredBulkSpace. A consumable the destination already holds skips the
            /// free-slot test.
            /// </summary>
            bool CanItemBulk(InventoryManager.InventoryInfo item)
            {
                if (item.stack)
                {
                    if (GetDestinationDisposableCount(item.id) >= int.MaxValue)
                    {
                        Singleton<MenuManager>.Instance.DialogOpenOK(item.name + _diposableItemFullMessage);
                        return false;
                    }
                    else if (DestinationFreeSpace() <= RequiredBulkSpace() && GetDestinationDisposableCount(item.id) == 0)
                    {
                        Singleton<MenuManager>.Instance.DialogOpenOK(_itemFullMessage);
                        return false;
                    }
                }
                else
                {
                    if (DestinationFreeSpace() <= RequiredBulkSpace())
                    {
                        Singleton<MenuManager>.Instance.DialogOpenOK(_itemFullMessage);
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Counts the destination slots the current marks need. Each marked entry needs one,
            /// except stacks the destination already holds, which merge into the existing stack.
            /// For example, three marks with one of them a consumable already in the destination
            /// need 2.
            /// </summary>
            int RequiredBulkSpace()
            {
                if (_itemBulk == null) { return 0; }
                int _count = _itemBulk.Count();
                foreach (var _bulkItem in _itemBulk.Items)
                {
                    if (_bulkItem.stack && GetDestinationDisposableCount(_bulkItem.id) != 0 && GetDestinationDisposableCount(_bulkItem.id) < int.MaxValue)
                    {
                        _count--;
                    }
                }
                return _count;
            }

            /// <summary>
            /// Source contents, unsorted; UpdateItemList applies the sort afterwards.
            /// </summary>
            protected abstract IReadOnlyList<InventoryManager.InventoryInfo> GetInfo();

            /// <summary>
            /// Units of a consumable already in the destination; 0 means it would need a new slot.
            /// </summary>
            protected abstract int GetDestinationDisposableCount(string itemId);
            protected abstract bool IsDisposableInventoryMax(string itemId);
            protected abstract int GetItemMaxCount(string itemId);
            protected abstract bool IsMax();
            protected abstract void SendToDestination(ItemEntity item);
            protected abstract void RemoveInventoryItem(ItemEntity item);
            protected abstract void SendDisposableItemToDestination(ItemEntity item);
            protected abstract ItemEntity PopDisposableInventoryItem(string itemId);
            /// <summary>
            /// Free slots in the destination, compared against RequiredBulkSpace when marking bulk
            /// items.
            /// </summary>
            protected abstract int DestinationFreeSpace();
            /// <summary>
            /// Text for the count label. Each subclass reports its source container as "count/max".
            /// </summary>
            protected abstract string GetInventoryCounts();

            /// <summary>
            /// No-op cancel handlers for dialogs; the overloads match the plain and value dialog
            /// signatures.
            /// </summary>
            protected void DialogDummyCancel() { }
            protected void DialogDummyCancel(int count) { }

        }

        /// <summary>
        /// 倉庫から取り出す際のState
        /// </summary>
        class Take : StorageState
        {
            /// <summary>
            /// Source is storage and destination is the carried inventory; messages refer to the
            /// inventory being full.
            /// </summary>
            public Take(ItemStorageMenu itemStorageMenu, StorageCommand inventoryType) : base(itemStorageMenu, inventoryType)
            {
                // Filled here so ItemsInfo is never null before the first UpdateItemList.
                ItemsInfo = GetInfo();
                _diposableItemFullMessage = (string)MasterManager.MessageTexts.Find("INVENTORY_DISPOSABLE_FULL").Text;
                _itemFullMessage = (string)MasterManager.MessageTexts.Find("INVENTORY_FULL").Text;
                _sendDisposableItemMessage = (string)MasterManager.MessageTexts.Find("STORAGE_MENU_TAKE_DISPOSABLE_DIALOG").Text;
                _sendEquipedItemMessage = string.Empty;
                _sendItemMessage = (string)MasterManager.MessageTexts.Find("STORAGE_MENU_TAKE_DIALOG").Text;
                _sendBulkItemMessage = (string)MasterManager.MessageTexts.Find("INVENTORY_BULK_TAKE_DIALOG").Text;
            }
            protected override ItemEntity GetItem(ulong entityId)
            {
                return Singleton<InventoryManager>.Instance.GetStorageItem(entityId);
            }

            protected override IReadOnlyList<InventoryManager.InventoryInfo> GetInfo()
            {
                return Singleton<InventoryManager>.Instance.GetAllStorageInfo();
            }

            protected override int GetDestinationDisposableCount(string itemId)
            {
                return Singleton<InventoryManager>.Instance.GetStackInventoryCount(itemId);
            }

            protected override bool IsMax()
            {
                return Singleton<InventoryManager>.Instance.IsInventoryMax();
            }

            protected override void SendToDestination(ItemEntity item)
            {
                Singleton<InventoryManager>.Instance.SendToInventory(item);
            }
            protected override void RemoveInventoryItem(ItemEntity item)
            {
                Singleton<InventoryManager>.Instance.RemoveStorageItem(item);
            }

            protected override void SendDisposableItemToDestination(ItemEntity item)
            {
                Singleton<InventoryManager>.Instance.SendToStackInventory(item);
            }
            protected override ItemEntity PopDisposableInventoryItem(string itemId)
            {
                return Singleton<InventoryManager>.Instance.GetStackStorageItem(itemId);
            }
            protected override int DestinationFreeSpace()
            {
                return Singleton<InventoryManager>.Instance.GetInventoryFreeSpaceCount();
            }
            protected override string GetInventoryCounts()
            {
                return Singleton<InventoryManager>.Instance.GetStorageItemCount().ToString() + "/" + Singleton<InventoryManager>.Instance.GetStorageSpaceMax();
            }
            protected override bool IsDisposableInventoryMax(string itemId)
            {
                return Singleton<InventoryManager>.Instance.IsStackInventoryDisposableItemMax(itemId);
            }
            /// <summary>
            /// Taking is capped by the item's master MaxItemCount, since the inventory stack has a
            /// per-item limit.
            /// </summary>
            protected override int GetItemMaxCount(string itemId)
            {
                return MasterManager.Items.Find(itemId).MaxItemCount;
            }
        }

        /// <summary>
        /// 倉庫に格納する際のState
        /// </summary>
        class Store : StorageState
        {
            /// <summary>
            /// Source is the carried inventory and destination is storage; messages refer to
            /// storage being full.
            /// </summary>
            public Store(ItemStorageMenu itemStorageMenu, StorageCommand inventoryType) : base(itemStorageMenu, inventoryType)
            {
                ItemsInfo = GetInfo();
                _diposableItemFullMessage = (string)MasterManager.MessageTexts.Find("STORAGE_DISPOSABLE_FULL").Text;
                _itemFullMessage = (string)MasterManager.MessageTexts.Find("STORAGE_FULL").Text;
                _sendDisposableItemMessage = (string)MasterManager.MessageTexts.Find("STORAGE_MENU_STORE_DISPOSABLE_DIALOG").Text;
                _sendEquipedItemMessage = (string)MasterManager.MessageTexts.Find("STORAGE_MENU_STORE_EQUIPED_DIALOG").Text;
                _sendItemMessage = (string)MasterManager.MessageTexts.Find("STORAGE_MENU_STORE_DIALOG").Text;
                _sendBulkItemMessage = (string)MasterManager.MessageTexts.Find("INVENTORY_BULK_STORE_DIALOG").Text;
            }

            protected override ItemEntity GetItem(ulong entityId)
            {
                return Singleton<InventoryManager>.Instance.GetInventoryItem(entityId);
            }

            protected override IReadOnlyList<InventoryManager.InventoryInfo> GetInfo()
            {
                return Singleton<InventoryManager>.Instance.GetAllInventoryInfo();
            }

            protected override int GetDestinationDisposableCount(string itemId)
            {
                return Singleton<InventoryManager>.Instance.GetStackStorageCount(itemId);
            }

            protected override bool IsMax()
            {
                return Singleton<InventoryManager>.Instance.IsStorageMax();
            }

            protected override void SendToDestination(ItemEntity item)
            {
                Singleton<InventoryManager>.Instance.SendToStorage(item);
            }

            protected override void SendDisposableItemToDestination(ItemEntity item)
            {
                Singleton<InventoryManager>.Instance.SendToStackStorage(item);
            }

            protected override void RemoveInventoryItem(ItemEntity item)
            {
                Singleton<InventoryManager>.Instance.RemoveInventoryItem(item);
            }

            protected override ItemEntity PopDisposableInventoryItem(string itemId)
            {
                return Singleton<InventoryManager>.Instance.GetStackInventoryItem(itemId);
            }
            protected override int DestinationFreeSpace()
            {
                return Singleton<InventoryManager>.Instance.GetStorageFreeSpaceCount();
            }
            protected override string GetInventoryCounts()
            {
                return Singleton<InventoryManager>.Instance.GetInventoryItemCount().ToString() + "/" + Singleton<InventoryManager>.Instance.GetInventorySpaceMax();
            }

            /// <summary>
            /// Storage stacks have no per-item cap here, so this check never blocks storing.
            /// </summary>
            protected override bool IsDisposableInventoryMax(string itemId)
            {
                return false;
            }
            /// <summary>
            /// With int.MaxValue as the max, MaxDisposableMoveCount is bounded only by the carried
            /// count.
            /// </summary>
            protected override int GetItemMaxCount(string itemId)
            {
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Values match the root menu row order (store row at index 0, take row at index 1),
        /// because OpenItemList casts the row index to this enum.
        /// </summary>
        enum StorageCommand
        {
            STORE = 0,
            TAKE_OUT = 1
        }

        /// <summary>
        /// Creates both states and, on first use of this menu ID, stores the default sort type in
        /// MenuManager so that MenuStart can read a value.
        /// </summary>
        void Initialize()
        {
            _itemDescription.gameObject.SetActive(false);
            _takeState = new Take(this, StorageCommand.TAKE_OUT);
            _storeState = new Store(this, StorageCommand.STORE);
            if (!Singleton<MenuManager>.Instance.IsRegisteredListSortType(GetMenuID().ToString()))
            {
                Singleton<MenuManager>.Instance.SetListSortType(GetMenuID().ToString(), _sortType);
            }
        }

        /// <summary>
        /// Builds the two-row root menu. Row order must match StorageCommand, because both rows
        /// share OpenItemList and tell themselves apart only by index.
        /// </summary>
        void MakeRootMenu()
        {
            List<MenuListModuleParameterBase> _list =
                new List<MenuListModuleParameterBase>();

            var _paramB = new MenuListModuleParameterBase();

            _paramB.SetName((string)MasterManager.MessageTexts.Find("STORAGE_MENU_STORE").Text);
            _paramB.decideCallback = OpenItemList;
            _paramB.cancelCallback = OnActionCancel;
            _list.Add(_paramB);


            var _paramA = new MenuListModuleParameterBase();

            _paramA.SetName((string)MasterManager.MessageTexts.Find("STORAGE_MENU_TAKE").Text);
            _paramA.decideCallback = OpenItemList;
            _paramA.cancelCallback = OnActionCancel;
            _list.Add(_paramA);

            // Passes 7 together with the rows to the root list's Initialize.
            _rootMenu.Initialize(_list, 7);
            _currentLsit = _rootMenu;
            _isItemListResume = false;
        }

        void ChangeState(StorageCommand command)
        {
            switch (command)
            {
                case StorageCommand.STORE:
                    _currentState = _storeState;
                    break;
                case StorageCommand.TAKE_OUT:
                    _currentState = _takeState;
                    break;
            }

        }

        /// <summary>
        /// Suspends the root list, picks the direction from the row index and builds the item list
        /// fresh with resume off. Then it sets the button guide for decide, back, compare,
        /// bulk-select and sort. The close button returns to the root menu.
        /// </summary>
        void OpenItemList(int id)
        {
            _rootMenu.Suspend();
            _currentLsit = _itemList;
            _isItemListResume = false;
            ChangeState((StorageCommand)id);
            _currentState.UpdateItemList();
            _itemList.gameObject.SetActive(true);
            _menuListPosition.ShowPosition2();
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_X, (string)MasterManager.MessageTexts.Find("ITEMCOMPARE_TITLE").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_Y, (string)MasterManager.MessageTexts.Find("INVENTORY_BULK_SELECT").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_R, (string)MasterManager.MessageTexts.Find("INVENTORY_ITEM_SORT").Text);
            Singleton<MenuManager>.Instance.UpdateButtonGuide();
            Singleton<MenuManager>.Instance.SetCloseButtonCallBack(() => { OnItemListCancel(0); });
        }

        void OnActionCancel(int id)
        {
            MenuClose();
        }

        void SetDisopsableCountActive(bool active)
        {
            _disposableItemCountRoot.SetActive(active);
        }

        /// <summary>
        /// Shows the carried count against the master max, for example "12/99", and the stored
        /// count, read from both containers whatever the current direction.
        /// </summary>
        void SetBelongingDisposableItemCount(string itemId)
        {
            StringBuilder builder = new StringBuilder();
            builder.Clear();
            int _inventoryCount = Singleton<InventoryManager>.Instance.GetStackInventoryCount(itemId);
            int _maxCount = MasterManager.Items.Find(itemId).MaxItemCount;

            builder.Append(_inventoryCount);
            builder.Append("/");
            builder.Append(_maxCount);

            _disposableItemInventoryCount.SetText(builder.ToString());
            _disposableItemStorageCount.SetText(Singleton<InventoryManager>.Instance.GetStackStorageCount(itemId).ToString());
        }

        /// <summary>
        /// Returns to the root menu. It hides the item list, description, count panel and sort
        /// title, makes the root list current again and resets the guide to decide and back. It
        /// leaves bulk marks as they are; StorageState.OnCancel clears them before calling here.
        /// </summary>
        void OnItemListCancel(int id)
        {
            _itemList.gameObject.SetActive(false);
            _itemDescription.gameObject.SetActive(false);
            _disposableItemCountRoot.SetActive(false);
            _sortTitle.SetActive(false);
            _rootMenu.Resume();
            _isItemListResume = false;
            _currentLsit = _rootMenu;
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            Singleton<MenuManager>.Instance.UpdateButtonGuide();
            Singleton<MenuManager>.Instance.SetCloseButtonCallBack(null);
        }

        /// <summary>
        /// 装備されていたアイテムを外す。
        /// </summary>
        void UnEquipItem(ItemEntity item)
        {
            // Items without an owner are skipped. Otherwise the item is removed from its slot, and
            // the owner is given an empty weapon through UiUtils.EquipEmptyWeapon.
            if (!UiUtils.IsOwned(item)) { return; }
            var _owner = item.GetOwner();
            _owner.Unequip(UiUtils.GetEquipSlot(_owner, item));
            UiUtils.EquipEmptyWeapon(_owner);
        }

        /// <summary>
        /// Only raises the resume flag; the state's own completion handler then rebuilds the list.
        /// </summary>
        void OnStorageActionCompleted()
        {
            _isItemListResume = true;
        }

        /// <summary>
        /// Runs before the menu starts, so both states exist before MenuStart or any input.
        /// </summary>
        public override void MenuInitualize()
        {
            Initialize();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// Resets the visible layout to the root menu and restores the saved sort type, so the
        /// first list opened uses it.
        /// </summary>
        public override void MenuStart()
        {
            _menuListPosition.ShowPosition1();
            MakeRootMenu();
            SetDisopsableCountActive(false);
            _sortTitle.SetActive(false);
            _sortType = Singleton<MenuManager>.Instance.GetListSortType(GetMenuID().ToString());

            Singleton<MenuManager>.Instance.OpenButtonGuide();
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            Singleton<MenuManager>.Instance.UpdateButtonGuide();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// Waits for the in-animation to finish before advancing the sequence, so input does not
        /// start during the transition.
        /// </summary>
        public override void MenuIn()
        {
            _menuInOutAnimator.SetTrigger("MenuIn");
            StartCoroutine(WaitAnimation(_menuInOutAnimator, () => { Singleton<MenuManager>.Instance.MenuSequenceNext(this); }));
        }

        /// <summary>
        /// Only the current list receives per-frame input, so the root and item lists never react
        /// together.
        /// </summary>
        public override void MenuUpdate()
        {
            _currentLsit.ModuleUpdate();
        }

        /// <summary>
        /// Saves the sort type so the next opening of this menu starts with the same order.
        /// </summary>
        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.SetListSortType(GetMenuID().ToString(), _sortType);
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            _menuInOutAnimator.SetTrigger("MenuOut");
            StartCoroutine(WaitAnimation(_menuInOutAnimator, () => { Singleton<MenuManager>.Instance.MenuSequenceNext(this); }));
        }

        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.CloseButtonGuide();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// Called when an overlay on top of this menu closes. It resumes the item list, restores
        /// the full guide, and points the close button at the current state's OnCancel, which also
        /// clears bulk marks.
        /// </summary>
        public override void ResumeMenuOverRay()
        {
            Singleton<MenuManager>.Instance.SetCloseButtonCallBack(() => { _currentState.OnCancel(0); });
            _itemList.Resume();
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_X, (string)MasterManager.MessageTexts.Find("ITEMCOMPARE_TITLE").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_Y, (string)MasterManager.MessageTexts.Find("INVENTORY_BULK_SELECT").Text);
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_R, (string)MasterManager.MessageTexts.Find("INVENTORY_ITEM_SORT").Text);
            Singleton<MenuManager>.Instance.UpdateButtonGuide();
        }
    }
}
