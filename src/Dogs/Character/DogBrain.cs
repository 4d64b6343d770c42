/*
 * Runs the player dog: it turns bullet hits into damage, invincibility handling and rush triggers,
 * fires the three mounted weapons and the collar, and handles dodging, rush power, auto-death and
 * target selection. A dog with a nonzero control ID is charged by enemy hits that it absorbs while
 * invincible. These fill two counters that gate spawning an energy drink item or a 2P trap beside
 * it, and a charge effect shows while either counter is full. OnUpdate runs lock-on, room
 * tracking, auto-death and dodge timing, while OnFixedUpdate advances weapon timers, the
 * time-based heal mods and the rush countdown. Equipment mods are read through
 * ModUtils.SharedBuffer, which each query overwrites, so results are used straight after each
 * query.
 */
using Dogs.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Dogs.Core;
using Dogs.Item;
using Dogs.Fx;
using Dogs.Map;
using Garvaren.Core;
using Garvaren.UI;
using Garvaren.Library;

namespace Dogs.Character
{
    /// <summary>
    /// Brain of a dog character. It is built on CharacterBrain and gets its per-frame work through
    /// the OnUpdate and OnFixedUpdate overrides.
    /// </summary>
    public class DogBrain : CharacterBrain
    {
        //発射中の武器の取得
        public IReadOnlyList<bool> GetRushing()
        {
            // Refills the same three-element array on every call (index 0 centre, 1 left, 2 right)
            // from the rush flags stored by the last Rush call. The flags stay set after the rush
            // time runs out, so IsRushing is what tells whether a rush is still active.
            m_rushing[0] = GetRushable(m_rushType[0], m_rushType[1], m_rushType[2], CharacterEntity.EquipSlot.WEAPON_CENTER);
            m_rushing[1] = GetRushable(m_rushType[0], m_rushType[1], m_rushType[2], CharacterEntity.EquipSlot.WEAPON_LEFT);
            m_rushing[2] = GetRushable(m_rushType[0], m_rushType[1], m_rushType[2], CharacterEntity.EquipSlot.WEAPON_RIGHT);
            return m_rushing;
        }

        //ラッシュ中か
        public bool IsRushing()
        {
            // m_rushTimeRemain drops by the scaled fixed step in OnFixedUpdate and has no floor,
            // so it keeps going negative after a rush ends; any positive value means a rush is
            // active.
            return m_rushTimeRemain > 0.0f;
        }

        //ターゲットを取得
        public CharacterBrain GetTarget()
        {
            // A manual or aim lock-on takes priority over the automatically chosen m_target.
            if (m_manualLockonTarget != null)
            {
                return m_manualLockonTarget;
            }
            return m_target;
        }
        //操作IDのセット
        public void SetControlId(int controlId)
        {
            // 0 marks the main dog. Any other value lets OnBulletHitImpl add to the 2P charge
            // counters.
            m_controlId = controlId;
        }

        //被弾回数取得
        public int GetDamageCountItem()
        {
            // Counter filled by enemy hits absorbed while invincible. It is capped at the item
            // limit and reset to 0 when an item spawns.
            return damageCountItem;
        }
        /// <summary>
        /// Same as the item counter but capped at the trap limit, and reset to 0 when a trap
        /// spawns.
        /// </summary>
        public int GetDamageCountTrap()
        {
            return damageCountTrap;
        }

        //2P用ドロップアイテムの生成判定
        public void SubPlayerItemGenerate(bool forceGen = false)
        {
            //強制生成フラグがfalseでdropNum=-1なら処理しない
            int dropNum = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_ITEM_LIMIT").Value);
            // The limit is read from the system constants and floored. A value of -1 turns
            // spawning off, even when forceGen is true. Example: with a limit of 5, a counter of 5
            // spawns an item, while 4 spawns only when forced.
            if( dropNum != -1){
                //必要な被弾回数を超えているかor強制生成フラグが立っていたら
                if (damageCountItem >= dropNum || forceGen) {
                    // The object must carry a NavMeshAgent, because its area mask limits where the
                    // item may land.
                    NavMeshAgent m_agent = gameObject.GetComponent<NavMeshAgent>();

                    //近くのナビメッシュ上の座標を取得
                    NavMeshHit m_navMeshHit;
                    // Looks for the nearest NavMesh point within 5 units of the dog that is in the
                    // agent's areas, so the item lands on walkable ground.
                    NavMesh.SamplePosition(transform.position, out m_navMeshHit, 5f, m_agent.areaMask);

                    //アイテム生成
                    ItemEntity itemEntity = new ItemEntity("DOID_ENERGY_DRINK");
                    DungeonManager.ItemGenerate(m_navMeshHit.position, itemEntity);

                    // The counter is reset before the charge effect is refreshed, so the effect
                    // turns off unless the trap counter is still full.
                    damageCountItem = 0;
                    SetChargeEffectActive();
                    Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlaySe("RUSH_START", Garvaren.UI.SoundManager.SeType.COMMON);
                }
            }
        }
        /// <summary>
        /// Collects the 2P traps under the scene object named "---- Traps".
        /// GetComponentInChildren&lt;Transform&gt; returns the root's own Transform, and
        /// enumerating a Transform yields its direct children, so only direct children whose names
        /// contain "2P" are gathered. If the root is missing, the list is empty.
        /// </summary>
        private List<GameObject> GetSubPlayerTrapObject()
        {
            List<GameObject> traplist = new List<GameObject>();
            GameObject _trap_root = GameObject.Find("---- Traps");
            if (_trap_root != null)
            {
                foreach (Transform child in _trap_root.GetComponentInChildren<Transform>())
                {
                    if (child.name.Contains("2P"))
                    {
                        traplist.Add(child.gameObject);
                        continue;
                    }
                }
            }
            return traplist;
        }
        /// <summary>
        /// Makes every 2P trap found under the trap root destroy itself. Each one is expected to
        /// carry a TrapBrain.
        /// </summary>
        public void SubplayerTrapKill()
        {
            List<GameObject> traplist = GetSubPlayerTrapObject();
            foreach (GameObject trapobject in traplist)
            {
                TrapBrain brain = trapobject.GetComponent<TrapBrain>();
                brain.SelfDestruction();
            }
        }
        //トラップ生成判定
        public void SubPlayerTrapGenerate(bool forceGen = false)
        {
            //強制生成フラグがfalseでdropNum=-1なら処理しない
            int dropNum = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_TRAP_LIMIT").Value);
            // Works like the item limit: -1 turns spawning off even when forced.
            if (dropNum != -1)
            {
                //必要な被弾回数を超えているかor強制生成フラグが立っていたら
                if (damageCountTrap >= dropNum || forceGen)
                {
                    // At most five 2P traps may exist at once. In that case the method returns
                    // without resetting the counter, so the charge stays full until a trap is
                    // gone.
                    if (GameObject.Find("---- Traps") != null && GetSubPlayerTrapObject().Count >= 5)
                    {
                        return;
                    }
                    NavMeshAgent m_agent = gameObject.GetComponent<NavMeshAgent>();
                    //歩行可能な近いエリアにしかトラップが設置されないので、円形で設置してみる
                    Vector2 pos = new Vector2(0.0f, 0.0f);
                    Vector3 tpos = new Vector3(0.0f, 0.0f, 0.0f);
                    // Number of placement attempts.
                    int l = 10;
                    for (int i = 0; i < l; i++)
                    {
                        // Up to ten random offsets within a radius of 3 are tried. Each is sampled
                        // at the dog's position plus the offset, where the trap spawns, and nothing
                        // is spawned if all ten fail.
                        pos = UnityEngine.Random.insideUnitCircle * 3.0f;
                        // The random 2D offset is laid on the ground plane as X and Z.
                        tpos = new Vector3(pos.x, 0.0f, pos.y);
                        NavMeshHit m_navMeshHit;
                        // Accepts any NavMesh area (mask -1) within 0.5 units, which is narrower
                        // than the 5-unit, agent-masked search used for items.
                        if (NavMesh.SamplePosition(transform.position + tpos, out m_navMeshHit, 0.5f, -1))
                        {
                            //トラップ生成
                            string TRAP_ID = "TRAP_10_2P";
                            // The trap may arrive later through SpawnTrapCallback, which attaches
                            // the charge effect to it.
                            DungeonManager.SpawnTrap(TRAP_ID, transform.position + tpos, transform.rotation, SpawnTrapCallback);
                            Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlaySe("RUSH_START", Garvaren.UI.SoundManager.SeType.COMMON);
                            // Resets the counter and refreshes the effect, and the break that
                            // follows limits each call to one trap.
                            damageCountTrap = 0;
                            SetChargeEffectActive();

                            break;
                        }
                    }
                }
            }
        }
        //トラップ生成判定
        public void SpawnTrapCallback(GameObject trapInstance)
        {
            // Receives the spawned trap. It looks up the FX_SYSTEM_2P_CHARGE system entry, then
            // the Fx master row for its FxId, and puts that row's first record prefab on the trap.
            // A null instance or a missing Fx row adds nothing.
            if (trapInstance == null)
            {
                return;
            }
            //生成Fxはプレイヤーの付属なので、本隊側で管理する
            PrineRaFx.Param fx = MasterManager.SystemFx.Find("FX_SYSTEM_2P_CHARGE");
            MmFx.Param fxParam = MasterManager.Fx.Find(fx.FxId);
            if (fxParam == null)
            {
                return;
            }
            GameObject effectInstance = null;
            // Only FxRecords[0] is used; any further records in the row are ignored.
            effectInstance = GameObject.Instantiate<GameObject>(Garvaren.Core.Singleton<Garvaren.Fx.FxManager>.Instance.GetPrefab(fxParam.FxRecords[0].AssetName));
            if (effectInstance != null)
            {
                // Parenting the effect at local origin makes it follow the trap, and Unity
                // destroys it together with the trap.
                effectInstance.transform.parent = trapInstance.transform;
                effectInstance.transform.localPosition = new Vector3(0f,0f,0f);
            }

        }
        /// <summary>
        /// Stores the object that SetChargeEffectActive switches on and off. Until one is set, no
        /// charge visual is shown.
        /// </summary>
        public void SetChargeEffect(GameObject chargeEffect)
        {
            _chargeEffect = chargeEffect;
        }
        /// <summary>
        /// The effect is on when either counter has reached its limit. Example: with limits of 5
        /// for items and 8 for traps, counters of 5 and 2 turn it on, and counters of 4 and 7 turn
        /// it off.
        /// </summary>
        private void SetChargeEffectActive()
        {
            bool active = false;
            int itemDropNum = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_ITEM_LIMIT").Value);
            if (damageCountItem >= itemDropNum )
            {
                active = true;
            }
            int trapDropNum = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_TRAP_LIMIT").Value);
            if (damageCountTrap >= trapDropNum)
            {
                active = true;
            }
            if (_chargeEffect != null)
            {
                _chargeEffect.SetActive(active);
            }
        }
        //被弾時の処理
        protected override void OnBulletHitImpl(BulletSource ds)
        {
            //2Pの場合は2P担当の収集物が貯まるので、エネミーだったらここでチャージ
            if (IsInvincible())
            {
                // While invincible no damage is applied at all. Only hits whose owner has an
                // EnemyBrain go on to charge the counters.
                if (ds.Owner == null)
                {
                    return;
                }
                if (ds.Owner.Brain == null)
                {
                    return;
                }

                //エネミーの場合
                if (ds.Owner.Brain is EnemyBrain)
                {
                    //本隊の場合は何もしない
                    if (m_controlId == 0)
                    {
                        // The main dog absorbs the hit without charging anything.
                        return;
                    }

                    //回避中は少し多めにチャージ
                    if (m_dodgeIncredible)
                    {
                        // While dodge invincibility is active, these extra increments combine with
                        // the normal ones below, so each hit adds 2 instead of 1.
                        damageCountItem++;
                        damageCountTrap++;
                    }

                    //チャージ
                    //アイテム
                    damageCountItem++;
                    int itemDropNum = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_ITEM_LIMIT").Value);
                    // Caps at the limit. Example: with a limit of 5 and a count of 4 during a
                    // dodge, the count goes 4 → 5 → 6 and is clamped back to 5.
                    if (damageCountItem > itemDropNum)
                    {
                       damageCountItem = itemDropNum;
                    }
                    //トラップ
                    damageCountTrap++;
                    int trapDropNum = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_TRAP_LIMIT").Value);
                    if (damageCountTrap > trapDropNum)
                    {
                        damageCountTrap = trapDropNum;
                    }
                    SetChargeEffectActive();
                    Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlaySe("DAMAGE_BARRIER", Garvaren.UI.SoundManager.SeType.COMMON);

                }

                // Every invincible case returns here, before any damage is computed.
                return;
            }

            // Boss hits may be reduced by DAMAGE_REDUCTION_FROM_WANTED mods on the protector and
            // collar. Parameter 0, summed, is the percent chance, and parameter 1, summed, is the
            // percent cut. The bullet is changed in place, so ProcRegularDamage sees the reduced
            // range.
            if (ds.Owner != null && ds.Owner.Brain is EnemyBrain && ((EnemyBrain)ds.Owner.Brain).IsBoss())
            {
                CharacterEntity m_entity = GetEntity();
                float probability = ModUtils.GetParams_Sum(MmMod.ProcessType.DAMAGE_REDUCTION_FROM_WANTED, 0, new IBulletSource[]
                    {
                        m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                        m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR)
                    });

                // Random.Range(0, 100) on ints gives 0 to 99, so a chance of 30 succeeds on 30 of
                // the 100 values.
                if (UnityEngine.Random.Range(0, 100) < probability)
                {
                    float destMultiplier = ModUtils.GetParams_Sum(MmMod.ProcessType.DAMAGE_REDUCTION_FROM_WANTED, 1, new IBulletSource[]
                    {
                            m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                            m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR)
                    });
                    // Example: a 40% cut turns DamageMin 10 into ceil(10 × 60 / 100) = 6. The
                    // clamp stops cuts above 100 from making damage negative, so they give 0
                    // instead.
                    ds.DamageMin = Mathf.CeilToInt(ds.DamageMin * Mathf.Clamp(100.0f - destMultiplier, 0, float.MaxValue) / 100.0f);
                    ds.DamageMax = Mathf.CeilToInt(ds.DamageMax * Mathf.Clamp(100.0f - destMultiplier, 0, float.MaxValue) / 100.0f);
                }
            }

            // Both damage parts are added to the dungeon's running total of damage.
            int regular = ProcRegularDamage(ds);
            int attribute = ProcAttributeDamage(ds);
            DungeonManager.AddTotalDamage(regular + attribute);

            // A surviving dog screams when one hit's regular damage is more than 40% of max HP.
            // Example: with a max HP of 200, the hit must exceed 80.
            if (GetEntity().Hp > 0 && regular > (GetEntity().GetMaxHp() * 0.4f))
            {
                Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlayVoice("VOICE_SCREAM");
            }

            //ラッシュ発動ダメージなら
            if (ModUtils.FindModOfTypes(ref ModUtils.SharedBuffer, ds, new MmMod.ProcessType[] { MmMod.ProcessType.CANNON_RUSH, MmMod.ProcessType.VULCAN_RUSH, MmMod.ProcessType.SE_RUSH, MmMod.ProcessType.GRAND_RUSH }) > 0)
            {
                // Only the first matching mod is used, and its float parameter 0 becomes the rush
                // duration. GRAND_RUSH turns on all three weapon categories.
                ModEntity mod = ModUtils.SharedBuffer[0];
                switch (mod.MmMod.ProcessType)
                {
                    case MmMod.ProcessType.CANNON_RUSH:
                        Rush(mod.MmMod.GetFloatParam(0), true, false, false);
                        break;
                    case MmMod.ProcessType.VULCAN_RUSH:
                        Rush(mod.MmMod.GetFloatParam(0), false, true, false);
                        break;
                    case MmMod.ProcessType.SE_RUSH:
                        Rush(mod.MmMod.GetFloatParam(0), false, false, true);
                        break;
                    case MmMod.ProcessType.GRAND_RUSH:
                        Rush(mod.MmMod.GetFloatParam(0), true, true, true);
                        break;
                    default:
                        // FindModOfTypes was given only the four rush types, so no other type is
                        // expected to reach this point.
                        throw new System.InvalidProgramException("上手く絞り込まれていない");
                }
            }

            if (MenuManager.Instance != null)
            {
                // Refreshes the HUD after the HP change.
                MenuManager.Instance.UpdateDisposbaleItemuHud();
            }
        }

        protected override IEnumerator OnKilled(bool selfDestruction)
        {
            // _killedFlag makes the death handling run only once, however many times OnKilled is
            // started.
            if (_killedFlag)
            {
                yield break;
            }
            _killedFlag = true;

            // Hands rotation control back to the parent before the behaviour plays its death and
            // the game is told the dog is down.
            m_mountRotate.SetParentControl();
            ((DogBehavior)m_behavior).Die();
            GameManager.Exterminated();
            Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlayVoice("VOICE_SCREAM");

            yield break;
        }

        //使い捨てアイテムの使用
        public void UseDisposableItem(ItemEntity itemEntity, DisposableItemCallback callback)
        {
            // A null or non-disposable item is ignored and the callback is not invoked. For any
            // disposable item the callback runs, even if the effect lookup below finds nothing.
            if (itemEntity == null)
            {
                return;
            }
            if (itemEntity.ItemType != Dogs.Master.ItemType.DISPOSABLE)
            {
                return;
            }

            ApplyEfficacyDisposableItem(itemEntity);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Follows a chain of lookups: item master → its ItemEffectId → item effect master → branch
        /// on EffectTarget. Any missing table, row or ID returns quietly before the sound plays.
        /// </summary>
        private void ApplyEfficacyDisposableItem(ItemEntity itemEntity)
        {
            if (MasterManager.Items == null)
            {
                return;
            }
            if (MasterManager.ItemEffects == null)
            {
                return;
            }

            string itemId = itemEntity.ItemId;
            Dogs.Master.MmItem.Param itemParam = MasterManager.Items.Find(itemId);
            if (itemParam == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(itemParam.ItemEffectId))
            {
                return;
            }

            Dogs.Master.MmItemEffect.Param itemEffectParam = MasterManager.ItemEffects.Find(itemParam.ItemEffectId);
            if (itemEffectParam == null)
            {
                return;
            }

            // The same heal sound plays for every effect target.
            Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlaySe("USE_ITEM_HEAL", Garvaren.UI.SoundManager.SeType.COMMON);
            //回復
            if (itemEffectParam.EffectTarget == ItemEffectTarget.HP)
            {
                EfficacyItemEffectHp(itemEffectParam);
            }
            //モチベーション
            else if (itemEffectParam.EffectTarget == ItemEffectTarget.MOTIVATION)
            {
                EfficacyItemEffectMotivation(itemEffectParam);
            }
            //ステータス強化
            else if (itemEffectParam.EffectTarget == ItemEffectTarget.STATUS)
            {
                EfficacyItemEffectStatus(itemEffectParam, itemId);
            }
            //状態異常回復
            else if (itemEffectParam.EffectTarget == ItemEffectTarget.BAD_STATUS)
            {
                EfficacyItemEffectBadStatus(itemEffectParam);
            }
        }
        /// <summary>
        /// Heals by EffectValue, then adds the buffs named by every NO_DAMAGE_USE_HEAL_ITEM and
        /// SPEED_UP_USE_HEAL_ITEM mod on the protector and collar. Other effect types under the HP
        /// target do nothing.
        /// </summary>
        private void EfficacyItemEffectHp(Dogs.Master.MmItemEffect.Param effectParam)
        {
            CharacterEntity m_entity = GetEntity();
            //体力回復
            if (effectParam.EffectType == ItemEffectType.HEAL)
            {
                Heal(effectParam.EffectValue);

                //ダメージを受けない状態になる
                int num = ModUtils.FindModOfType(MmMod.ProcessType.NO_DAMAGE_USE_HEAL_ITEM, ref ModUtils.SharedBuffer, new IBulletSource[]
                            {
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR)
                            });
                // The buffer is read fully before the next FindModOfType call overwrites it.
                for (int i = 0; i < num; i++)
                {
                    ModEntity mod = ModUtils.SharedBuffer[i];
                    GetEntity().AddBuff(mod.MmMod.StrParam, true);
                }

                //走行速度上昇
                num = ModUtils.FindModOfType(MmMod.ProcessType.SPEED_UP_USE_HEAL_ITEM, ref ModUtils.SharedBuffer, new IBulletSource[]
                            {
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR)
                            });
                for (int i = 0; i < num; i++)
                {
                    ModEntity mod = ModUtils.SharedBuffer[i];
                    GetEntity().AddBuff(mod.MmMod.StrParam, true);
                }

                if (MenuManager.Instance != null)
                {
                    MenuManager.Instance.UpdateDisposbaleItemuHud();
                }
            }
        }
        /// <summary>
        /// A MOT_HEAL effect only shows a green popup with its value. No stat changes here.
        /// </summary>
        private void EfficacyItemEffectMotivation(Dogs.Master.MmItemEffect.Param effectParam)
        {
            //モチベーション
            if (effectParam.EffectType == ItemEffectType.MOT_HEAL)
            {
                MenuManager.Instance.CreateDamagePopup(this.gameObject, effectParam.EffectValue, UiUtils.ColorType.GREEN,false);
            }
        }
        /// <summary>
        /// One specific item ID overrides its effect type: it adds three toy-level buffs and
        /// returns. For all other items, each boost type is checked separately.
        /// </summary>
        private void EfficacyItemEffectStatus(Dogs.Master.MmItemEffect.Param effectParam, string itemId = "")
        {
            //ステータス3つを二段階上昇させる
            if (itemId == "DOID_EXTEND_ITEM_012")
            {
                CharacterEntity m_entity = this.GetEntity();

                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("TRAP_EFFECT_POPUP_ALL_BOOST"), UiUtils.ColorType.RED);

                m_entity.AddBuff("BF_INCREASE_DAMAGE_LV1_TOY", false, true);
                m_entity.AddBuff("BF_REDUCE_DAMAGE_LV1_TOY", false, true);
                m_entity.AddBuff("BF_SPEED_UP_LV1_TOY", false, true);

                return;
            }

            //攻撃力上昇
            if (effectParam.EffectType == ItemEffectType.ATK_BOOST)
            {
                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_ATK_BOOST"), UiUtils.ColorType.RED);

                GetEntity().AddBuff("BF_INCREASE_DAMAGE_LV2", false, true);
            }
            //防御力上昇
            if (effectParam.EffectType == ItemEffectType.DEF_BOOST)
            {
                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_DEF_BOOST"), UiUtils.ColorType.RED);

                GetEntity().AddBuff("BF_REDUCE_DAMAGE_LV2", false, true);
            }
            //速度上昇
            if (effectParam.EffectType == ItemEffectType.SPD_BOOST)
            {
                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_SPD_BOOST"), UiUtils.ColorType.RED);

                GetEntity().AddBuff("BF_SPEED_UP_LV2", false, true);
            }
        }
        /// <summary>
        /// Each bad-status effect type clears its matching condition and shows its own popup.
        /// </summary>
        private void EfficacyItemEffectBadStatus(Dogs.Master.MmItemEffect.Param effectParam)
        {
            //炎状態を回復させる
            if (effectParam.EffectType == ItemEffectType.BURN_HEAL)
            {
                GetEntity().HealBadCondition(CharacterEntity.ConditionType.BURNING);

                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_BURN_HEAL"), UiUtils.ColorType.GREEN);
            }
            //毒状態を回復させる
            if (effectParam.EffectType == ItemEffectType.POISON_HEAL)
            {
                GetEntity().HealBadCondition(CharacterEntity.ConditionType.POISON);

                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_POISON_HEAL"), UiUtils.ColorType.GREEN);
            }
            //氷状態を回復させる
            if (effectParam.EffectType == ItemEffectType.FREEZE_HEAL)
            {
                GetEntity().HealBadCondition(CharacterEntity.ConditionType.FREEZE);

                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_FREEZE_HEAL"), UiUtils.ColorType.GREEN);
            }
            //減速状態を回復させる
            if (effectParam.EffectType == ItemEffectType.SLOW_HEAL)
            {
                GetEntity().HealBadCondition(CharacterEntity.ConditionType.SLOW);

                MenuManager.Instance.CreateStringPopup(this.gameObject, UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_SLOW_HEAL"), UiUtils.ColorType.GREEN);
            }
        }

        //ラッシュ
        public void Rush(float duration, bool cannon, bool machinegun, bool se)
        {
            // Overwrites any rush in progress: the duration starts over and the three flags are
            // replaced. The flag order (cannon, machine gun, SE) matches how GetRushing reads
            // m_rushType.
            m_rushTimeRemain = duration;
            m_rushType[0] = cannon;
            m_rushType[1] = machinegun;
            m_rushType[2] = se;
        }
        /// <summary>
        /// An empty slot is never rushable. Cannons and machine guns need their own flag, an SE
        /// weapon returns the SE flag, and any other category returns false.
        /// </summary>
        private bool GetRushable(bool cannon, bool machinegun, bool se, CharacterEntity.EquipSlot slot)
        {
            ItemEntity item = GetEntity().GetEquipment(slot, false);
            if (item != null)
            {
                if (item.GetMmItem().Categoly == WeaponCategoly.CANNON && cannon)
                {
                    return true;
                }
                if (item.GetMmItem().Categoly == WeaponCategoly.MACHINEGUN && machinegun)
                {
                    return true;
                }
                if (item.GetMmItem().Categoly == WeaponCategoly.SE)
                {
                    return se;
                }
            }
            return false;
        }

        //操作可能か
        public bool IsReady()
        {
            // Every mount must report ready. An empty mount array counts as ready.
            for (int i = 0; i < m_mounts.Length; i++)
            {
                DogMount mount = m_mounts[i];
                if (!mount.IsReady())
                {
                    return false;
                }
            }
            return true;
        }

        //無敵中はダメージ無効
        public override bool IsInvincible()
        {
            // Invincible when the explicit flag is set or the dodge invincibility window is open.
            // The non-short-circuit | on two bools gives the same result as ||.
            bool invincible = m_invincibleFlag | m_dodgeIncredible;
            return invincible;
        }

        //ある程度の時間が経つと自殺
        public void SetAutoDead(float waitTime = 3.0f)
        {
            // Starts the countdown that AutoDead checks every frame. The default wait is 3
            // seconds.
            m_autoDeadFlag = true;
            m_autoDeadWait = waitTime;
        }
        private void AutoDead()
        {
            // The countdown pauses while either clock is stopped or user control is locked.
            if (Garvaren.Core.TimeManager.SystemTime.IsStopped || Garvaren.Core.TimeManager.InGameTime.IsStopped || GameManager.IsUserControlLocked)
            {
                return;
            }

            if (m_autoDeadFlag)
            {
                // The countdown uses in-game delta time. Once below zero it removes exactly the
                // dog's current HP.
                m_autoDeadWait -= Garvaren.Core.TimeManager.InGameTime.DeltaTime;
                if (m_autoDeadWait < 0.0f)
                {
                    DecreaseHp(GetEntity().Hp);
                }
            }
        }

        //コギビットが装備中ならその被弾ダメージ計算
        public void BombAttack()
        {
            // Collar bomb. Without a collar nothing happens.
            ItemEntity itemCharaCollar = GetEntity().GetEquipment(CharacterEntity.EquipSlot.COLLAR);
            if (itemCharaCollar == null)
            {
                return;
            }
            //ダメージ決定
            int dmg = UnityEngine.Random.Range(itemCharaCollar.BulletCapacity, (int)(itemCharaCollar.BulletCapacity * 1.1f));
            IReadOnlyList<CharacterBrain> brainList = GetAll();
            // Targets are picked by comparing each brain's squared distance from the PC with this
            // distance squared. Squaring both sides avoids a square root.
            float m_maxDistance = Const.GetInt("AUTO_TARGET_DISTANCE");
            //エネミー一覧取得
            List<CharacterBrain> broadcastList = new List<CharacterBrain>(200);
            broadcastList.Clear();
            for (int i = 0; i < brainList.Count; i++)
            {
                CharacterBrain candidateBrain = brainList[i];
                if (candidateBrain == this || candidateBrain.Ignore)
                {
                    continue;
                }
                if (candidateBrain.GetEntity() == null)
                {
                    continue;
                }
                if (candidateBrain.GetEntity().IsDead())
                {
                    continue;
                }
                if (candidateBrain.GetSqrDistanceFromPc() > m_maxDistance * m_maxDistance)
                {
                    continue;
                }
                broadcastList.Add(candidateBrain);
            }

            //各エネミーにエフェクトとダメージ
            GameObject hitEffect = null;
            foreach (CharacterBrain target in broadcastList)
            {
                if (target == this || target == null)
                {
                    continue;
                }
                // Each target gets a popup and an HP loss of the same rolled damage.
                MenuManager.Instance.CreateDamagePopup(target.gameObject, dmg, UiUtils.ColorType.NORMAL, false);//ダメージ
                target.DecreaseHp(dmg);

                //Effekseer含め共有プール化されているFXは初回生成の系列で完全破棄されて仕舞うバグがなんとかならなかったので
                //頻度が低いなら、初回のエフェクトを保持しておいて焼い回すことにする。
                if( hitEffect != null)
                {
                    // The stored prefab is used for every later target and placed as a child of
                    // that target.
                    GameObject eff = GameObject.Instantiate(hitEffect, target.gameObject.transform);
                }
                else
                {
                    // Until a load callback has stored the prefab in hitEffect, each target starts
                    // its own load. The loaded instance sits 0.5 above the target and is destroyed
                    // after 2 seconds.
                    AssetUtils.LoadAsset<GameObject>("FX_Cannon_Normal_Explosion_00", (GameObject loadObject) =>
                    {
                        if (target != null)
                        {
                            Vector3 effectPos = new Vector3(
                                    target.gameObject.transform.position.x,
                                    target.gameObject.transform.position.y + 0.5f,
                                    target.gameObject.transform.position.z
                                );
                            GameObject buffObject = GameObject.Instantiate(loadObject, effectPos, Quaternion.identity);
                            buffObject.name = "CollarBombEffect";
                            hitEffect = loadObject;
                            GameObject.Destroy(buffObject, 2.0f);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Output array returned by GetRushing and refilled on every call.
        /// </summary>
        private bool[] m_rushing = new bool[3];
        /// <summary>
        /// Rush flags set by Rush: [0] cannon, [1] machine gun, [2] SE.
        /// </summary>
        private bool[] m_rushType = new bool[3];
        /// <summary>
        /// Seconds left before auto-death. Only counted down once m_autoDeadFlag is set.
        /// </summary>
        private float m_autoDeadWait = 10;
        private bool m_autoDeadFlag;
        /// <summary>
        /// Set by EnableAutoLockOn. While false, OnUpdate does no lock-on work at all.
        /// </summary>
        private bool m_autoLockOnEnable;
        [NonSerialized]
        private WeaponBehavior m_weaponBehaviour;
        [NonSerialized]
        private CharacterBrain m_target;
        [SerializeField]
        private MountRotate m_mountRotate;
        /// <summary>
        /// Indexed by ToWeaponIndex(slot), so entries must be ordered by the weapon slot enum
        /// values.
        /// </summary>
        [SerializeField]
        private DogMount[] m_mounts;
        /// <summary>
        /// Rush time left; above zero means a rush is active.
        /// </summary>
        private float m_rushTimeRemain;
        /// <summary>
        /// Character master row. Dodging and AddRushPower read its multipliers, so it must be set
        /// before they run.
        /// </summary>
        private Master.MmCharacter.Param _mmCharacter;
        private int m_controlId;        //操作ID。本隊が0、2P隊が1

        /// <summary>
        /// Target chosen by the player. While set it overrides m_target in GetTarget, and OnUpdate
        /// clears it when it becomes too far or dead.
        /// </summary>
        private CharacterBrain m_manualLockonTarget;
        /// <summary>
        /// Target picked by LockOnAim. LockOn reuses it if it is still within range.
        /// </summary>
        private CharacterBrain m_aimLockonTarget;

        //生成時の初期化
        protected override void InitializeOnInstantiated(CharacterEntity entity)
        {
            // With no entity passed in, a DogBrain that is the only one in the scene takes the
            // active PC. Otherwise it takes the sub PC and starts invincible, which sends its hits
            // down the charging branch of OnBulletHitImpl.
            if (entity == null)
            {
                GameManager.GetAllCharacterEntities();
                // The count includes this instance, so a result of 1 means no other dog exists.
                if (UnityEngine.Object.FindObjectsOfType(typeof(DogBrain)).Length == 1)
                {
                    SetEntity(GameManager.GetActivePc());
                }
                else
                {
                    SetEntity(GameManager.GetSubPc());
                    SetInvincible(true);
                }
            }
            // SetDirty is registered as the entity's dirty observer. The character master lookup
            // uses the entity's CharacterId.
            GetEntity().AddDirtyObserver(SetDirty);
            _mmCharacter = MasterManager.Characters.Find(GetEntity().CharacterId);
        }

        //現在のルーム
        [SerializeField]
        private Room m_currentRoom;
        /// <summary>
        /// Set by UpdateCurrentRoom each frame. It keeps the last room found while the dog stands
        /// in none.
        /// </summary>
        public Room CurrentRoom
        {
            get
            {
                return m_currentRoom;
            }
        }

        //毎フレームの更新
        protected override void OnUpdate()
        {
            // A manual lock is dropped beyond SELF_LOCKON_DISTANCE (a plain distance, not squared)
            // or when either side is dead. While no manual lock exists, AutoLockOn runs every
            // frame.
            if (m_autoLockOnEnable)
            {
                if (m_manualLockonTarget != null)
                {
                    if (m_manualLockonTarget.GetDistanceFromPc() > Const.GetInt("SELF_LOCKON_DISTANCE")
                        || m_manualLockonTarget.GetEntity().IsDead()
                        || this.GetEntity().IsDead()
                        )
                    {
                        m_manualLockonTarget = null;
                    }
                }

                if (m_manualLockonTarget == null)
                {
                    AutoLockOn();
                }
            }

            // Runs every frame whether or not lock-on is enabled.
            UpdateCurrentRoom();
            AutoDead();
            Dodging();
        }

        //毎フレームの更新
        protected override void OnFixedUpdate()
        {
            // The fixed step is scaled by the in-game time scale, so a scale of 0 freezes weapon
            // timers and the rush countdown.
            float dt = Time.fixedDeltaTime * Garvaren.Core.TimeManager.InGameTime.TimeScale;
            WeaponTimeProgress(CharacterEntity.EquipSlot.WEAPON_CENTER, dt);
            WeaponTimeProgress(CharacterEntity.EquipSlot.WEAPON_LEFT, dt);
            WeaponTimeProgress(CharacterEntity.EquipSlot.WEAPON_RIGHT, dt);
            WeaponTimeProgress(CharacterEntity.EquipSlot.COLLAR, dt);
            CureOfTime();
            m_rushTimeRemain -= dt;
        }

        /// <summary>
        /// Each CURE_OF_TIME mod on any of the five slots keeps its own timer in mod.Value.
        /// Parameter 1 is the interval and parameter 0 the HP healed.
        /// </summary>
        private void CureOfTime()
        {
            CharacterEntity m_entity = this.GetEntity();
            int num = ModUtils.FindModOfType(MmMod.ProcessType.CURE_OF_TIME, ref ModUtils.SharedBuffer, new IBulletSource[]
                            {
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR),
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER),
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT),
                                m_entity.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT),
                            });
            for (int i = 0; i < num; i++)
            {
                ModEntity mod = ModUtils.SharedBuffer[i];
                mod.Value += Time.fixedDeltaTime * Garvaren.Core.TimeManager.InGameTime.TimeScale;
                float decTime = mod.MmMod.GetFloatParam(1);
                if (mod.Value >= decTime)
                {
                    // Subtracting the interval instead of zeroing keeps the leftover time.
                    // Example: with an interval of 5 and a value of 5.02, 10 HP is healed and 0.02
                    // carries into the next interval. At most one heal per mod happens per step.
                    mod.Value -= decTime;
                    int healValue = (int)mod.MmMod.GetFloatParam(0);
                    this.Heal(healValue);

                    if (MenuManager.Instance != null)
                    {
                        MenuManager.Instance.UpdateDisposbaleItemuHud();
                    }
                }
            }
        }

        //回避可能か
        public bool CanDodge()
        {
            // Cooling must reach DodgeCoolingTime and no dodge may be running. m_dodgeCooling
            // starts at 1000, so the first dodge is available at once when the cooling time is at
            // most 1000.
            return m_dodgeCooling >= GetEntity().DodgeCoolingTime && !IsDodging();
        }

        //回避中か
        public bool IsDodging()
        {
            // Dodging clamps m_dodgeTime to the duration, so the dodge ends exactly when the two
            // are equal. m_dodgeTime starts at float.MaxValue, so no dodge is active at first.
            return m_dodgeTime < m_dodgeDuration;
        }

        //回避再使用可能値求め
        public float GetDodgeCoolingProgress()
        {
            // Returns refill progress from 0 to 1.
            return Mathf.Clamp01(m_dodgeCooling / GetEntity().DodgeCoolingTime);
        }

        //回避使用
        public void Dodge(Vector3 dir)
        {
            // IMMEDIATE_DODGE mods on the protector and collar add up to a percent chance of
            // starting the cooling at 100 instead of 0. Example: a sum of 25.3 rounds up to 26,
            // which beats rolls 0 to 25, so 26 in 100. Cooling at 100 makes the next dodge ready
            // at once only when DodgeCoolingTime is at most 100.
            CharacterEntity m_entity = GetEntity();

            //即回避を発動させるかどうか
            float ratio = ModUtils.GetParams_Sum(MmMod.ProcessType.IMMEDIATE_DODGE, 0, new IBulletSource[] {
                            m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                            m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR)});
            int ratioPercent = Mathf.CeilToInt(ratio);
            int rand = UnityEngine.Random.Range(0, 100);
            if (ratioPercent > rand)
            {
                m_dodgeCooling = 100.0f;
            }
            else
            {
                m_dodgeCooling = 0.0f;
            }

            // Resets the dodge clock and stores a normalised direction and the start position.
            // Dodging measures the target point from these.
            m_dodgeTime = 0.0f;
            m_dodgeDir = dir.normalized;
            m_dodgePos = transform.position;//今の場所

            // Opens the invincibility window. Dodging closes it when the dodge ends, so with the
            // defaults of 0.35 for invincibility and 0.25 for the dodge, the dodge is invincible
            // the whole way.
            m_dodgeIncredibleTime = m_dodgeIncredibleDuration;

            // The dodge FX is created once as a child of the dog, and later dodges re-enable and
            // replay its particle systems.
            if (m_dodgeFx == null)
            {
                m_dodgeFx = GameObject.Instantiate(GlobalParam.GetDodgeFx(), transform);

                m_dodgeFxPs = m_dodgeFx.GetComponentsInChildren<ParticleSystem>();
            }
            else
            {
                m_dodgeFx.SetActive(true);

                foreach (var ps in m_dodgeFxPs)
                {
                    ps.gameObject.SetActive(true);
                    ps.Play();
                }
            }

            // Only the first SPEED_UP_AFTER_DODGE mod's buff is added.
            int num = ModUtils.FindModOfType(MmMod.ProcessType.SPEED_UP_AFTER_DODGE, ref ModUtils.SharedBuffer, new IBulletSource[] {
                            m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                            m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR)});
            if (num > 0)
            {
                GetEntity().AddBuff(ModUtils.SharedBuffer[0].MmMod.StrParam, true);
            }
        }
        //回避中の処理
        public Vector3 Dodging()
        {
            float coolingMul = 1.0f;

            // The character's DodgeAdd scales the refill rate. Example: 1.5 refills the cooling
            // 1.5 times as fast as in-game time.
            coolingMul = _mmCharacter.DodgeAdd;

            m_dodgeCooling += TimeManager.InGameTime.DeltaTime * coolingMul;

            if (IsDodging())
            {
                // Dodge timing uses system time, so the in-game time scale does not slow the dodge
                // or its invincibility, unlike the cooling refill above.
                m_dodgeIncredibleTime -= TimeManager.SystemTime.DeltaTime;
                if (m_dodgeIncredibleTime > 0)
                {
                    m_dodgeIncredible = true;
                }
                else
                {
                    m_dodgeIncredible = false;
                }

                m_dodgeTime += TimeManager.SystemTime.DeltaTime;
                m_dodgeTime = Mathf.Clamp(m_dodgeTime, 0, m_dodgeDuration);

                float ratio = m_dodgeTime / m_dodgeDuration;


                float distance = Const.Get("DODGE_DISTANCE");

                // Returns the offset from the current position to the point DODGE_DISTANCE along
                // the dodge direction from where the dodge began.
                return (m_dodgePos + m_dodgeDir * distance) - this.transform.position;
            }

            // Outside a dodge, invincibility is off and the window is reset for the next dodge.
            m_dodgeIncredible = false;
            m_dodgeIncredibleTime = m_dodgeIncredibleDuration;

            return Vector3.zero;
        }
        //武器の時間経過
        private void WeaponTimeProgress(CharacterEntity.EquipSlot slot, float dt)
        {
            // Empty slots are skipped.
            ItemEntity weapon = GetEntity().GetEquipment(slot);
            if (weapon != null)
            {
                weapon.TimeProgress(dt);
            }
        }

        //ラッシュパワー追加
        public void AddRushPower(float addPower = 1.0f)
        {
            //ラッシュ溜まり増減値補正
            float coolingMul = 1.0f;

            // Raw rush power is scaled by the character's RashAdd before it is stored.
            coolingMul = _mmCharacter.RashAdd;

            GetEntity().RushPower += addPower * coolingMul;

            // Above 99.99% the raw value is set to the collar's ReloadingTime, which is exactly
            // 100%, so any overshoot is removed. Example: with a ReloadingTime of 50, a value of
            // 49 plus 2 gives 51, which is 102% clamped to 100, and is stored as 50. The tutorial
            // window opens only the first time.
            if (GetRushPower() > 99.99f)
            {
                ItemEntity itemEntity = GetEntity().GetEquipment(CharacterEntity.EquipSlot.COLLAR);
                if (itemEntity != null)
                {
                    if (!IsRushMaxTutorialOpened())
                    {
                        MenuManager.Instance.OpenTutorialWindow("TUTORIAL_RUSHMAX");
                        SetRushMaxTutorialOpened();
                    }

                    float rushValue = itemEntity.ReloadingTime;
                    
                    GetEntity().RushPower = rushValue;
                }
            }
        }
        private void DecRushPower(float decPower)
        {

            if (GetRushPower() < 100.0f)
            {
                GetEntity().RushPower -= decPower;
            }

            if (GetEntity().RushPower < 0.0f)
            {
                GetEntity().RushPower = 0.0f;
            }
        }
        //ラッシュパワー取得
        public float GetRushPower()
        {
            // Rush power is given as a percent of the collar's ReloadingTime, clamped to 0–100,
            // and is 0 with no collar. Example: a raw value of 25 against a ReloadingTime of 50
            // gives 50. Negative ReloadingTime is treated as 0.
            ItemEntity itemEntity = GetEntity().GetEquipment(CharacterEntity.EquipSlot.COLLAR);
            float rushPower = 0.0f;
            if (itemEntity != null)
            {
                //ラッシュ増加値
                float rushValue = itemEntity.ReloadingTime;
                if (rushValue < 0.0f)
                {
                    rushValue = 0.0f;
                }
                rushPower = (GetEntity().RushPower / rushValue) * 100.0f;
            }
            rushPower = Mathf.Clamp(rushPower, 0.0f, 100.0f);
            return rushPower;
        }
        //ラッシュパワーリセット
        public void ResetRushPower()
        {
            // Clears the raw gauge.
            GetEntity().RushPower = 0.0f;
        }

        //射撃
        public void Fire(CharacterEntity.EquipSlot slot, bool rush = false)
        {
            // Nothing fires before the brain is initialized.
            if (IsInitialized == false)
            {
                return;
            }
            if (slot == CharacterEntity.EquipSlot.COLLAR)
            {
                // The collar only fires with a full gauge, using the same 99.99 threshold as
                // AddRushPower.
                if (GetRushPower() < 99.99f)
                {
                    return;
                }
            }

            //装備ちゃんと装備してる？
            if (GetEntity().GetEquipmentId(slot) == 0)
            {
                return;
            }

            ItemEntity boltEntity = GetEntity().GetEquipment(slot);
            if (slot == CharacterEntity.EquipSlot.COLLAR)
            {
                // Firing the collar empties the gauge. Outside a rush it also sets off the bomb.
                GetEntity().RushPower = 0.0f;
                if (!rush)
                {
                    BombAttack();
                    Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlaySe("RUSH_START", Garvaren.UI.SoundManager.SeType.COMMON);
                }
            }
            else if (!rush && boltEntity.IsBulletEmpty())
            {
                // An empty magazine starts a reload. The code then goes on to the fire attempt
                // below instead of returning.
                boltEntity.ForceReload(false);
            }
            else if (!rush && !boltEntity.CanAction())
            {
                // A weapon that cannot act shows the reload warning (true while reloading, false
                // otherwise) and returns in either case. Rush fire skips this check and the
                // empty-magazine check.
                if (MenuManager.Instance != null)
                {
                    if (boltEntity.IsReloading())
                    {
                        MenuManager.Instance.WeaponReloadWarning(true);
                        return;
                    }
                    else
                    {
                        MenuManager.Instance.WeaponReloadWarning(false);
                    }
                }

                return;
            }

            Transform muzzleTransform = transform;
            if (slot != CharacterEntity.EquipSlot.COLLAR)
            {
                // The mount is found by the slot's enum value, so the collar, which has no mount,
                // keeps the dog's own transform as its muzzle.
                WeaponBehavior weaponBehaviour = m_mounts[ToWeaponIndex(slot)].GetWeapon();
                if (weaponBehaviour == null)
                {
                    return;
                }
                muzzleTransform = weaponBehaviour.transform;
            }
            
            if (slot == CharacterEntity.EquipSlot.COLLAR)
            {
                Garvaren.Core.Singleton<Garvaren.UI.SoundManager>.Instance.PlayVoice("VOICE_ROAR");
            }

            // The collar always reaches the FX and bullet, even when Action returns false. Weapons
            // do only when Action succeeds.
            if (boltEntity.Action(rush) || slot == CharacterEntity.EquipSlot.COLLAR)
            {

                MmFx.Param fxParam = MasterManager.Fx.Find(boltEntity.FxId);

                ReferenceHelper mineHelper = ReferenceHelper.Get(this.transform);
                // Aims at m_target and not at GetTarget. With no target, a null reference is
                // passed.
                ReferenceHelper targetHelper = ReferenceHelper.Get((m_target != null) ? m_target.transform : null);
                ReferenceHelper muzzleHelper = ReferenceHelper.Get(muzzleTransform);

                FxEmitter.Emit(MmFx.FrameType.CHARGE, fxParam, mineHelper, targetHelper, muzzleHelper);
                FxEmitter.Emit(MmFx.FrameType.MUZZLE, fxParam, mineHelper, targetHelper, muzzleHelper);

                BulletSource.Fire(boltEntity, GetEntity(), this.transform, (m_target != null) ? m_target.transform : null, muzzleTransform, 0, rush);
            }

            // Weapon use is recorded for every call that gets past the early returns, including
            // ones where Action failed.
            DungeonManager.UseWeapon(boltEntity.ItemId);
        }

        public override void PlayBattleVoice(string name)
        {
            // Posts the named voice event on this dog's game object.
            Garvaren.Sound.AkSoundEngine.PostEvent(name, gameObject);
        }

        //ダーティに成ったコールバック
        private void SetDirty()
        {

        }


        //========== ここから自動ロックオンの処理

        //ターゲットの自動取得
        private List<CharacterBrain> m_bufferAutomaticallyTarget = new List<CharacterBrain>(200);
        /// <summary>
        /// Works in two stages. First it sweeps forward with sphere casts whose radius doubles each
        /// time (0.02, 0.04 … 10.24, ten casts) and stops once a cast finds something. Only objects
        /// named with "EZ" that carry a CharacterBrain, or traps reached through a HitCollider, can
        /// be chosen. If nothing is found, the live non-dog brain closest in angle is used instead.
        /// </summary>
        private void AutoLockOn()
        {
            CharacterBrain minBrain = null;
            float m_maxDistance = Const.GetInt("AUTO_TARGET_DISTANCE");


            CharacterBrain sphereMinBrain = null;

            float searchDist = 0.01f;
            for (int len = 0; len < 10; len++)//緩めなのは10階だてまで
            {
                if (sphereMinBrain != null)
                {
                    break;
                }
                searchDist = searchDist * 2.0f;

                //前方にあるオブジェクトを取得
                RaycastHit[] hits = Physics.SphereCastAll(transform.position, searchDist, transform.forward, m_maxDistance);
                Debug.DrawRay(transform.position, transform.forward, Color.red, 1.0f, false);
                float newDist = float.MaxValue;
                foreach (RaycastHit hit in hits)
                {
                    if (gameObject == hit.collider.gameObject)
                    {
                        //犬自体とは判定を取らない
                        continue;
                    }
                    float distance = Vector3.Distance(transform.position, hit.collider.gameObject.transform.position);
                    // Within one cast, only a hit nearer than the best so far can replace it.
                    // Distance is measured to the hit object's position, not to the hit point.
                    if (newDist <= distance)
                    {
                        //短距離でめけてる
                        continue;
                    }
                    if (hit.collider.gameObject.name.Contains("FX_"))
                    {
                        //炎のDOTならロックオンしない
                        continue;
                    }
                    if (hit.collider.gameObject.name.Contains("AoE_Field_"))
                    {
                        //炎のエリアならロックオンしない
                        continue;
                    }

                    // Any "EZ" object without a CharacterBrain ends up skipped.
                    if (hit.collider.gameObject.name.Contains("EZ"))//こいつだけは別扱いだ
                    {
                        //エネミーのブレインを取得できるかどうか
                        CharacterBrain tcbrain = hit.collider.gameObject.GetComponent<CharacterBrain>();
                        if (tcbrain != null)
                        {
                            sphereMinBrain = tcbrain;
                            //ロックオンしたので記録
                            newDist = distance;
                            continue;
                        }

                    }
                    else if (hit.collider.gameObject.name.Contains("DC"))//クリハザくん、レイキャしない
                    {
                        //該当しないので、次のレイキャスト追加
                        continue;
                    }
                    else
                    {
                        HitCollider targetcollider = hit.collider.gameObject.GetComponent<HitCollider>();
                        if (targetcollider == null)
                        {
                            //対象しないオブジェクトだったので、次のレイキャスト
                            continue;
                        }
                        if (targetcollider.Brain == null)
                        {
                            //対象しないオブジェクトだったので、次のレイキャスト
                            continue;
                        }
                        if ((targetcollider.Brain as TrapBrain) == null)
                        {
                            //対象しないオブジェクトだったので、次のレイキャスト
                            continue;
                        }
                        sphereMinBrain = targetcollider.Brain;
                        //ロックオンしたので記録
                        newDist = distance;
                        continue;
                    }
                }
            }

            // The sphere cast result wins whenever it found anything.
            if (sphereMinBrain != null)
            {
                minBrain = sphereMinBrain;
            }
            else
            {
            //ブロードキャスト取得
            IReadOnlyList<CharacterBrain> brainList = GetAll();
                float m_maxDistance2 = Const.GetInt("AUTO_TARGET_DISTANCE");
                //エネミー一覧取得
                m_bufferAutomaticallyTarget.Clear();
                for (int i = 0; i < brainList.Count; i++)
                {
                    CharacterBrain candidateBrain = brainList[i];
                    if (candidateBrain == this || candidateBrain.Ignore)
                    {
                        continue;
                    }
                    if (candidateBrain.GetEntity() == null)
                    {
                        continue;
                    }
                    if (candidateBrain.GetEntity().IsDead())
                    {
                        continue;
                    }
                    if (candidateBrain.GetSqrDistanceFromPc() > m_maxDistance2 * m_maxDistance2)
                    {
                        continue;
                    }
                    // Dogs are left out of the fallback, so another dog is never auto-targeted
                    // here.
                    if (candidateBrain.GetEntity().Brain is DogBrain)
                    {
                        //犬は除外
                        continue;
                    }

                    m_bufferAutomaticallyTarget.Add(candidateBrain);
                }


                //来衛門視点での標的
                Vector3 iForward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
                float minDorp = float.MaxValue;
                for (int i = 0; i < m_bufferAutomaticallyTarget.Count; i++)
                {
                    CharacterBrain candidateBrain = m_bufferAutomaticallyTarget[i];
                    Vector3 itcPos = candidateBrain.transform.position - transform.position;
                    // The offset is not flattened, so height difference adds to the angle.
                    // Example: with forward (0,0,1), a target at (1,0,1) is 45° off and one at
                    // (0,0,5) is 0° off, so the farther one is chosen.
                    float dp = Vector3.Angle(iForward, itcPos);

                    if (minDorp > dp)
                    {
                        minBrain = candidateBrain;
                        minDorp = dp;
                    }
                }
            }



            // Becomes null when neither stage finds anything.
            m_target = minBrain;
        }

        //ロックオン機能有効化
        public void EnableAutoLockOn()
        {
            // Nothing in this class turns auto lock-on off again.
            m_autoLockOnEnable = true;
        }

        //マニュアルロックオン
        public void LockOn(bool active)
        {
            // Releasing the lock clears both the manual and the aim target.
            if (!active)
            {
                m_manualLockonTarget = null;
                m_aimLockonTarget = null;
                return;
            }

            // A lock needs a current target and a living dog.
            if (m_target == null|| this.GetEntity().IsDead())
            {
                return;
            }

            if (m_aimLockonTarget != null)
            {
                float m_maxDistance = Const.GetInt("AUTO_TARGET_DISTANCE");
                // An aim target out of range is dropped, and then the manual lock becomes null
                // rather than falling back to m_target.
                if (m_aimLockonTarget.GetSqrDistanceFromPc() >= m_maxDistance * m_maxDistance)
                {
                    m_aimLockonTarget = null;
                }
                m_manualLockonTarget = m_aimLockonTarget;
            }
            else
            {
                m_manualLockonTarget = m_target;
            }
        }
        
        //エイムロックオン
        public void LockOnAim(float horizon, float vertical)
        {

            // Needs Camera.main. The search direction is the flattened camera forward scaled by
            // the vertical input plus the camera right scaled by the horizontal input.
            Transform aimTransform = Camera.main.transform;
            Vector3 forward = Vector3.ProjectOnPlane(aimTransform.forward, new Vector3(0, 1, 0));
            Vector3 forwardNormal = forward.normalized;
            //ブロードキャスト取得
            float m_maxDistance = Const.GetInt("AUTO_TARGET_DISTANCE");

            Vector3 viewPos = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
            CharacterBrain newTarget = null;

            // Reacts only when an input axis is strictly beyond ±0.7. Smaller inputs return
            // without changing any target.
            if ((horizon > 0.0f && horizon <= 1.0f && horizon> 0.7f) | (horizon < 0.0f && horizon >= -1.0f && horizon < -0.7f)
                || (vertical > 0.0f && vertical <= 1.0f && vertical > 0.7f) | (vertical < 0.0f && vertical >= -1.0f && vertical < -0.7f)
                )
            {

                IReadOnlyList<CharacterBrain> brainList = GetAll();

                // With fewer than two brains, none can be other than this dog, so there is nothing
                // to lock on to.
                if (brainList.Count < 2)
                {
                    //視点移動させる
                    return;
                }

                // Checks only that some live brain is in range. The candidate found is not itself
                // used as the target.
                bool findLockon = false;
                float m_maxDistance2 = Const.GetInt("AUTO_TARGET_DISTANCE");

                for (int i = 0; i < brainList.Count; i++)
                {
                    CharacterBrain candidateBrain = brainList[i];
                    if (candidateBrain == this || candidateBrain.Ignore)
                    {
                        continue;
                    }
                    if (candidateBrain.GetEntity() == null)
                    {
                        continue;
                    }
                    if (candidateBrain.GetEntity().IsDead())
                    {
                        continue;
                    }
                    if (candidateBrain.GetSqrDistanceFromPc() > m_maxDistance2 * m_maxDistance2)
                    {
                        continue;
                    }
                    findLockon = true;
                    break;
                }

                if (!findLockon)
                {
                    return;
                }

                // Each later cast triples the radius (0.00005, 0.00015, 0.00045 …) for up to 20
                // casts, stopping once a hit is accepted.
                float searchDist = 0.00005f;

                bool find = false;

                //距離ごとにレイキャスト範囲を広げてトラップやアイテムにロックオンする
                for (int len = 0; len < 20; len++)//緩めなのは20階建てまで
                {
                    if (find)
                    {
                        break;
                    }
                    RaycastHit[] hits = Physics.SphereCastAll(viewPos, searchDist, forwardNormal* vertical+ aimTransform.right * horizon, m_maxDistance);
                    Debug.DrawRay(viewPos, (forwardNormal * vertical + aimTransform.right * horizon) * m_maxDistance, Color.red, 1.0f, false);
                    float newDist = float.MaxValue;
                    foreach (RaycastHit hit in hits)
                    {
                        if (gameObject == hit.collider.gameObject)
                        {
                            //犬自体とは判定を取らない
                            continue;
                        }
                        float distance = Vector3.Distance(viewPos, hit.collider.gameObject.transform.position);
                        if (newDist <= distance)
                        {
                            //短距離でめけてる
                            continue;
                        }
                        if (hit.collider.gameObject.name.Contains("FX_"))
                        {
                            //炎のDOTならロックオンしない
                            continue;
                        }
                        if (hit.collider.gameObject.name.Contains("AoE_Field_"))
                        {
                            //炎のエリアならロックオンしない
                            continue;
                        }

                        if (hit.collider.gameObject.name.Contains("EZ"))//こいつだけは別扱いだ
                        {
                            //エネミーのブレインを取得できるかどうか
                            CharacterBrain tcbrain = hit.collider.gameObject.GetComponent<CharacterBrain>();
                            if (tcbrain != null)
                            {
                                newTarget = tcbrain;
                                //ロックオンしたので記録
                                newDist = distance;
                                find = true;
                                continue;
                            }

                        }
                        else
                        {
                            // There is no separate "DC" branch here, so such objects go through
                            // the HitCollider and TrapBrain checks.
                            HitCollider targetcollider = hit.collider.gameObject.GetComponent<HitCollider>();
                            if (targetcollider == null)
                            {
                                //対象しないオブジェクトだったので、次のレイキャスト
                                continue;
                            }
                            if (targetcollider.Brain == null)
                            {
                                //対象しないオブジェクトだったので、次のレイキャスト
                                continue;
                            }
                            if ((targetcollider.Brain as TrapBrain) == null)
                            {
                                //対象しないオブジェクトだったので、次のレイキャスト
                                continue;
                            }
                            newTarget = targetcollider.Brain;
                            //ターゲットTrapだったので記録
                            newDist = distance;
                            find = true;
                            continue;
                        }
                    }
                    searchDist += searchDist * 2.0f;
                }
            }
            else
            {
                //レティクルが移動しない場合、変更しない
                return;
            }

            // With no new hit, the previous aim target is kept. A new hit replaces it. Either way
            // newTarget ends equal to m_aimLockonTarget.
            if (newTarget == null)
            {
                newTarget = m_aimLockonTarget;
            }
            else
            {
                m_aimLockonTarget = newTarget;
            }
            if (m_aimLockonTarget == null)
            {
                // With no aim target at all, the manual lock is cleared.
                m_manualLockonTarget = null;
                return;
            }
            if (this.GetEntity().IsDead())
            {
                return;
            }
            // A living dog locks on both manually and as its current target.
            m_manualLockonTarget = m_aimLockonTarget;
            m_target = newTarget;
        }

        //マニュアルロック中
        public bool IsManualLockOn()
        {
            // True while a manual or aim lock is held.
            return m_manualLockonTarget != null;
        }

        //現在のルームの更新
        private void UpdateCurrentRoom()
        {
            // Unity's ClosestPoint returns the point unchanged when it lies inside the collider,
            // so equality means the dog is inside. The first matching enabled room wins, and if
            // none matches the previous room is kept.
            foreach (Room room in Garvaren.Core.GetableAllEnabled<Room>.GetAll())
            {
                if (room.Collider != null)
                {
                    if (room.Collider.ClosestPoint(transform.position) == transform.position)
                    {
                        this.m_currentRoom = room;
                        break;
                    }
                }
            }
        }

        //武器用の配列添え字に変換
        private int ToWeaponIndex(CharacterEntity.EquipSlot slot)
        {
            // A plain cast: weapon slot enum values double as indices into m_mounts.
            return (int)slot;
        }

        //犬の当たり
        protected override void OnDot(bool isDamaged)
        {
            // The HUD is refreshed only when the damage-over-time tick actually dealt damage.
            if (!isDamaged)
            {
                return;
            }
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.UpdateDisposbaleItemuHud();
            }
        }

        /// <summary>
        /// Set by OnKilled on its first run. Later runs exit at once.
        /// </summary>
        private bool _killedFlag;

        /// <summary>
        /// Set and read only through SetDogViewMode and IsDogViewMode.
        /// </summary>
        private bool _dogViewMode;

        //---------- 回避
        [SerializeField]
        private float m_dodgeDuration = 0.25f;

        /// <summary>
        /// Length of the dodge invincibility window, in system time.
        /// </summary>
        [SerializeField]
        private float m_dodgeIncredibleDuration = 0.35f;

        /// <summary>
        /// Starts at float.MaxValue so no dodge is active before the first Dodge call.
        /// </summary>
        private float m_dodgeTime = float.MaxValue;

        /// <summary>
        /// Starts high so the first dodge is ready at once. Each Dodge call resets it to 0 or 100.
        /// </summary>
        private float m_dodgeCooling = 1000.0f;

        private Vector3 m_dodgeDir;

        private Vector3 m_dodgePos;

        /// <summary>
        /// Time left in the invincibility window. Dodging counts it down and resets it.
        /// </summary>
        private float m_dodgeIncredibleTime;

        /// <summary>
        /// Read by IsInvincible and by the dodge bonus in hit charging.
        /// </summary>
        private bool m_dodgeIncredible;

        /// <summary>
        /// Created on the first dodge and reused afterwards.
        /// </summary>
        private GameObject m_dodgeFx;
        private ParticleSystem[] m_dodgeFxPs;

        //------被弾時のカウンター情報
        int damageCountItem = 0;
        /// <summary>
        /// See the item counter. Capped at the trap limit.
        /// </summary>
        int damageCountTrap = 0;
        /// <summary>
        /// Set through SetChargeEffect. Left null, charge toggling does nothing.
        /// </summary>
        private GameObject _chargeEffect;

        public void SetDogViewMode( bool setFlag)
        {
            _dogViewMode = setFlag;
        }


        //犬視点モードか
        public bool IsDogViewMode()
        {
            return _dogViewMode;
        }

        /// <summary>
        /// Invoked by UseDisposableItem after a disposable item's effect is applied.
        /// </summary>
        public delegate void DisposableItemCallback();

    }
}
