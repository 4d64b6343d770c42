/*
 * Holds one container of the player's items in two forms: individual ItemEntity objects in a list,
 * and per-ID counts in a dictionary seeded with every master item ID at zero. Initialize has to
 * run first, because stack additions are only accepted for IDs already present in the dictionary.
 * SendToInventoryAutoDivide sends DISPOSABLE and OTHER items to the counts and every other type to
 * the list. Capacity is measured in slots: each list entity takes one slot, and each ID with a
 * positive count takes one slot however large its count. A successful add notifies MenuManager
 * when an instance exists, and a full box opens the inventory management overlay with the rejected
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// プレイヤーのインベントリにてボックス
    /// </summary>
    public class InventoryBox
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="boxMax"></param>
        public void Initialize(int boxMax = 32)
        {
            // Overwrites the field default of 32; every capacity check reads this value, so a box
            // used before Initialize is capped at 32.
            INVENTORY_MAX = boxMax;

            InitializeInventoryItemList();

            // Rebuilds the counts from the master, so any stack counts held before this call are
            // reset to zero.
            InitializeStackItemDictionary();
        }

        /// <summary>
        /// リスト初期化
        /// </summary>
        private void InitializeInventoryItemList()
        {
            // Drops every held entity; stack counts are reset separately by
            // InitializeStackItemDictionary.
            _inventoryItemList.Clear();
        }

        /// <summary>
        /// アイテム数デバッグ表示
        /// </summary>
        public void InventoryItemTest()
        {
            Debug.LogWarning("所持可能最大数：" + INVENTORY_MAX);
            // cnt is the list position printed next to each name; stack counts are not logged.
            var cnt = 0;
            foreach (var item in _inventoryItemList)
            {
                Debug.LogWarning(item.PublicName + " (" + cnt + ")");
                cnt++;
            }
        }

        /// <summary>
        /// スタックアイテム用辞書初期化
        /// </summary>
        private void InitializeStackItemDictionary()
        {
            var items = MasterManager.Items.List;

            // With an empty master the method returns before Clear, so whatever counts the
            // dictionary held are kept.
            if (items.Count == 0)
            {
                return;
            }

            _stackItemDictionary.Clear();
            foreach (var item in items)
            {
                // Every master ID gets an entry at zero, which is what lets SendToStackInventory
                // accept that ID later.
                _stackItemDictionary.Add(item.ItemId, 0);
            }
        }

        /// <summary>
        /// スタックアイテム用辞書更新
        /// </summary>
        public void UpdateStackItemDictionary()
        {
            // Adds a zero entry for each master ID not yet present and leaves existing counts
            // untouched, so it can run after new master items load without losing what is held;
            // IDs no longer in the master stay in the dictionary.
            foreach (var item in MasterManager.Items.List)
            {
                if (_stackItemDictionary.ContainsKey(item.ItemId) == false)
                {
                    Debug.Log("スタックアイテム用辞書更新:" + item.ItemId);
                    _stackItemDictionary.Add(item.ItemId, 0);
                }
            }
        }

        /// <summary>
        /// アイテムをインベントリに追加(OTHER,DISPOSABLEは自動でスタック)
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool SendToInventoryAutoDivide(ItemEntity itemEntity)
        {
            bool result = false;

            if (itemEntity.ItemType == ItemType.DISPOSABLE || itemEntity.ItemType == ItemType.OTHER)
            {
                // SendToStackInventory returns nothing, so success is read from the stack count
                // rising; a full bag or an ID missing from the master reports false here.
                var beforeCount = GetStackInventoryCount(itemEntity.ItemId);
                SendToStackInventory(itemEntity);
                result = GetStackInventoryCount(itemEntity.ItemId) > beforeCount;
            }
            else
            {
                // Every other type goes to the entity list and is subject to its slot check.
                result = SendToInventory(itemEntity);
            }

            return result;
        }

        /// <summary>
        /// アイテムをインベントリに追加
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool SendToInventory(ItemEntity itemEntity)
        {
            // Counts slots from both the list and the positive stacks, so a box holding 40
            // entities plus 2 stack IDs is full at a cap of 42.
            if (GetInventoryItemCount() >= INVENTORY_MAX)
            {
                Debug.LogWarning("ITEM COUNT MAX.");

                if (MenuManager.Instance != null)
                {
                    // The rejected item is passed as the menu's startup data so the management
                    // menu can offer to swap it in; nothing is added.
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.INVENTORY_MANAGEMENT, MenuManager.MenuOpenType.OVERRAY,
                        itemEntity, null);
                }

                return false;
            }

            if (MenuManager.Instance != null)
            {
                // Notification comes before the add but only after the capacity check passed, so a
                // rejected item never reaches ItemGet.
                MenuManager.Instance.ItemGet(itemEntity);
            }

            _inventoryItemList.Add(itemEntity);

            return true;
        }

        /// <summary>
        /// アイテムをスタックインベントリに追加(カウント)
        /// </summary>
        /// <param name="itemEntity"></param>
        public void SendToStackInventory(ItemEntity itemEntity)
        {
            // currentIndex is the used slot count, not a list index.
            var currentIndex = GetInventoryItemCount();

            // An ID already held occupies its slot, so more of it is accepted here even in a full
            // box; only a new ID needs a free slot. Example with cap 42 and 42 slots used, one of
            // them a potion stack: another potion raises that count, a first ore is refused.
            if (GetStackInventoryCount(itemEntity.ItemId) == 0 && currentIndex >= INVENTORY_MAX)
            {
                Debug.LogWarning("ITEM COUNT MAX.");
                MenuManager.Instance.MenuOpen(MenuManager.MenuID.INVENTORY_MANAGEMENT, MenuManager.MenuOpenType.OVERRAY,
                    itemEntity, null);

                return;
            }

            //マスタに定義されていないアイテムは追加できない
            if (_stackItemDictionary.ContainsKey(itemEntity.ItemId) == false)
            {
                return;
            }

            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.ItemGet(itemEntity);
            }

            // The count is the only record kept; the passed entity itself is not stored, so any
            // per-instance data on it does not survive.
            _stackItemDictionary[itemEntity.ItemId]++;

            itemEntity = null;
        }

        /// <summary>
        /// スタックアイテム使用(消費)
        /// </summary>
        /// <param name="ItemID"></param>
        public ItemEntity GetStackInventoryItem(string ItemID)
        {
            // IDs unknown to the master return null without touching any count.
            if (_stackItemDictionary.ContainsKey(ItemID) == false)
            {
                return null;
            }

            ItemEntity itemEntity = null;

            // A zero count also yields null; otherwise one unit is taken and a fresh ItemEntity
            // built from the ID is returned, not the instance that was added.
            if (_stackItemDictionary[ItemID] > 0)
            {
                _stackItemDictionary[ItemID]--;

                itemEntity = new ItemEntity(ItemID);
            }

            return itemEntity;
        }

        /// <summary>
        /// スタックアイテム使用(消費)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool RemoveStackInventoryItem(string ItemID, int removeCount = 1)
        {
            bool successFlag = false;

            // Unknown IDs count as zero, so they fail here for any removeCount of 1 or more.
            // Example: holding 3 and removing 5 returns false and leaves 3.
            if (GetStackInventoryCount(ItemID) < removeCount)
            {
                return false;
            }

            // Reaching zero keeps the key but frees the slot, since only positive counts are
            // counted as slots.
            _stackItemDictionary[ItemID] -= removeCount;
            successFlag = true;

            //ディスポーザブルアイテムの表示を更新する
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.UpdateDisposbaleItemuHud();
            }


            return successFlag;
        }

        /// <summary>
        /// スタックアイテムに同じIDのアイテムのアイテムが何個あるかを調べる
        /// </summary>
        /// <param name="ItemID"></param>
        public int GetStackInventoryCount(string ItemID)
        {
            // Returns 0 both for IDs absent from the dictionary and for IDs held at zero, so
            // callers cannot tell the two apart.
            if (_stackItemDictionary.ContainsKey(ItemID) == false)
            {
                return 0;
            }

            var count = _stackItemDictionary[ItemID];
            return count;
        }

        /// <summary>
        /// アイテムIDのカウント数
        /// </summary>
        /// <returns></returns>
        public int GetStackInventoryItemIdCount()
        {
            int count = 0;
            // Counts IDs with a positive count, which is the number of slots the stacks use; a
            // held ID adds exactly one whatever its count.
            var addItemList = _stackItemDictionary.Keys.ToList();
            foreach (var itemId in addItemList)
            {
                if (_stackItemDictionary[itemId] > 0)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// アイテムを発見していたらtrue(インベントリーではなく発見状況フラグ)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool IsFindInventory(string ItemID)
        {
            bool isFind = false;

            // Scans the whole list for a matching ID, then also treats a positive stack count as
            // found.
            foreach (var item in _inventoryItemList)
            {
                if (item.ItemId == ItemID)
                {
                    isFind = true;
                }
            }

            if (_stackItemDictionary[ItemID] > 0)
            {
                isFind = true;
            }

            return isFind;
        }

        /// <summary>
        /// リストアイテム削除(スタックアイテムは削除できない)(現状武器と防具の分解にのみ使用)
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool RemoveInventoryItem(ItemEntity itemEntity)
        {
            var isSuccess = false;

            // Matches by reference, not by ID, so another entity of the same item is left alone;
            // walking backwards keeps RemoveAt from shifting unvisited entries, and every
            // occurrence of that reference is removed.
            for (var i = _inventoryItemList.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(_inventoryItemList[i], itemEntity))
                {
                    _inventoryItemList.RemoveAt(i);
                    isSuccess = true;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// インベントリいっぱいか
        /// </summary>
        public bool IsInventoryMax()
        {
            bool isMax = false;
            // Uses the same slot count as the add checks, so true means a new entity or a new
            // stack ID would be refused.
            if (GetInventoryItemCount() >= INVENTORY_MAX)
            {
                isMax = true;
            }

            return isMax;
        }

        /// <summary>
        /// インベントリ内アイテム要素数取得
        /// </summary>
        public int GetInventoryItemCount()
        {
            var count1 = _inventoryItemList.Count;
            var count2 = GetStackInventoryItemIdCount();

            // Example: 3 entities plus stacks of 5 potions and 2 ores give 3 + 2 = 5 slots.
            return count1 + count2;
        }

        /// <summary>
        /// インベントリ内のアイテムを取得する
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ItemEntity> GetInventoryItems()
        {
            // Returns the live list itself typed as read-only, so the caller sees later adds and
            // removals.
            return _inventoryItemList;
        }

        /// <summary>
        /// インベントリ内のアイテムを取得する(ItemType使用バージョン)
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ItemEntity> GetInventoryItems(ItemType type)
        {
            // Builds a new list, so the result is a snapshot that later changes do not affect.
            var list = new List<ItemEntity>();

            foreach (var item in _inventoryItemList)
            {
                if (item.ItemType == type)
                {
                    list.Add(item);
                }
            }


            return list;
        }

        /// <summary>
        /// エンティティIDからアイテムを取得する
        /// </summary>
        /// <returns></returns>
        public ItemEntity GetInventoryItem(ulong entityID)
        {
            // Returns the first entity with the given EntityId, or null when none matches.
            foreach (var item in _inventoryItemList)
            {
                if (item.EntityId == entityID)
                {
                    return item;
                }
            }


            return null;
        }

        /// <summary>
        /// インベントリ内のアイテム情報リストを取得する
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<InventoryManager.InventoryInfo> GetInventoryInfo(ItemType type)
        {
            var list = new List<InventoryManager.InventoryInfo>();

            // For the two stacked types the rows come from the dictionary, one per ID whose count
            // is positive and whose master type matches; entities of those types sitting in the
            // list are not reported by this branch.
            if (type == ItemType.DISPOSABLE ||
                type == ItemType.OTHER)
            {
                var itemIdList = _stackItemDictionary.Keys.ToList();
                foreach (var itemId in itemIdList)
                {
                    var master = MasterManager.Items.Find(itemId);
                    var count = _stackItemDictionary[itemId];

                    if (master.ItemType == type && count > 0)
                    {
                        var info = new InventoryManager.InventoryInfo();
                        var param = MasterManager.Items.Dict[itemId];
                        info.name = param.PublicName;
                        info.id = param.ItemId;
                        info.count = count;
                        info.stack = true;
                        // Stack rows carry entity ID 0 and are never marked owned; count is the
                        // stack size.
                        info.entityID = 0;
                        info.owned = false;
                        info.type = type;

                        list.Add(info);
                    }
                }
            }
            else
            {
                foreach (var item in _inventoryItemList)
                {
                    if (item.ItemType == type)
                    {
                        var info = new InventoryManager.InventoryInfo();
                        var param = MasterManager.Items.Dict[item.ItemId];
                        info.name = param.PublicName;
                        info.id = param.ItemId;
                        // Entity rows are one per instance with count 1, and owned comes from the
                        // entity's owner.
                        info.count = 1;
                        info.entityID = item.EntityId;
                        info.stack = false;
                        info.owned = IsOwned(item);
                        info.type = item.ItemType;

                        list.Add(info);
                    }
                }
            }

            return list;
        }

        public IReadOnlyList<InventoryManager.InventoryInfo> GetAllInventoryInfo()
        {
            var list = new List<InventoryManager.InventoryInfo>();
            // Calls GetInventoryInfo once per ItemType value in the order Enum.GetValues returns
            // them and concatenates the rows.
            var types = System.Enum.GetValues(typeof(ItemType));

            foreach (ItemType type in types)
            {
                list.AddRange(GetInventoryInfo(type));
            }

            return list;
        }

        /// <summary>
        /// インベントリ内からアイテムを探して返す(Stack)
        /// </summary>
        public ItemEntity GetInventoryItem(InventoryManager.InventoryInfo info, bool stackInventoryFlag = false)
        {
            // Entity rows are matched by entity ID first.
            foreach (var item in _inventoryItemList)
            {
                if (info.entityID == item.EntityId)
                {
                    return item;
                }
            }

            if (stackInventoryFlag == false)
            {
                return null;
            }

            // With the flag set, a stack row falls through to GetStackInventoryItem, which takes
            // one unit off the count, so this lookup consumes an item.
            return GetStackInventoryItem(info.id);
        }

        private bool IsOwned(ItemEntity entity)
        {
            // The cast requires ItemEntity to implement CharacterEntity.IItemOwnership; a non-null
            // owner means a character holds the entity.
            return ((CharacterEntity.IItemOwnership)entity).GetOwner() != null;
        }

        /// <summary>
        /// インベントリ内の通常アイテム売値合計
        /// </summary>
        public int GetSellPriceAllInventoryItems()
        {
            int price = 0;

            foreach (var item in _inventoryItemList)
            {
                // Entities contribute their own Price.
                price += item.Price;
            }

            var addItemList = _stackItemDictionary.Keys.ToList();
            // Stacks are priced from the master, found by a linear scan for each ID. Example: two
            // entities at 100 and 3 potions at a master price of 20 give 200 + 60 = 260.
            foreach (var itemId in addItemList)
            {
                var items = MasterManager.Items.List;
                foreach (var item in items)
                {
                    if (itemId == item.ItemId)
                    {
                        price += item.Price * _stackItemDictionary[itemId];
                        break;
                    }
                }
            }

            return price;
        }

        /// <summary>
        /// インベントリの空き数
        /// </summary>
        public int GetFreeSpaceCount()
        {
            // Example: cap 42 with 40 slots used gives 2.
            var count = INVENTORY_MAX - GetInventoryItemCount();

            return count;
        }

        /// <summary>
        /// チェックに引っかかるとからtrueを返す
        /// </summary>
        /// <param name="ItemID"></param>
        public bool CheckHealItem(string ItemID)
        {
            // Every path returns true except one: an HP_RECOVERY effect while the active PC's Hp
            // is at or above GetMaxHp returns false. Missing master data, an empty effect ID and
            // other effect types all give true.
            ItemEntity entity = new ItemEntity(ItemID);

            if (entity == null)
            {
                return true;
            }

            var itemParam = MasterManager.Items.Find(entity.ItemId);

            if (itemParam == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(itemParam.ItemEffectId))
            {
                return true;
            }

            var itemEffectParam = MasterManager.ItemEffects.Find(itemParam.ItemEffectId);

            if (itemEffectParam == null)
            {
                return true;
            }

            if (itemEffectParam.EffectType == ItemEffectType.HP_RECOVERY)
            {
                ////HP回復
                CharacterEntity characterEntity = GameManager.GetActivePc();

                if (characterEntity.Hp >= characterEntity.GetMaxHp())
                {
                    return false;
                }
            }

            return true;
        }

        #region メンバ変数

        //スタックアイテム用辞書
        private Dictionary<string, int> _stackItemDictionary = new Dictionary<string, int>();

        //アイテム用リスト
        private List<ItemEntity> _inventoryItemList = new List<ItemEntity>();

        //最大アイテム数
        private int INVENTORY_MAX = 32;

        #endregion
    }
}
