/*
 * Keeps the player's items in two InventoryBox instances, a bag capped at ITEM_MAX and a storage
 * capped at STORAGE_MAX, and exposes them through the singleton. Initialize has to run before use,
 * since it sets each cap and seeds each box's stack counts from the master; until then the boxes
 * are capped at 32 and refuse stack adds. Bag methods forward to _itemBox, and several of them
 * also refresh the disposable-item HUD. Storage methods forward to _storageBox with no HUD refresh
 * of their own and none of the money or special-item handling. UpdateStackItemMaster refreshes
 * both boxes after the master item list grows.
 */
using System.Collections.Generic;
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
	/// プレイヤーのアイテム所持アイテムを管理する
	/// </summary>
    public class InventoryManager : Singleton<InventoryManager>
    {
        /// <summary>
        /// Slot cap of the player bag, also returned by GetInventorySpaceMax.
        /// </summary>
        private const int ITEM_MAX = 42;

        /// <summary>
        /// Slot cap of the storage box, also returned by GetStorageSpaceMax.
        /// </summary>
        private const int STORAGE_MAX = 128;

        #region プレイヤーアイテム
        /// <summary>
        /// プレイヤーキャラクター用インベントリ
        /// </summary>
        InventoryBox _itemBox = new InventoryBox();

        //storage
        InventoryBox _storageBox = new InventoryBox();

        /// <summary>
        /// インベントリ情報
        /// </summary>
        public class InventoryInfo
        {
            /// <summary>
            /// 名称
            /// </summary>
            public string name = "";

            /// <summary>
            /// Item ID, filled from the master parameter for both kinds of row.
            /// </summary>
            public string id = "";

            /// <summary>
            /// Stack size for stack rows, 1 for entity rows.
            /// </summary>
            public int count = 0;

            /// <summary>
            /// Entity ID for entity rows, 0 for stack rows.
            /// </summary>
            public ulong entityID;

            /// <summary>
            /// True for rows built from the per-ID counts.
            /// </summary>
            public bool stack = false;

            /// <summary>
            /// True when an entity row's item has an owner; stack rows are always false.
            /// </summary>
            public bool owned = false;

            /// <summary>
            /// Stack rows take the requested type; entity rows copy the entity's own type.
            /// </summary>
            public ItemType type = ItemType.DISPOSABLE;
        }

        #endregion

        #region インベントリ関連メソッド

        public void Initialize()
        {
            // Both boxes seed their counts from MasterManager.Items; if that list is still empty,
            // the counts stay empty and stack adds are refused.
            _itemBox.Initialize(ITEM_MAX);
            _storageBox.Initialize(STORAGE_MAX);
        }

        /// <summary>
        /// アイテムをインベントリに追加(OTHER,DISPOSABLEは自動でスタック)
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool SendToInventoryAutoDivide(ItemEntity itemEntity)
        {
            // Money is never stored: its Count is added as gold, and the call reports success.
            if (itemEntity.ItemType == ItemType.MONEY)
            {
                int value = itemEntity.Count;
                GameManager.AddGold(value);
                if (MenuManager.Instance != null)
                {
                    MenuManager.Instance.GoldGet(value);
                }

                return true;
            }

            // This ID is counted in an integer flag instead of the bag, so it needs no slot.
            if (itemEntity.ItemId == "DOID_EXTEND_ITEM_025")
            {
                //エルタニン持ち帰りエキス
                int goldBoxItemCount = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_007");

                // The flag stops at 99999: at 99998 the add succeeds and sets 99999, while at
                // 99999 it returns false and nothing changes.
                if (goldBoxItemCount < 99999)
                {
                    FlagManager.SetFlag("SF_EXTEND_FLAG_007", goldBoxItemCount + 1);
                    if (MenuManager.Instance != null)
                    {
                        MenuManager.Instance.ItemGet(itemEntity);
                    }
                    return true;
                }

                return false;
            }

            // Everything else goes through the box, which picks the list or the stacks by type.
            var result = _itemBox.SendToInventoryAutoDivide(itemEntity);

            if (MenuManager.Instance != null)
            {
                // The HUD is refreshed whether or not the add succeeded.
                MenuManager.Instance.UpdateDisposbaleItemuHud();
            }

            return result;
        }

        /// <summary>
        /// アイテムをインベントリに追加
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool SendToInventory(ItemEntity itemEntity)
        {
            // No HUD refresh here, unlike the stack paths.
            return _itemBox.SendToInventory(itemEntity);

        }

        /// <summary>
        /// アイテムをスタックインベントリに追加(カウント)
        /// </summary>
        /// <param name="itemEntity"></param>
        public void SendToStackInventory(ItemEntity itemEntity)
        {
            // The box returns nothing, so callers cannot tell from this call whether the count
            // rose; comparing GetStackInventoryCount before and after shows it.
            _itemBox.SendToStackInventory(itemEntity);

            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.UpdateDisposbaleItemuHud();
            }
        }

        /// <summary>
        /// スタックアイテム使用(消費)
        /// </summary>
        /// <param name="ItemID"></param>
        public ItemEntity GetStackInventoryItem(string ItemID)
        {
            // Takes one unit and refreshes the HUD, returning null when none was held.
            var result = _itemBox.GetStackInventoryItem(ItemID);

            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.UpdateDisposbaleItemuHud();
            }

            return result;
        }

        /// <summary>
        /// スタックアイテム使用(消費)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool RemoveStackInventoryItem(string ItemID, int removeCount = 1)
        {
            // The box itself refreshes the HUD after a successful removal, so this wrapper adds no
            // refresh.
            return _itemBox.RemoveStackInventoryItem(ItemID, removeCount);
        }

        /// <summary>
        /// スタックアイテムに同じIDのアイテムのアイテムが何個あるかを調べる
        /// </summary>
        /// <param name="ItemID"></param>
        public int GetStackInventoryCount(string ItemID)
        {
            return _itemBox.GetStackInventoryCount(ItemID);
        }

        public int GetStackInventoryItemIdCount()
        {
            return _itemBox.GetStackInventoryItemIdCount();
        }

        /// <summary>
        /// アイテムを発見していたらtrue(インベントリーではなく発見状況フラグ)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool IsFindInventory(string ItemID)
        {
            return _itemBox.IsFindInventory(ItemID);
        }

        /// <summary>
        /// ディスポーザルアイテム所持最大数に達しているか(戦闘中の所持更新で超えてないかをチェックする用)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool IsStackInventoryDisposableItemMax(string ItemID)
        {
            // IDs absent from the master are never reported as at max.
            if(MasterManager.Items.Dict.ContainsKey(ItemID) == false)
            {
                return false;
            }

            var itemMax = MasterManager.Items.Dict[ItemID].MaxItemCount;

            // Example with MaxItemCount 10: holding 9 returns false, holding 10 or more returns
            // true. The add methods never read MaxItemCount, so the per-item limit is checked only
            // here.
            if (GetStackInventoryCount(ItemID) < itemMax)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// リストアイテム削除(スタックアイテムは削除できない)(現状武器と防具の分解にのみ使用)
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool RemoveInventoryItem(ItemEntity itemEntity)
        {
            // Removal is by reference, so the caller has to pass the instance held in the bag,
            // such as one returned by GetInventoryItem.
            return _itemBox.RemoveInventoryItem(itemEntity);
        }

        /// <summary>
        /// インベントリいっぱいか
        /// </summary>
        public bool IsInventoryMax()
        {
            return _itemBox.IsInventoryMax();
        }

        /// <summary>
        /// インベントリ内アイテム要素数取得
        /// </summary>
        public int GetInventoryItemCount()
        {
            return _itemBox.GetInventoryItemCount();
        }

        /// <summary>
        /// インベントリ内のアイテムを取得する
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ItemEntity> GetInventoryItems()
        {
            // Returns the bag's live list, not a copy.
            return _itemBox.GetInventoryItems();
        }

        /// <summary>
        /// インベントリ内のアイテムを取得する(ItemType使用バージョン)
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ItemEntity> GetInventoryItems(ItemType type)
        {
            return _itemBox.GetInventoryItems(type);
        }

        /// <summary>
        /// エンティティIDからアイテムを取得する
        /// </summary>
        /// <returns></returns>
        public ItemEntity GetInventoryItem(ulong entityID)
        {
            return _itemBox.GetInventoryItem(entityID);
        }

        /// <summary>
        /// インベントリ内のアイテム情報リストを取得する
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<InventoryInfo> GetInventoryInfo(ItemType type)
        {
            return _itemBox.GetInventoryInfo(type);
        }

        /// <summary>
        /// インベントリ内のアイテム情報リストを全て取得する
        /// </summary>
        /// <returns>アイテム</returns>
        public IReadOnlyList<InventoryInfo> GetAllInventoryInfo()
        {
            return _itemBox.GetAllInventoryInfo();
        }

        /// <summary>
        /// インベントリ内からアイテムを探して返す(Stack)
        /// </summary>
        public ItemEntity GetInventoryItem(InventoryInfo info, bool stackInventoryFlag = false)
        {
            // With stackInventoryFlag true, a stack row consumes one unit from the bag, and unlike
            // GetStackInventoryItem no HUD refresh follows.
            return _itemBox.GetInventoryItem(info, stackInventoryFlag);
        }

        /// <summary>
        /// インベントリの空き数
        /// </summary>
        public int GetInventoryFreeSpaceCount()
        {
            return _itemBox.GetFreeSpaceCount();
        }

        /// <summary>
        /// チェックに引っかかるとからtrueを返す
        /// </summary>
        /// <param name="ItemID"></param>
        public bool CheckHealItem(string ItemID)
        {
            // Returns false only for an HP recovery item while the active PC is at full HP.
            return _itemBox.CheckHealItem(ItemID);
        }

        public int GetInventorySpaceMax()
        {
            // Returns the constant, not the box's field; the two agree because Initialize passes
            // this value.
            return ITEM_MAX;
        }

		#endregion

		#region ストレージアイテム

		/// <summary>
		/// アイテムをストレージに追加(OTHER,DISPOSABLEは自動でスタック)
		/// </summary>
		/// <param name="itemEntity"></param>
		public bool SendToStorageAutoDivide(ItemEntity itemEntity)
        {
            // No MONEY or special-ID handling and no HUD refresh; a full storage still opens the
            // inventory management overlay from inside the box.
            return _storageBox.SendToInventoryAutoDivide(itemEntity);
        }

        /// <summary>
        /// アイテムをストレージに追加
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool SendToStorage(ItemEntity itemEntity)
        {
            return _storageBox.SendToInventory(itemEntity);

        }

        /// <summary>
        /// アイテムをスタックストレージに追加(カウント)
        /// </summary>
        /// <param name="itemEntity"></param>
        public void SendToStackStorage(ItemEntity itemEntity)
        {
            // Follows the same slot rule as the bag: a held ID always grows, and a new ID needs a
            // free slot.
            _storageBox.SendToStackInventory(itemEntity);
        }

        /// <summary>
        /// スタックアイテム使用(消費)
        /// </summary>
        /// <param name="ItemID"></param>
        public ItemEntity GetStackStorageItem(string ItemID)
        {
            // Takes one unit from storage without a HUD refresh.
            return _storageBox.GetStackInventoryItem(ItemID);
        }

        /// <summary>
        /// スタックアイテム使用(消費)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool RemoveStackStorageItem(string ItemID, int removeCount = 1)
        {
            // The box refreshes the disposable HUD on success even though this changes storage,
            // not the bag.
            return _storageBox.RemoveStackInventoryItem(ItemID, removeCount);
        }

        /// <summary>
        /// スタックアイテムに同じIDのアイテムのアイテムが何個あるかを調べる
        /// </summary>
        /// <param name="ItemID"></param>
        public int GetStackStorageCount(string ItemID)
        {
            return _storageBox.GetStackInventoryCount(ItemID);
        }

        /// <summary>
        /// アイテムを発見していたらtrue(ストレージではなく発見状況フラグ)
        /// </summary>
        /// <param name="ItemID"></param>
        public bool IsFindStorage(string ItemID)
        {
            return _storageBox.IsFindInventory(ItemID);
        }

        /// <summary>
        /// リストアイテム削除(スタックアイテムは削除できない)(現状武器と防具の分解にのみ使用)
        /// </summary>
        /// <param name="itemEntity"></param>
        public bool RemoveStorageItem(ItemEntity itemEntity)
        {
            return _storageBox.RemoveInventoryItem(itemEntity);
        }

        /// <summary>
        /// ストレージいっぱいか
        /// </summary>
        public bool IsStorageMax()
        {
            return _storageBox.IsInventoryMax();
        }

        /// <summary>
        /// ストレージ内アイテム要素数取得
        /// </summary>
        public int GetStorageItemCount()
        {
            return _storageBox.GetInventoryItemCount();
        }

        /// <summary>
        /// ストレージ内のアイテムを取得する
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ItemEntity> GetStorageItems()
        {
            return _storageBox.GetInventoryItems();
        }

        /// <summary>
        /// ストレージ内のアイテムを取得する(ItemType使用バージョン)
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ItemEntity> GetStorageItems(ItemType type)
        {
            return _storageBox.GetInventoryItems(type);
        }

        /// <summary>
        /// エンティティIDからアイテムを取得する
        /// </summary>
        /// <returns></returns>
        public ItemEntity GetStorageItem(ulong entityID)
        {
            return _storageBox.GetInventoryItem(entityID);
        }

        /// <summary>
        /// ストレージ内のアイテム情報リストを取得する
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<InventoryInfo> GetStorageInfo(ItemType type)
        {
            return _storageBox.GetInventoryInfo(type);
        }

        /// <summary>
        /// ストレージ内のアイテム情報リストを全て取得する
        /// </summary>
        /// <returns>アイテム</returns>
        public IReadOnlyList<InventoryInfo> GetAllStorageInfo()
        {
            return _storageBox.GetAllInventoryInfo();
        }

        /// <summary>
        /// ストレージ内からアイテムを探して返す(Stack)
        /// </summary>
        public ItemEntity GetStorageItem(InventoryInfo info, bool stackInventoryFlag = false)
        {
            return _storageBox.GetInventoryItem(info, stackInventoryFlag);
        }

        /// <summary>
        /// ストレージの空き数
        /// </summary>
        public int GetStorageFreeSpaceCount()
        {
            return _storageBox.GetFreeSpaceCount();
        }

        public int GetStorageSpaceMax()
        {
            return STORAGE_MAX;
        }

		#endregion

        /// <summary>
        /// アイテム数デバッグ表示
        /// </summary>
        public void CountTest()
        {
            // Logs only the bag, not the storage.
            _itemBox.InventoryItemTest();
        }

        /// <summary>
        /// 辞書を更新する
        /// </summary>
        public void UpdateStackItemMaster()
        {
            // Adds zero entries for newly loaded master IDs in both boxes while keeping held
            // counts.
            _itemBox.UpdateStackItemDictionary();
            _storageBox.UpdateStackItemDictionary();
        }
    }
}
