using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Pritavex.UI.Hud;
using Pritavex.Master;
#if GARVAREN
using Garvaren.Item;
#else
using Pritavex.Item;
#endif

namespace Pritavex.Core
{
    /// <summary>
    /// アイテムドロップを行います
    /// </summary>
    public static class ItemSupplier
    {
        /// <summary>
        /// 指定したアイテムドロップ取得
        /// </summary>
        /// <param name="itemSupplierId">アイテムサプライID</param>
        /// <param name="gold">ゴールド</param>
        /// <param name="items">アイテムエンティティ配列</param>
        /// <param name="dryRun">なにもしない</param>
        /// <param name="extraDropCountCoefficient">特殊ドロップごとの係数</param>
        public static void Supply(string itemSupplierId, out int gold, out ItemEntityBase[] items, bool dryRun = false, float extraDropCountCoefficient = 1f)
        {
            MmItemSupplier.Param supplier;
            try
            {
                supplier = MasterManager.Instance.ItemSuppliers.Find(itemSupplierId);
            }
            catch (IdNotFoundException)
            {
                gold = 0;
                items = new ItemEntityBase[0];
                return;
            }

            List<ItemEntityBase> itemList = new List<ItemEntityBase>();
            int totalDropGold = 0;

            // ドロップ回数抽選
            int dropCount = LotDropCount(supplier, extraDropCountCoefficient);

            // ドロップアイテム抽選
            List<string> idList = new List<string>();
            idList.AddRange( LotDropItem(supplier, dropCount) );
            
            // それぞれのアイテムまたはゴールドの生成
            idList.ForEach(entry =>
            {
                int dropGold;

                ItemEntityBase itemEntity = GetItemEntity(entry, out dropGold);
                if (itemEntity != null)
                {
                    itemList.Add(itemEntity);
                }
                totalDropGold += dropGold;
            });

            gold = totalDropGold;
            items = itemList.ToArray();

            if (!dryRun)
            {
                Accept(gold, items);
            }
        }

        /// <summary>
        /// アイテムIDに対応する ItemEntity もしくは ゴールドを取得。
        /// 冗長表現（#ITEM_ID#[0-9]*-#ITEM_ID#[0-9]*）, ゴールド指定（GOLD-[0-9]*-[0-9]*）, 存在しないアイテム のときは、アイテムが作られないだけで例外は投げない。
        /// </summary>
        /// <param name="item">アイテムのID</param>
        /// <param name="gold">ゴールド</param>
        /// 
        /// <returns></returns>
        public static ItemEntityBase GetItemEntity(string item, out int gold)
        {
            ItemEntityBase itemEntity = null;
            gold = 0;

            // アイテム冗長表現のパス
            int min;
            int max;
            GetCount(item, out item, out min, out max, "<", ">", "-");

            if (item.StartsWith("GOLD-"))
            {   // ゴールドのとき
                gold = DropGold(item);
            }
            else if (MasterManager.Instance.ItemHumanWeapons.Dict.ContainsKey(item))
            {   // 歩兵装備のとき
                itemEntity = ItemHumanWeaponEntity.Create(item);
            }
            else if (MasterManager.Instance.ItemHumanProtectors.Dict.ContainsKey(item))
            {   // 歩兵装備のとき
                itemEntity = ItemHumanProtectorEntity.Create(item);
            }
            else if (MasterManager.Instance.ItemHumanOthers.Dict.ContainsKey(item))
            {   // 歩兵アイテムのとき
                if (item.StartsWith("HOID_IRON_SCRAP__") || item.StartsWith("HOID_HIGHTECH_SCRAP__"))
                {   // スクラップ
                    itemEntity = ItemScrapEntity.Create(item);
                }
                else
                {
                    itemEntity = ItemHumanOtherEntity.Create(item);
                }
            }
            else if (MasterManager.Instance.ItemVehicleWeapons.Dict.ContainsKey(item))
            {   // 車両武器のとき
                itemEntity = ItemVehicleWeaponEntity.Create(item, min - 1, max - 1);
            }
            else if (MasterManager.Instance.ItemVehicleEngines.Dict.ContainsKey(item))
            {   // 車両エンジンのとき
                itemEntity = ItemVehicleEngineEntity.Create(item, min - 1, max - 1);
            }
            else if (MasterManager.Instance.ItemVehicleTraitChips.Dict.ContainsKey(item))
            {   // 車両特性チップのとき
                itemEntity = ItemVehicleTraitChipEntity.Create(item);
            }
            return itemEntity;
        }

        /// <summary>
        /// 指定したアイテムドロップ取得（既存呼び出し互換用）
        /// </summary>
        /// <param name="itemSupplierId">アイテムサプライID</param>
        public static void Supply(string itemSupplierId)
        {
            int gold;
            ItemEntityBase[] items;
            Supply(itemSupplierId, out gold, out items);
        }

        /// <summary>
        /// ゴールドとアイテムを受け取ります
        /// </summary>
        public static void Accept(int gold, ItemEntityBase[] items, bool silent = false)
        {
            if (items == null)
            {
                throw new InvalidProgramException(string.Format("'items' must not null."));
            }

            if (gold < 0)
            {
                throw new InvalidProgramException(string.Format("'gold' must not less than 0. gold={0}", gold));
            }


            if (gold > 0)
            {
                GameManager.Instance.AddGold(gold);

                if (!silent)
                {
                    GoldHudController.Instance.ReserveShowHud(gold);
                }
            }

            if (items.Length > 0) 
            {
                for (int i = 0; i < items.Length; i++)
                {
                    bool readable = !GameManager.Instance.IsKnownItem(items[i].ItemId);

                    GameManager.Instance.AddItemIntoInventory(items[i]);

                    if (!silent)
                    {
                        ItemHudController.Instance.ReserveShowHud(items[i], readable);
                    }
                }
            }
        }

        private static int LotDropCount(MmItemSupplier.Param supplier, float extraCoefficient)
        {
            int total = 0;
            int lotRate;
            int total2;
            int dropCount = 0;

            for (int i = 0; i < supplier.CountRates.Count; i++) 
            {
                total += (int) supplier.CountRates[i];
            }

            lotRate = (int) Mathf.Clamp ((UnityEngine.Random.Range (0, total) * extraCoefficient), 0, total-1);

            dropCount = 0;
            total2 = 0;
            for (dropCount = 0; dropCount < supplier.CountRates.Count; dropCount++) 
            {
                total2 += (int) supplier.CountRates [dropCount];

                if (lotRate < total2)
                {
                    break;
                }
            }
            
            return dropCount;
        }

        private static List<string> LotDropItem(MmItemSupplier.Param supplier, int dropCount)
        {
            List<string> items = new List<string>();
            List<MmItemSupplier.ItemLot> itemLotList = new List<MmItemSupplier.ItemLot>();
            int total;
            int lotRate;
            int total2;

            foreach (MmItemSupplier.ItemLot it in supplier.ItemLots)
            {
                if (it.LotRate > 0)
                {
                    itemLotList.Add(it);
                }
                else
                {   // 確定ドロップ
                    AddId(ref items, it.ItemId);
                }
            }

            total = 0;
            for (int i = 0; i < itemLotList.Count; i++) 
            {
                total += (int) itemLotList [i].LotRate;
            }

            for (int i = 0; i < dropCount && itemLotList.Count > 0; i++) 
            {
                lotRate = UnityEngine.Random.Range(0, total);

                int dropIndex = 0;
                total2 = 0;
                for (dropIndex = 0; dropIndex < itemLotList.Count; dropIndex++) 
                {
                    total2 += (int) itemLotList [dropIndex].LotRate;

                    if (lotRate < total2)
                    {
                        AddId(ref items, itemLotList[dropIndex].ItemId);
                        total -= (int) itemLotList[dropIndex].LotRate;
                        itemLotList.RemoveAt(dropIndex);
                        break;
                    }
                }
            }
            return items;
        }

        private static void AddId(ref List<string> list, string src)
        {
            {
                string itemId;
                int count = GetCount(src, out itemId, "\\[", "\\]", "-");
                for (int cnt = 0; cnt < count; cnt++)
                {
                    list.Add(itemId);
                }
            }
        }

        private static int GetCount(string src, out string id, string l, string r, string sep)
        {
            int min;
            int max;
            return GetCount(src, out id, out min, out max, l, r, sep);
        }

        private static int GetCount(string src, out string id, out int min, out int max, string l, string r, string sep)
        {
            string pattern;
            pattern = l + "[\\d" + sep + "]+" + r;

            MatchCollection matches = Regex.Matches(src, pattern);

            if (matches.Count == 0)
            {   // マッチ無し
                id = src;
                min = 1;
                max = 1;
                return 1;
            }
            else if (matches.Count == 1)
            {
                string[] counts = matches[0].Value.Split(new string[] { sep }, StringSplitOptions.None);

                try
                {
                    switch (counts.Length)
                    {
                        case 1:
                            min = int.Parse(Regex.Replace(Regex.Replace(counts[0], "^" + l, ""), r + "$", ""));
                            max = min;
                            break;
                        case 2:
                            min = int.Parse(Regex.Replace(counts[0], "^" + l, ""));
                            max = int.Parse(Regex.Replace(counts[1], r + "$", ""));
                            break;
                        default:
                            throw new ArgumentException(string.Format("src='{0}'", src));
                    }

                    if (min > max || min < 1 || max < 1)
                    {
                        throw new ArgumentException(string.Format("src='{0}'", src));
                    }
                }
                catch (Exception)
                {
                    min = 1;
                    max = 1;
                }

                id = src.Replace(matches[0].Value, "");

                return UnityEngine.Random.Range(min, max+1);
            }

            // エラー
            throw new ArgumentException(string.Format("src='{0}'", src));
        }

        private static int DropGold(string item)
        {
            string[] offers = item.Split(new string[] { "-" }, StringSplitOptions.None);

            int dropGold = 0;
            try
            {
                if (offers.Length == 2)
                {
                    dropGold = int.Parse(offers[1]);
                }
                else
                {
                    int min = int.Parse(offers[1]);
                    int max = int.Parse(offers[2]);
                    dropGold = UnityEngine.Random.Range(min, max + 1);
                }
            }
            catch (Exception)
            {
                // nop
            }
            return dropGold;
        }

    }
}
