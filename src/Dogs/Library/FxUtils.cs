/*
 * Gathers the effect ids an enemy needs and preloads effects. CollectEnemyFxId walks the enemy's
 * actions, its on-death action and one level of sub-actions, and adds each action's effect along
 * with the effects of any area-of-effect mods. Load is a coroutine that requests each distinct
 * non-empty id from FxManager once, then yields one frame at a time until every requested id
 * reports ready.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dogs.Core;
using Dogs.Master;
using Garvaren.Core; // Singleton を使って FxManager にアクセスする
using Garvaren.Fx;
using UnityEngine;

namespace Dogs.Library
{
    public static class FxUtils
    {
        /// <summary>
        /// 必要なエネミーのFxID一覧を取得する
        /// </summary>
        /// <param name="enemyId"></param>
        /// <param name="requiredFxIdList">指定したListに結果を追加する:初期化/クリアはされない</param>
        public static void CollectEnemyFxId(string enemyId, ref List<string> requiredFxIdList)
        {
            var enemyParam = MasterManager.Enemies.Find(enemyId);
            // エネミーのFxId記録
            requiredFxIdList.Add(enemyParam.FxId);

            // Copied so that adding the death action and sub-actions leaves the enemy master's
            // list untouched.
            var actList = new List<string>(enemyParam.ActIds);
            actList.Add(enemyParam.ActOnKilled); // エネミー死亡時の追加アクション

            // ActOnKillも含めたアクション群から、付随アクションを収集
            List<string> actSubIds = new List<string>();
            foreach (var actId in actList)
            {
                if (string.IsNullOrEmpty(actId))
                {
                    continue;
                }
                // Sub-actions are gathered only from this first set, so a sub-action's own
                // sub-actions are not followed.
                MmEnemyAct.Param actParam = MasterManager.EnemyActs.Find(actId);
                actSubIds.AddRange(actParam.SubActions);
            }
            foreach (var actSubId in actSubIds)
            {
                // Checking the growing actList also drops repeats among the sub-actions
                // themselves.
                if (!string.IsNullOrEmpty(actSubId) && !actList.Contains(actSubId))
                {
                    actList.Add(actSubId);
                }
            }

            foreach (var actId in actList)
            {
                if (string.IsNullOrEmpty(actId))
                {
                    continue;
                }
                var actParam = MasterManager.EnemyActs.Find(actId);
                // Duplicates and empty ids may be added here; Load skips both.
                requiredFxIdList.Add(actParam.FxId);
                foreach (var modId in actParam.SpecialMods)
                {
                    var modParam = Core.MasterManager.MmMod.Find(modId);
                    if (modParam.ProcessType == MmMod.ProcessType.AOE)
                    {
                        // Area-of-effect mods carry an AoE id in StrParam, and that AoE's effect
                        // ids are appended when any are returned.
                        var aoeFxIdList = Character.BulletSource.CollectFxId(MasterManager.AoEs.Find(modParam.StrParam), 0);
                        if (aoeFxIdList != null)
                        {
                            requiredFxIdList.AddRange(aoeFxIdList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定したリスト内のエフェクトをロードするコルーチン
        /// （重複は防止、空文字は無視）
        /// </summary>
        public static IEnumerator Load(IReadOnlyList<string> list)
        {
            HashSet<string> requested = new HashSet<string>();

            // まずすべてのFxIdについて Load 要求を出す
            foreach (var fxId in list)
            {
                if (string.IsNullOrEmpty(fxId) || requested.Contains(fxId))
                {
                    continue;
                }
                // An id whose Load throws is not recorded, so the wait below does not block on it.
                try
                {
                    Singleton<FxManager>.Instance.Load(fxId);
                    requested.Add(fxId);
                }
                catch (System.Exception)
                {
                    // 例外時は skip
                }
            }

            // requested内の全FxIdの準備完了を待つ
            while (true)
            {
                // With nothing requested, the check passes at once and the coroutine ends without
                // yielding; otherwise it yields one frame at a time until every requested id is
                // ready.
                bool allLoaded = true;
                foreach (var fxId in requested)
                {
                    if (!Singleton<FxManager>.Instance.IsReady(fxId))
                    {
                        allLoaded = false;
                        break;
                    }
                }
                if (allLoaded)
                {
                    break;
                }
                yield return null; // 次のフレームまで待機
            }
        }
    }
}
