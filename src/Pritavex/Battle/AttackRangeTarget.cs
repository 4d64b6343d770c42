/*
 * Builds the list of characters an attack or support action affects, given the acting brain, a
 * main target, a range shape and two size values. The shape and the actor's kind first choose the
 * candidate pool: the enemy list or the party members. A shape-specific case then filters that
 * pool by alive state, distance, angle or strip width, and adds through AddTarget, which puts a
 * human's vehicle in place of the human. Afterwards the main target is moved to the front, and
 * other targets far above or below it are dropped when field collision blocks the line from it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Character;
using Pritavex.Master;
using Pritavex.Library;

namespace Pritavex.Battle
{
    /// <summary>
    /// 攻撃対象の選定クラス
    /// </summary>
    public static class AttackRangeTarget
    {
        /// <summary>
        /// Appends a target, but when the target is a human whose entity reports a vehicle, the
        /// vehicle's game object is looked up and its reference is added instead, so the list holds
        /// the vehicle rather than the rider.
        /// </summary>
        private static void AddTarget(List<ReferenceHelper> list, ReferenceHelper target)
        {
            if (target.BattleBrain is HumanBattleBrain)
            {
                // 人がVehicleに乗っていれば
                VehicleEntity vehicle = ((HumanBattleBrain)target.BattleBrain).GetEntity().GetVehicle();
                if (vehicle != null)
                {
                    // ターゲットをVehicleに置き換える
                    target = ReferenceHelper.Get(Singleton<GameManager>.Instance.FindVehicleGameObject(vehicle).GetComponent<VehicleBattleBrain>().gameObject);
                }
            }

            list.Add(target);
        }

        /// <summary>
        /// 攻撃範囲の対象を探す
        /// </summary>
        /// <param name="actor">攻撃主</param>
        /// <param name="mainTarget">単体ターゲット</param>
        /// <param name="rangeType">攻撃範囲タイプ</param>
        /// <param name="rangeSize">範囲サイズ</param>
        /// <param name="rangeDistance">範囲距離</param>
        public static List<ReferenceHelper> FindTargetsInAttackRange(BattleBrainBase actor, ReferenceHelper mainTarget, RangeShapeType rangeType, float rangeSize, float rangeDistance)
        {
            List<ReferenceHelper> targets = new List<ReferenceHelper>();

            IReadOnlyList<ReferenceHelper> others;

            // All three friendly shapes set isFriendlyArea. FRIENDLY_ARMY_ALL is also rewritten to
            // WHOLE_AREA, so the whole-area case below handles it using the friendly pool.
            bool isFriendlyArea = false;
            switch (rangeType)
            {
                case RangeShapeType.RECOVER_MACHINE:
                    isFriendlyArea = true;
                    break;

                case RangeShapeType.FRIENDLY_ARMY_ALL:
                    isFriendlyArea = true;
                    rangeType = RangeShapeType.WHOLE_AREA;
                    break;

                case RangeShapeType.FRIENDLY_ARMY_OTHER_ME:
                    isFriendlyArea = true;
                    break;

            }

            // actorの種類によって対象を返る
            if ((actor is HumanBattleBrain && !isFriendlyArea) ||
                (actor is VehicleBattleBrain && !isFriendlyArea) ||
                (actor is EnemyBattleBrain && isFriendlyArea))
                others = ReferenceHelper.Get(BattleBrainBase.Enemies.ToArray());
            else
                others = ReferenceHelper.Get(Singleton<GameManager>.Instance.GetAllPartyMembers().Select(x => Singleton<GameManager>.Instance.FindHumanGameObject(x).GetComponent<BattleBrainBase>()).ToArray());

            // Here others is the enemy list when a human or vehicle actor uses a hostile shape, or
            // when an enemy actor uses a friendly one. Every other combination, including an enemy
            // with a hostile shape or a human with a friendly one, gets the party members' brains,
            // alive or not.
            switch (rangeType)
            {
                case RangeShapeType.SINGLE:
                    {
                        // targetのみ
                        AddTarget(targets, mainTarget);
                    }
                    break;

                case RangeShapeType.WHOLE_AREA:
                    {
                        // With a hostile shape, human and vehicle actors take every enemy from
                        // BattleManager.GetEnemies with no distance check. They then add living
                        // pool members closer than rangeDistance that are not already listed. With
                        // the friendly pool, only the distance-filtered members count.
                        if (actor is HumanBattleBrain || actor is VehicleBattleBrain)
                        {
                            // 見えてる敵全て
                            if (!isFriendlyArea)
                                targets.AddRange(BattleManager.GetEnemies().Select(x => ReferenceHelper.Get(x.gameObject)).ToArray());
                            foreach (var target in others)
                                if (target.IsAlive && !targets.Contains(target))
                                    if (Utils.GetCharaToCharaDistance(target.Object, actor.gameObject) < rangeDistance)
                                        AddTarget(targets, target);
                        }
                        else if (actor is EnemyBattleBrain)
                        {
                            // Enemy actors take every living pool member, whatever the distance.
                            foreach (var target in others)
                                if (target.IsAlive)
                                    AddTarget(targets, target);
                        }
                        else
                        {
                            // Any actor kind other than these three throws.
                            throw new System.NotImplementedException($"actor is not EnemyBattleBrain, HumanBattleBrain, VehicleBattleBrain. actor='{actor.gameObject.name}'");
                        }

                        // ターゲットが含まれていなければ追加
                        if (!targets.Contains(mainTarget))
                            AddTarget(targets, mainTarget);
                    }
                    break;

                // The circle is centred on the main target's position with radius rangeSize. The
                // main target is added at the end if it is absent, even when it is dead.
                case RangeShapeType.CIRCLE_AREA:
                    {
                        // targetを中心としての円>背後もありえる
                        foreach (var target in others)
                            if (target.IsAlive)
                                if (Utils.GetPositionToCharaDistance(mainTarget.Position, target.Object) < rangeSize)
                                    AddTarget(targets, target);
                        // ターゲットが含まれていなければ追加
                        if (!targets.Contains(mainTarget))
                            AddTarget(targets, mainTarget);
                    }
                    break;

                case RangeShapeType.SECTOR_AREA:
                    {
                        // actorが向いている方向を中心にしての扇型
                        foreach (var target in others)
                        {
                            if (target.IsAlive)
                            {
                                Vector3 dir = target.Position - actor.transform.position;
                                // a is the planar angle between the actor-to-main-target and
                                // actor-to-candidate directions. rangeSize is compared with it
                                // after halving, so it acts as the full sector width; for example,
                                // 60 accepts candidates whose angle is under 30. A candidate also
                                // has to be registered with BattleManager or be closer than
                                // rangeDistance.
                                float a = Utils.GetAngleOnPlane(mainTarget.Position - actor.transform.position, dir);
                                if (BattleManager.Instance.IsRegistered(target.BattleBrain) || Utils.GetCharaToCharaDistance(target.Object, actor.gameObject) < rangeDistance)
                                    if (a < rangeSize / 2)
                                        AddTarget(targets, target);
                            }
                        }

                        // ターゲットが含まれていなければ追加
                        if (!targets.Contains(mainTarget))
                            AddTarget(targets, mainTarget);
                    }
                    break;

                case RangeShapeType.BELTLIKE_AREA:
                    {
                        // actorが向いている方向を中心にしての扇型から鈍角を省いたもの
                        foreach (var target in others)
                        {
                            if (target.IsAlive)
                            {
                                // A is the candidate's offset and B is the main target's offset
                                // from the actor, both flattened to the ground plane. An angle
                                // under 90 keeps only candidates in front of the actor along B.
                                Vector3 A = target.Position - actor.transform.position;
                                Vector3 B = mainTarget.Position - actor.transform.position;
                                A.y = 0.0f;
                                B.y = 0.0f;
                                if (Utils.GetAngleOnPlane(A, B) < 90.0f)
                                {
                                    if (BattleManager.Instance.IsRegistered(target.BattleBrain) || Utils.GetCharaToCharaDistance(target.Object, actor.gameObject) < rangeDistance)
                                    {
                                        // proj is A projected onto B, so A minus proj is the
                                        // candidate's sideways distance from the
                                        // actor-to-main-target line. Half of rangeSize is the
                                        // allowed distance, so rangeSize is the strip width. For
                                        // example, with rangeSize 4 a candidate 1.5 off the line
                                        // passes and one 2.5 off fails.
                                        Vector3 proj = Vector3.Dot(B, A) / B.sqrMagnitude * B;
                                        float radius = rangeSize / 2;
                                        if ((A - proj).sqrMagnitude < radius * radius)
                                        {
                                            AddTarget(targets, target);
                                        }
                                    }
                                }
                            }
                        }

                        // ターゲットが含まれていなければ追加
                        if (!targets.Contains(mainTarget))
                            AddTarget(targets, mainTarget);
                    }
                    break;

                case RangeShapeType.SUICIDE_BOMB:
                    {
                        // actorを中心としての円
                        var enemies = BattleBrainBase.Enemies.ToArray();
                        // This shape ignores others and the main target, and tests both enemies
                        // and party members within rangeSize of the actor. Enemies are added
                        // directly, skipping the vehicle swap; party members go through AddTarget.
                        foreach (var target in ReferenceHelper.Get(enemies))
                            if (target.IsAlive && Utils.GetCharaToCharaDistance(target.Object, actor.gameObject) < rangeSize)
                                targets.Add(target);

                        foreach (var target in ReferenceHelper.Get(Singleton<GameManager>.Instance.GetAllPartyMembers().Select(x => Singleton<GameManager>.Instance.FindHumanGameObject(x).GetComponent<BattleBrainBase>()).ToArray()))
                            if (target.IsAlive && Utils.GetCharaToCharaDistance(target.Object, actor.gameObject) < rangeSize)
                                AddTarget(targets, target);
                    }
                    break;

                case RangeShapeType.RECOVER_MACHINE:
                    {
                        // hpratio starts at 10, above any Hp/HpMax ratio up to 1, so the first
                        // qualifying machine replaces it. Of machines at 30/100 and 50/100, the
                        // 0.3 one wins. On an equal ratio the later candidate wins half the time.
                        // If none qualifies, ret stays mainTarget.
                        float hpratio = 10.0f;
                        ReferenceHelper ret = mainTarget;
                        foreach (var target in others)
                        {
                            BattleBrainBase b = target.BattleBrain;
                            if (target.IsAlive)
                            {
                                if (b.IsMachine() && b.IsInBattle() && Utils.GetCharaToCharaDistance(target.Object, actor.gameObject) < rangeDistance)
                                {
                                    float hp = b.Hp / (float)b.HpMax;
                                    if (hp < hpratio || (hp == hpratio && Random.value < 0.5f))
                                    {
                                        hpratio = hp;
                                        ret = target;
                                    }
                                }
                            }
                        }
                        AddTarget(targets, ret);
                    }
                    break;

                case RangeShapeType.FRIENDLY_ARMY_OTHER_ME:
                    {
                        // Collects living, in-battle pool members other than the actor, then picks
                        // one uniformly; Random.Range with ints excludes the upper bound. With no
                        // candidates the result stays empty.
                        var OtherAlives = new List<ReferenceHelper>();
                        var me = ReferenceHelper.Get(actor.gameObject);
                        foreach (var target in others)
                        {
                            BattleBrainBase b = target.BattleBrain;
                            if (target != me && target.IsAlive && b.IsInBattle())
                            {
                                AddTarget(OtherAlives, target);
                            }
                        }

                        if (OtherAlives.Count > 0)
                        {
                            AddTarget(targets, OtherAlives[Random.Range(0, OtherAlives.Count)]);
                        }
                    }
                    break;
            }

            // mainTargetを先頭に移動
            {
                // Only the first match is moved. If mainTarget is not in the list, for example
                // because it was swapped for its vehicle or another machine was chosen, the order
                // is unchanged.
                for (int i = 0; i < targets.Count; ++i)
                {
                    if (targets[i] == mainTarget)
                    {
                        targets.RemoveAt(i);
                        targets.Insert(0, mainTarget);
                        break;
                    }
                }
            }
            
            // Y軸方向の違いが一定以上でmainTargetからのレイが地形に当たったら除外
            for (int i = targets.Count - 1; i >= 1; --i)
            {
                // The loop runs backward so removals do not shift unvisited entries, and it stops
                // at index 1, so the first entry is never tested.
                var target = targets[i];
                // Only candidates more than 5 units above or below the main target are checked for
                // blocking terrain.
                if (Mathf.Abs(mainTarget.Position.y - target.Position.y) > 5.0f)
                {
                    var dir = target.Position - mainTarget.Position;

                    // The ray starts one unit above the main target and travels toward the
                    // candidate for their full distance, hitting only FIELD_COLLISION layers and
                    // ignoring triggers; a hit removes the candidate.
                    if (Physics.Raycast(mainTarget.Position + Vector3.up, dir.normalized, out RaycastHit hit, dir.magnitude, LayerMask.GetMask(Const.FIELD_COLLISION), QueryTriggerInteraction.Ignore))
                        targets.RemoveAt(i);
                }
            }

            return targets;
        }
    }
}
