/*
 * Carries the outcome of one attack between an attacker and a defender: the damage value, hit
 * flags, buff and item effects, broken-part state and an optional world-space popup position.
 * Callers fill the public fields after construction. Apply then pushes the result to the defender
 * and attacker callbacks in a fixed order and applies any chained statements in
 * addDamageStatement. DamagePopupSpawner.BeAttackedListener reads the same fields to choose its
 * popups.
 */
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.Item;
using UnityEngine;
using Pritavex.UI;

namespace Pritavex.Battle
{
    /// <summary> ダメージを発生する行動結果 </summary>
    /// <remarks> 攻撃の効果記述 </remarks>
    public class DamageStatement
    {
        /// <summary> ダメージ値 </summary>
        public int damage;
        /// <summary> クリティカルヒットしたか </summary>
        public bool isCritical;
        /// <summary> ミスしたか </summary>
        public bool isMiss;
        /// <summary> 非ダメージか（=回復・ポップアップ無し) </summary>
        public bool isNonDamage;
        /// <summary> 攻撃者 </summary>
        public IDamageStatement Attacker { get; private set; }
        /// <summary> 防御者 </summary>
        public IDamageStatement Defender { get; private set; }
        /// <summary> バフ情報　ActSpecial、部位破壊の説明バナーを出すか出さないかのフラグでもある </summary>
        public BuffEntity buff;
        /// <summary> ActSpecial発動説明をダメージ数字付近に表示するかしないか　＊当たる前に出るのを防ぐフラグ </summary>
        public bool actSpecialEnable;
        /// <summary> 属性 </summary>
        public AttackAttribute attribute;

        /// <summary>
        /// Selects the item banner in BeAttackedListener; the constructor default NONE shows none.
        /// </summary>
        public ProcessType itemProcessType;

        public BrokenVehiclePartUtils.DamagedCondition brokenDamagedCondition;
        public BrokenVehiclePartUtils.IBrokenVhiclePart brokenSelectedPart;

        public bool isVoiceLvupItemBoss;
        public bool isOnBeHitVoiceOff;
        public bool isSlipDamage;
        public bool isInstantDeath;

        public bool isDamagePopWorldPosition;   ///< ダメージポップアップするポジションをワールド座標でさしているか？
        public Vector3 damagePopWorldPosition;  ///< ダメージポップアップワールド座標
        /// <summary>
        /// Exact runtime types recorded at construction. Apply compares them with ==, so subclasses
        /// of the checked types do not match.
        /// </summary>
        System.Type m_attackerType;
        System.Type m_defenderType;

        /// <summary>
        /// Further statements that Apply applies after this one, each only if its defender still
        /// exists and is alive.
        /// </summary>
        public List<DamageStatement> addDamageStatement;
        public BattleBrainBase.IBattleCalculateSource sorce;

        public SelectionInfo actionInfo;

        /// <summary>
        /// The damage, isCritical, isMiss and isNonDamage fields keep their default zero/false
        /// values. The runtime types of both sides are captured here for the rider check in Apply.
        /// </summary>
        public DamageStatement(IDamageStatement attacker, IDamageStatement defender, AttackAttribute attribute, SelectionInfo actionInfo, bool _ActSpecial = true)
        {
            Attacker = attacker;
            Defender = defender;
            buff = null;
            actSpecialEnable = _ActSpecial;
            brokenDamagedCondition = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
            brokenSelectedPart = null;
            isVoiceLvupItemBoss = false;
            isOnBeHitVoiceOff = false;
            isSlipDamage = false;
            isInstantDeath = false;
            isDamagePopWorldPosition = false;
            itemProcessType = ProcessType.NONE;
            addDamageStatement = new List<DamageStatement>();
            this.attribute = attribute;
            this.actionInfo = actionInfo;

            m_attackerType = attacker.GetType();
            m_defenderType = defender.GetType();
        }

        /// <summary>
        /// このダメージ結果をターゲット側に反映
        /// </summary>
        public bool Apply()
        {
            // イベントスクリプトを現在実行中ならば処理は何もしない
            if (Singleton<EventScriptEngine>.Instance.IsInExclusiveMode == true)
                return false;
            // Read from the defender as constructed, before any vehicle redirect below. Kill
            // callbacks fire only if Defender is dead afterwards while this value was false.
            bool isDeadPreviously = Defender.IsDead;

            // Casting to MonoBehaviour makes the null checks below use Unity's overloaded
            // comparison, which also treats destroyed objects as null.
            MonoBehaviour attacker = (MonoBehaviour)Attacker;
            MonoBehaviour defender = (MonoBehaviour)Defender;

            #region 人間のダメージを乗っているビークルにすり替える

            // When an enemy hits a riding human, the hit is redirected to the vehicle's
            // VehicleBattleBrain, replacing Defender for the rest of this call and for later reads
            // of the statement. Any exception in this block is discarded and the defender is left
            // as it was.
            try
            {
                {
                    bool from_character = m_attackerType == typeof(Pritavex.Character.EnemyBattleBrain);
                    bool to_character = m_defenderType == typeof(Pritavex.Character.HumanBattleBrain);
                    bool check_is_defender_null = defender != null;
                    if (from_character && to_character && check_is_defender_null)
                    {
                        //原因不明のnullチェック

                        //defender が簡易実体化してしまう箇所まで調査が及ばなかったので簡易実体化しないように最低限な回避処理

                        HumanEntity entity = ((HumanBattleBrain)defender).GetBrain().GetEntity();

                        if (entity.IsRiding)
                        {
                            VehicleBattleBrain vbObject = Core.Singleton<GameManager>.Instance.FindVehicleGameObject(entity.GetVehicle()).GetComponent<VehicleBattleBrain>();
                            Defender = vbObject;
                            defender = vbObject;
                        }
                    }
                }
            }
            catch { }
            #endregion

            if (defender != null)
        {
            // Callbacks run in this order: the defender receives the statement, then the
            // attacker's hit callback runs, then the defender's be-hit callback, and only after
            // that the kill callbacks.
            Defender.ReceiveDamageStatement(this);
        }
            if (attacker != null)
            {
                Attacker.OnHitTarget(this);
            }
            if (defender != null)
            {
                Defender.OnBeHit(this);
            }
            if (defender != null)
            {
                if (Defender.IsDead && !isDeadPreviously)
                {
                    if (attacker != null)
                    {
                        Attacker.OnKilledTarget(this);
                    }
                    if (defender != null)
                    {
                        Defender.OnBeKilled(this);
                    }
                    if (attacker != null)
                    {
                        Attacker.OnKilledVoice(this);
                    }
                }
            }

            // Chained statements run recursively after this statement's callbacks, so nested
            // chains apply depth-first, and each nested call repeats the exclusive-mode check.
            foreach (var add in addDamageStatement)
            {
                ///< mm24fお手製通りすぎる処理
                if ((MonoBehaviour)add.Defender != null)
                {
                    // Skipping dead defenders stops a chained hit from landing on a unit that an
                    // earlier hit killed.
                    if (!add.Defender.IsDead)
                    {
                        add.Apply();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// ポップアップ位置をワールド座標で指定したい場合に使用
        /// </summary>
        /// <param name="position"></param>
        public void SetDamagePopWorldPosition(Vector3 position)
        {
            // Once the flag is set, BeAttackedListener uses this position in place of the popup
            // locator.
            isDamagePopWorldPosition = true;
            damagePopWorldPosition = position;
        }

        public void OutputDebugLog()
        {
        }
    }

}
