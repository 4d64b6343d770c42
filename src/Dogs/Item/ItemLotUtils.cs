/*
 * Creates items and re-rolls their mods from master lottery tables with weighted roulette draws. A
 * base item is picked by summed integer rates, and then one mod is drawn for each mod-lottery
 * slot, seeded from the item's lottery seed divided by the slot number plus one. Re-roll paths
 * rebuild the whole mod list on the same entity, so its entity id is kept, and then advance the
 * seed with UpdateLotterySeed so the next roll differs. AttachMod is the one place mods are added,
 * and it caps them at the item's FixedRarity. Other helpers gather lottery records for display and
 * turn rates into percentages.
 */
using System;
using System.Collections.Generic;
using Dogs.Core;
using Dogs.Master;
using UnityEngine;

namespace Dogs.Item
{
    public class ItemLotUtils
    {
        // ベースアイテム抽選
        public static string LotBaseItem(string lotId)
        {
            var baseItemLotParam =
                MasterManager.BaseItemLotteries.Find(lotId);

            // 総数
            int lotteryCount = 0;
            for (int i = 0; i < baseItemLotParam.ItemLots.Count; i++)
            {
                // Rates are truncated to int, so fractional weights are dropped.
                lotteryCount += (int)baseItemLotParam.ItemLots[i].LotRate;
            }

            //ルーレットまんで抽選開始
            string resultId = "Error";
            // Example: rates 3, 1 and 6 give a total of 10 and a draw in 0 to 9; 0 to 2 picks the
            // first item, 3 the second and 4 to 9 the third. If every rate truncates to 0, nothing
            // is hit and the string "Error" is returned.
            int hitId = UnityEngine.Random.Range(0, lotteryCount);
            int lotRate = 0;
            for (int i = 0; i < baseItemLotParam.ItemLots.Count; i++)
            {
                lotRate += (int)baseItemLotParam.ItemLots[i].LotRate;

                if (hitId < lotRate)
                {
                    resultId = baseItemLotParam.ItemLots[i].ItemId;
                    break;
                }
            }

            return resultId;
        }

        // Mod抽選
        public static string LotMod(string lotId, int seed = int.MinValue, bool allowEmpty = true)
        {
            var modParam = MasterManager.ModLotteries.Find(lotId);

            // 総数
            int lotteryCount = 0;
            for (int i = 0; i < modParam.ModRates.Count; i++)
            {
                lotteryCount += (int)modParam.ModRates[i].LotRate;
            }

            // MOD挿入を許可しない場合は、挿入することがない確率(排出率が0のMOD)を無き者として扱う
            int lotRefStartIndex = 0;
            if (!allowEmpty)
            {
                for (int i = 0; i < modParam.ModRates.Count; i++)
                {
                    // 空き
                    if (string.IsNullOrEmpty(modParam.ModRates[i].ModId))
                    {
                        // The draw range starts past the total weight of empty entries, which
                        // excludes them only when they are listed before every non-empty one.
                        // Example: empty 5, A 3 and B 2 give a draw in 5 to 9, so 5 to 7 picks A
                        // and 8 to 9 picks B.
                        lotRefStartIndex += (int)modParam.ModRates[i].LotRate;
                    }
                }
            }

            // ルーレット
            if (seed > int.MinValue)
            {
                // The int.MinValue default means no seed and leaves Unity's shared generator as it
                // is; any other value reseeds it, which makes the draw repeatable for that seed.
                UnityEngine.Random.InitState(seed);
            }
            string resultId = "Error";
            int hitId = UnityEngine.Random.Range(lotRefStartIndex, lotteryCount);
            int lotRate = 0;
            for (int i = 0; i < modParam.ModRates.Count; i++)
            {
                lotRate += (int)modParam.ModRates[i].LotRate;

                if (hitId < lotRate)
                {
                    resultId = modParam.ModRates[i].ModId;
                    break;
                }
            }

            return resultId;
        }

        //ロットIDから、ベースアイテム抽選＋Mod抽選を行e
        //行った抽選の結果を1つのアイテムを生成し値を返す
        public static ItemEntity CreateLotItem(string lotId)
        {
            var itemLotteriesParam =
                MasterManager.ItemLotteries.Find(lotId);

            // The base item is drawn from the current state of Unity's shared generator, and then
            // ItemAttachMod draws the mods from the new item's seed.
            var itemEntity = new ItemEntity(
                LotBaseItem(itemLotteriesParam.BaseItemLotId), lotId);

            return ItemAttachMod(itemEntity, itemEntity.LotId);
        }

        /// <summary>
        /// IDで指定したロットをもとにアイテムを生成
        /// </summary>
        public static ItemEntity CreateFixItem(string lotId)
        {
            var fixItemLotteriesParam =
                MasterManager.FixLotteries.Find(lotId);

            var createItemId = fixItemLotteriesParam.BaseItemId;
            List<string> createMods = new List<string>();
            for (int i = 0; i < fixItemLotteriesParam.ModIdList.Count; i++)
            {
                createMods.Add(fixItemLotteriesParam.ModIdList[i]);
            }

            var itemEntity = new ItemEntity(createItemId, lotId);


            // Fixed lots take the base item and mod ids straight from the table with no draw;
            // AttachMod still caps them at FixedRarity and skips empty ids.
            AttachMod(itemEntity, createMods);

            return itemEntity;
        }


        /// <summary>
        /// 生成したItemEntityのItemIdは変更されないので
        /// 既存データにModの挿し換えを行う。
        /// （ロット能力が装備中の犬改造MOD代用としている）
        /// </summary>
        public static ItemEntity ItemRelotMod(ItemEntity entity)
        {
            // 一度もロットしていない。
            if(string.IsNullOrEmpty(entity.LotId))
            {
                // Items without a lot id have no mod lottery to re-roll and are returned
                // unchanged.
                return entity;
            }
            // Passing allowEmpty false forbids empty results for every slot the item already held
            // a mod in.
            return ItemAttachMod(entity, entity.LotId, false);
        }

        /// <summary>
        /// 指定したIDのロットを抽選しそのIDのMODを生成し
        /// ItemEntityにMODを付加する
        /// </summary>
        public static ItemEntity ItemAttachMod(ItemEntity entity, string lotId, bool allowEmpty = true)
        {
            // 候補挿入されたModの数
            int dropModCount = entity.GetModEntitys().Count;

            // 現装備MODはすべて削除
            entity.ClearModEntity();

            var itemLotteriesParam =
                MasterManager.ItemLotteries.Find(lotId);

            // 中途AttachなのでEntityIDは変わって欲しくない
            int seed = entity.LotterySeed;
            List<string> createMods = new List<string>();
            // dropModCount was taken before the clear: slots below it use allowEmpty, while later
            // slots always allow an empty draw.
            for (int i = 0; i < itemLotteriesParam.ModLotIdList.Count; i++)
            {
                // 中途生成の場合Modの挿入許可を追加する
                if(i < dropModCount)
                {
                    // Example: seed 1200000 gives slot seeds 1200000, 600000 and 400000 for slots
                    // 0, 1 and 2.
                    createMods.Add(LotMod(itemLotteriesParam.ModLotIdList[i], seed / (i + 1), allowEmpty));
                }
                else
                {
                    createMods.Add(LotMod(itemLotteriesParam.ModLotIdList[i], seed / (i + 1)));
                }
            }

            AttachMod(entity, createMods);
            entity.UpdateLotterySeed();
            return entity;
        }

        /// <summary>
        /// スロットを指定して再ロットする
        /// </summary>
        public static ItemEntity ItemAttachModForSlot(ItemEntity entity, string lotId, int slot, bool allowEmpty = true)
        {
            // 現在のMODの情報を覚えて置く
            var equippingMods = entity.GetModEntitys();

            var itemLotteriesParam =
                MasterManager.ItemLotteries.Find(lotId);

            // 中途AttachなのでEntityIDは変わって欲しくない
            int seed = entity.LotterySeed;
            // equippingMods wraps the live list, so every read of it happens in the loop below,
            // before ClearModEntity empties it.
            List<string> createMods = new List<string>();
            // Loops over Rarity slots; a non-target slot at or past the current mod count adds
            // nothing, so entries after it move down one place in the rebuilt list.
            for (int i = 0; i < entity.Rarity; i++)
            {
                if (i == slot)
                {
                    // 指定のスロットはロットを行う
                    createMods.Add(LotMod(itemLotteriesParam.ModLotIdList[i], seed / (i + 1), allowEmpty));
                }
                else if (equippingMods.Count > i)
                {
                    // それ以外のスロットは現状のMODを維持する
                    createMods.Add(equippingMods[i].ModId);
                }
            }
            // 現装備MODはすべて削除
            entity.ClearModEntity();
            AttachMod(entity, createMods);
            entity.UpdateLotterySeed();
            return entity;
        }

        /// <summary>
        /// スロットを指定してランクアップを行う
        /// </summary>
        public static ItemEntity ItemAttachModForRankUp(ItemEntity entity, int slot)
        {
            // 現在のMODの情報を覚えて置く
            var equippingMods = entity.GetModEntitys();

            List<string> createMods = new List<string>();
            for (int i = 0; i < entity.Rarity; i++)
            {
                // The target slot must already hold a mod; its id is replaced with the next rank
                // from ModRankUpTable.
                if (i == slot)
                {
                    // 指定のスロットはランクアップを行う
                    createMods.Add(GetRankUpId(equippingMods[i].ModId));
                }
                else if (equippingMods.Count > i)
                {
                    // それ以外のスロットは現状のMODを維持する
                    createMods.Add(equippingMods[i].ModId);
                }
            }
            // 現装備MODはすべて削除
            entity.ClearModEntity();
            // As in ItemAttachModForSlot, the list is cleared only after the loop has read the old
            // mods.
            AttachMod(entity, createMods);
            entity.UpdateLotterySeed();
            return entity;
        }

        /// <summary>
        /// MODランクアップ時の次IDを取得して返す
        /// </summary>
        public static string GetRankUpId(string modId)
        {
            string nextId = MasterManager.ModRankUpTable.GetNextRankMod(modId);
            return nextId;
        }

        /// <summary>
        /// 装備生成ロットをリストから判定して生成する
        /// </summary>
        public static ItemEntity CreateItemAutoJudg(string lotId)
        {
            ItemEntity newItemData = null;
            
            // The random lottery table is checked before the fixed one, and an id found in neither
            // gives null.
            if(MasterManager.ItemLotteries.Dict.ContainsKey(lotId))
            {
                newItemData = CreateLotItem(lotId);
            }
            else if (MasterManager.FixLotteries.Dict.ContainsKey(lotId))
            {
                newItemData = CreateFixItem(lotId);
            }

            return newItemData;
        }

        private static void AttachMod(ItemEntity entity, List<string> listModId)
        {
            for (int i = 0; i < listModId.Count; i++)
            {
                // The cap uses the master FixedRarity rather than the rarity field, and an empty
                // id still uses up its slot index: with FixedRarity 2, the ids A, empty and B add
                // only A.
                if (i < entity.FixedRarity &&
                    !string.IsNullOrEmpty(listModId[i]))
                {
                    // 追加
                    entity.AddModEntity(new ModEntity(listModId[i]));
                }
            }
        }

        public static LotteryData GetLotteryData(string lotId)
        {
            var itemLotteriesParam = MasterManager.ItemLotteries.Find(lotId);
            var baseItemLotParam = MasterManager.BaseItemLotteries.Find(itemLotteriesParam.BaseItemLotId);
            var modLotParams = new MmModLottery.Param[itemLotteriesParam.ModLotIdList.Count];
            for (int i = 0; i < itemLotteriesParam.ModLotIdList.Count; i++)
            {
                // One mod-lottery record per slot, in ModLotIdList order.
                modLotParams[i] = MasterManager.ModLotteries.Find(itemLotteriesParam.ModLotIdList[i]);
            }

            return new LotteryData(lotId, baseItemLotParam, modLotParams);
        }

        // 抽選確率の配列から全体に対する確立の配列に変換する
        public static float[] RateToPercentage(float[] rateArray)
        {
            float[] parsentageArray = new float[rateArray.Length];

            float sum = 0;
            foreach (var rate in rateArray)
            {
                sum += rate;
            }

            for (int i = 0; i < parsentageArray.Length; i++)
            {
                // Example: rates 1 and 3 give 25 and 75; a zero total gives all zeros instead of
                // dividing by zero.
                if (sum != 0)
                    parsentageArray[i] = (rateArray[i] / sum) * 100;
                else
                    parsentageArray[i] = 0;
            }
            return parsentageArray;
        }
    }
}
