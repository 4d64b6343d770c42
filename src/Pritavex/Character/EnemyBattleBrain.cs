/*
 * Enemy side of battle: stats come from the EnemyEntity, the act prepared by PrepareCalculate, and
 * summed buff modifiers, and incoming damage statements are resolved here. PrepareCalculate must
 * run before Attack, Accuracy, the attack type properties or Antiaircraft are read, because they
 * read the cached act. ReceiveDamageStatement scales the damage, runs reactions tied to attack
 * type IDs, records player achievements and applies HP. It can also set off explosions, merging,
 * ID changes or splitting, and some of that work is passed to the HedoDivide and ExplosionEffect
 * coroutines. HpMaxScale links maximum HP to body size through CalcBodyScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Effect.Bullet;
using Pritavex.Library;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI.Hud;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


namespace Pritavex.Character {
    public class EnemyBattleBrain : BattleBrainBase
    {
        [SerializeField] private Material _causionLineMaterial; // Material of CausionLine.
        /// <summary>
        /// Multiplier on the entity's HpMax. Merging adds the other enemy's scale and splitting
        /// halves it, and CalcBodyScale turns it into the visible size.
        /// </summary>
        public float HpMaxScale = 1.0f;
        private EnemyEntity _enemyEntity;
        private EnemyBehavior _enemyBehavior;
        /// <summary>
        /// Act row cached by PrepareCalculate; Attack, Accuracy, the attack type properties and
        /// Antiaircraft all read it.
        /// </summary>
        private MmEnemyAct.Param _currentAct;

        #region Setup
        protected override void InitializeOnInstantiated()
        {
            _enemyEntity = GetBrain().GetEntity();
            _enemyBehavior = GetComponent<EnemyBehavior>();
            // True when this enemy's id is a key in the Wanteds master dictionary.
            _isWanted = Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(_enemyEntity.EnemyId);
        }

        public void SetCausionLineMaterial()
        {
            SetLineMaterial(_causionLineMaterial);
        }
        #endregion

        #region Battle Behavior
        protected override void IntoBattle()
        {
            base.IntoBattle();
            if (_enemyBehavior != null) _enemyBehavior.IsInBattle = true;
        }

        protected override void ExitBattle()
        {
            base.ExitBattle();
            if (_enemyBehavior != null) _enemyBehavior.IsInBattle = false;
        }

        /// <summary>
        /// This enemy's buffed Agility is ranked against the player characters' agilities, and the
        /// rank becomes a coefficient that scales basis. For example, basis 2.0 with a coefficient
        /// of 0.8 gives 1.6.
        /// </summary>
        protected override float CalcTimeToAction(float basis)
        {
            var pcAgilities = GetPcAgilities();
            var rank = GetAgilityRank(Agility);
            var coef = RankToTimeCoef(rank, pcAgilities.Length);
            var result = basis * coef;
            return result;
        }
        #endregion

        #region Calculation
        /// <summary>
        /// Precalculates some parameters used in the following damage calculation.
        /// </summary>
        /// <param name="actId">Action Id</param>
        public void PrepareCalculate(string actId)
        {
            // The calculator reads stats right after this call, so the act must be prepared first
            // or the previous act's modifiers stay in effect.
            _currentAct = Singleton<MasterManager>.Instance.EnemyActs.Find(actId);
        }

        public void SetBehaviorDiving(bool flag) {
            if (flag) {
                _enemyBehavior.IntoDiving();
            } else {
                _enemyBehavior.ExitDiving();
            }
        }

        protected override void OnTargeted(BattleBrainBase from)
        {
        }
        #endregion

        #region Battle Observer
        public override void OnFired(FX_BulletBehaviourBase bullet)
        {
        }
        #endregion

        #region Access Root Context
        public MmEnemyAct.Param GetLastAct()
        {
            return _currentAct;
        }

        public override void SetTarget(BattleBrainBase target)
        {
            // Enemies flagged NeverBattle ignore every target assignment, so their base target
            // never changes here.
            if (_enemyEntity.MasterData.NeverBattle) return;
            base.SetTarget(target);
        }

        protected override void ObserveTargetIsInvalidated(BattleBrainBase invalidated)
        {
            // Inside an action sequence the current target is kept, and retargeting is left to a
            // later call.
            if (gameObject != null && !IsInBattleActionSequence()) {
                GetBrain().ChangeOtherTarget();
            }
        }

        public string GetItemSupplierId(int index)
        {
            return _enemyEntity.MasterData.ItemSupplierId[index];
        }
        #endregion

        #region Battle Param
        /// <summary>
        /// Truncated toward zero: entity HpMax 301 with scale 0.5 gives 150.
        /// </summary>
        public override int HpMax => (int) (_enemyEntity.HpMax * HpMaxScale);

        public override int Hp
        {
            get => _enemyEntity.Hp;
            set {
                // While the event script engine is in exclusive mode, HP writes are dropped, so
                // damage and splitting leave HP unchanged.
                if (Singleton<EventScriptEngine>.Instance.IsInExclusiveMode) return;
                _enemyEntity.Hp = value;
            }
        }

        public override int Attack
        {
            get
            {
                var raw = _enemyEntity.Attack;
                var actCorrect = _currentAct.Attack;
                var result = raw + actCorrect;
                // Group attack buffs are percentages of raw plus the act bonus. For example, 50 +
                // 10 = 60 with +25% gives 60 + 15 = 75, and -150% gives 60 - 90, which is clamped
                // to 0.
                var groupCorrect = Mathf.FloorToInt(result * (Buffs.Sum(x => x.GroupAttack) / 100f));
                return Mathf.Max(result + groupCorrect, 0);
            }
        }

        public override int Defence
        {
            get
            {
                var raw = _enemyEntity.Defend;
                var groupCorrect = Mathf.FloorToInt(raw * (Buffs.Sum(x => x.GroupDefence) / 100f));
                return raw + groupCorrect;
            }
        }

        public override int Agility
        {
            get
            {
                // Same percentage scheme as Attack, with no act term because agility does not
                // depend on the current act.
                var groupCorrect = Mathf.FloorToInt(_enemyEntity.Agility * (Buffs.Sum(x => x.GroupAgility) / 100f));
                return Mathf.Max(_enemyEntity.Agility + groupCorrect, 0);
            }
        }

        public override int Accuracy {
            get {
                var raw = _enemyEntity.Accuracy + _currentAct.Accuracy;
                // Accuracy buffs are added as flat points, not as percentages.
                var groupCorrect = Buffs.Sum(x => x.GroupAccuracy);
                return Mathf.Max(raw + groupCorrect, 0);
            }
        }

        public override int CriticalRate {
            get {
                // First the flat buff bonus is added, then the product of every buff's
                // CriticalCoef is applied, and the cast truncates. For example, (10 + 5) × 1.5 × 2
                // = 45.
                var raw = Buffs.Sum(x => x.GroupCriticalRate);
                float CriticalCoef = 1;
                Buffs.ForEach(x => {
                    CriticalCoef *= x.CriticalCoef;
                });
                return Mathf.Max((int)((_enemyEntity.CriticalRate + raw) * CriticalCoef), 0);
            }
        }

        public override int CriticalRateWeaponOnly {
            get {
                // Buffs are left out, so this is the entity's raw critical rate.
                return _enemyEntity.CriticalRate;
            }
        }

        public override int DodgeRate
        {
            get
            {
                // Dodge adds flat buff points to the entity value.
                var correctRate = Buffs.Sum(x => x.GroupDodgeRate);
                var result = _enemyEntity.Dodge + correctRate;
                return result;
            }
        }

        #endregion

        #region Attack Type
        /// <summary>
        /// These pass through to the act cached by PrepareCalculate.
        /// </summary>
        public override string AttackType => _currentAct.AttackType;
        public override float AttackTypeParam1 => _currentAct.AttackTypeParam1;
        public override float AttackTypeParam2 => _currentAct.AttackTypeParam2;
        public override AttackAttribute AttackAttribute => _currentAct.AttackAttribute;
        public override string BulletType => _currentAct.BulletType;
        #endregion

        #region Defence Type
        public override string DefenceType => _enemyEntity.MasterData.DefenceType;
        #endregion

        #region Attribute
        public override int PhysicalResistance
        {
            get
            {
                // Each resistance below is the entity value plus the flat sum of the matching
                // group buff.
                var correctValue = Buffs.Sum(x => x.GroupPhysicalResistance);
                var result = _enemyEntity.PhysicalResistance + correctValue;
                return result;
            }
        }

        public override int FireResistance
        {
            get
            {
                var correctValue = Buffs.Sum(x => x.GroupFireResistance);
                var result = _enemyEntity.FireResistance + correctValue;
                return result;
            }
        }

        public override int BeamResistance
        {
            get
            {
                var correctValue = Buffs.Sum(x => x.GroupBeamResistance);
                var result = _enemyEntity.BeamResistance + correctValue;
                return result;
            }
        }

        public override int LightningResistance
        {
            get
            {
                var correctValue = Buffs.Sum(x => x.GroupLightningResistance);
                var result = _enemyEntity.LightningResistance + correctValue;
                return result;
            }
        }

        public override int SonicResistance
        {
            get
            {
                var correctValue = Buffs.Sum(x => x.GroupSonicResistance);
                var result = _enemyEntity.SonicResistance + correctValue;
                return result;
            }
        }

        public override int ColdResistance
        {
            get
            {
                var correctValue = Buffs.Sum(x => x.GroupColdResistance);
                var result = _enemyEntity.ColdResistance + correctValue;
                return result;
            }
        }

        public override int InstadeathResistance
        {
            get
            {
                var correctValue = Buffs.Sum(x => x.GroupInstadeathResistance);
                var result = _enemyEntity.InstadeathResistance + correctValue;
                return result;
            }
        }
        #endregion

        #region Species
        public override string Species => _enemyEntity.Species;
        public override bool Antiaircraft => _currentAct.Antiaircraft;
        #endregion

        public EnemyBrain GetBrain()
        {
            // Casts the base brain, so the object must carry an EnemyBrain.
            return (EnemyBrain) base.GetBrain();
        }

        public EnemyEntity GetEntity()
        {
            return _enemyEntity;
        }

        #region Some Behavior Override
        /// <summary>
        /// The line is hidden when this enemy and a human or vehicle target each other, so the pair
        /// does not draw overlapping lines; otherwise the base class decides.
        /// </summary>
        protected override void DrawTargetLine(out bool draw)
        {
            // 敵同士の場合はLineを消す.
            var humansList = Humans;
            var vehicles = Vehicles;
            var isPairing = false;
            for (var i = 0; i < humansList.Count; i++) {
                if (LineTarget == humansList[i].transform && humansList[i].LineTarget == transform) {
                    isPairing = true;
                    break;
                }
            }
            if (!isPairing) {
                for (var i = 0; i < vehicles.Count; i++) {
                    if (LineTarget == vehicles[i].transform && vehicles[i].LineTarget == transform) {
                        isPairing = true; 
                        break;
                    }
                }
            }

            if (isPairing) {
                draw = false;
            } else {
                base.DrawTargetLine(out draw);
            }
        }
        #endregion

        #region Damage Statement
        protected override void CompleteDamageStatement(ref DamageStatement damageStatement)
        {
            // Nothing to do.
        }

        /// <summary>
        /// Damage moves through fixed steps in order: break fever gauge gain, surprise-hit and
        /// fever scaling, attack type reactions, achievement checks, HP application, popup, buff,
        /// special hit, suicide on death, then a possible split. Extra damage found along the way
        /// goes into damageStatement.addDamageStatement for the caller to process.
        /// </summary>
        protected override void ReceiveDamageStatement(DamageStatement damageStatement)
        {
            var attacker = (BattleBrainBase) damageStatement.Attacker;
            var defender = (BattleBrainBase) damageStatement.Defender;
            // Captured before HP changes, so the suicide blast further down runs only on the hit
            // that kills.
            var wasDead = defender.IsDead;

            var damage = damageStatement.damage;
            // 攻撃が当たった時のブレイクフィーバーゲージ増加.
            // 攻撃元がプレイ側、被撃側が敵のときに発生.
            if (!(attacker is EnemyBattleBrain) && 
                !damageStatement.isMiss && !damageStatement.isNonDamage && !damageStatement.isSlipDamage) {
                var distance = Utils.GetCharaToCharaDistance(attacker.gameObject, defender.gameObject);
                // The bonus is 1 when the defender's resistance to the attack's attribute is 40 or
                // less, otherwise 2 on a surprise hit, otherwise 0. The range value is derived
                // from the distance between the two characters.
                var gaugeBonus = (defender.GetAttributeResistance(attacker.AttackAttribute) <= 40) ? 1 : defender.IsSurpriseHit() ? 2 : 0;
                Singleton<BreakFeverController>.Instance.AddGaugeValue(Singleton<BreakFeverController>.Instance.CalcAttackRange(distance), gaugeBonus);
            }
            // ブレイクFEVER中のスタン時ダメージ増加
            if (damage > 0 && defender.IsSurpriseHit()) {
                // Integer math truncates: 99 × 120 / 100 = 118.
                damage = damage * 120 / 100;
            }
            // ブレイクフィーバー中の与ダメボーナス.
            if (damage >= 0 && !damageStatement.isMiss && !damageStatement.isNonDamage) {
                // The fever scale becomes an integer percent: with 1.25, 118 becomes 118 × 125 /
                // 100 = 147. Zero damage also passes this check and stays 0.
                var feverScale = (int) (Singleton<BreakFeverController>.Instance.GetDamageScale() * 100f);
                damage = damage * feverScale / 100;
            }

            // Slip damage skips every attack type reaction inside this block.
            if (!damageStatement.isSlipDamage) {

            // 自爆死の対象は敵と味方両方なので敵から受けるバトルブレインの中でやっています.
            if (attacker != defender && attacker.AttackTypeID == "AT_SUICIDE_BOMB" && GetEntity().MasterData.BattleInAttackTypeID == "AT_CO_EXPLOSION") {
                // The chain starts only if this hit would bring HP to 0. It is checked against HP
                // before the damage is applied.
                if (Mathf.Clamp(Hp - damage, 0, HpMax) == 0) {
                    // The first act of type AT_SUICIDE_BOMB is used; empty id slots are skipped,
                    // and the loop stops after that match.
                    foreach (var actId in GetEntity().MasterData.EnemyActIds) {
                        if (actId != "") {
                            var currentAct = Singleton<MasterManager>.Instance.EnemyActs.Find(actId);
                            if (currentAct.AttackTypeID == "AT_SUICIDE_BOMB") {

                                // HP is read before this hit is applied, so each target's blast
                                // damage is raised by it: with 40 HP left, every statement gets
                                // +40.
                                var orifinalHp = Hp;
                                ReferenceHelper rh = ReferenceHelper.Get(GetBrain().gameObject);
                                var enemy = defender;
                                // Targets are collected in the SUICIDE_BOMB shape around this
                                // enemy, using the act's range size and distance.
                                var raw = AttackRangeTarget.FindTargetsInAttackRange(
                                    enemy, rh, RangeShapeType.SUICIDE_BOMB, currentAct.RangeSize, currentAct.RangeDistance);

                                foreach (var h in raw) {
                                    // This enemy and already dead targets get no statement.
                                    if (h.BattleBrain != enemy && h.IsAlive) {
                                        BattleBrainBase.IBattleCalculateSource src = null;
                                        ((EnemyBattleBrain) enemy).PrepareCalculate(currentAct.Id);
                                        // The bomb act is prepared on this enemy before the
                                        // calculation so the statement uses that act's stats, not
                                        // the incoming one's.
                                        var statement = BattleCalculator.Calculate(enemy, h.BattleBrain, damageStatement.actionInfo, src, null, true, false);
                                        statement.damage = statement.damage + orifinalHp;
                                        damageStatement.addDamageStatement.Add(statement);
                                    }
                                }
                                // Effects play in a coroutine, while the damage itself goes
                                // through the added statements.
                                StartCoroutine(ExplosionEffect(currentAct, raw));
                                break;
                            }
                        }
                    }
                }
            } else if (attacker.AttackTypeID == "AT_HEDO_UNITE") {
                // When another enemy merges into this live one, its HpMaxScale is added and the
                // body is resized. For example, 1.0 + 0.5 gives 1.5 and a size factor of 1.25.
                if (attacker != (BattleBrainBase) damageStatement.Defender && !IsDead && attacker is EnemyBattleBrain enemyAtk) {
                    HpMaxScale += enemyAtk.HpMaxScale;
                    GetBrain().gameObject.transform.localScale = this.CalcBodyScale(HpMaxScale);
                    // A non-damage statement aimed at the attacker itself, with the attacker's
                    // current HP as its damage, is queued behind this one.
                    var statement = new DamageStatement(attacker, attacker, AttackAttribute.PHYSICAL, damageStatement.actionInfo, false) {
                        damage = attacker.Hp, isNonDamage = true
                    };
                    damageStatement.addDamageStatement.Add(statement);
                    var targets = GetAliveHumans();
                    if (targets.Count > 0) targets[Random.Range(0, targets.Count)].GetBrain().PlayBattleVoice("V_part_suprise_bad");
                }
            } else if (attacker.AttackTypeID == "AT_POLI_RECOVER") {
                var defense = (BattleBrainBase) damageStatement.Defender;
                if (defense is EnemyBattleBrain) {
                    // The new enemy id comes from AttackTypeParam1 padded to five digits: 12
                    // becomes "EC00012".
                    var to = $"EC{(int) attacker.AttackTypeParam1:00000}";
                    var defenseType = ((EnemyBattleBrain) defender).GetEntity().MasterData.BattleInAttackTypeID;
                    // Only enemies with these two battle-in types change id. Others hit by the
                    // recovery are left as they are.
                    switch (defenseType) {
                        case "AT_POLI_SUICIDE":
                        case "AT_IS_POLI":
                            // After the id change, HP is clamped to the new HpMax and the AI count
                            // is set to -1.
                            _enemyEntity.ChangeID(to);
                            defense.Hp = defense.Hp > defense.HpMax ? defense.HpMax : defense.Hp;
                            defense.SetAiCount(-1);
                            
                            // IS速度バフスキル化までの応急処置
                            if (defenseType == "AT_IS_POLI") {
                                // The materials of the skinned mesh and the "changeMaterial" child
                                // are swapped, so a second change swaps them back.
                                var targetTransform = gameObject.transform.Find("changeMaterial");
                                if (targetTransform != null) {
                                    var mm = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                                    var changeMm = targetTransform.GetComponent<MeshRenderer>();
                                    var tmp = mm.material;
                                    mm.material = changeMm.material;
                                    changeMm.material = tmp;
                                }
                            }
                            break;
                    }
                }
            } 

            } // if (!damageStatement.isSlipDamage)

            // プレイヤー側の攻撃実績チェック処理.
            if (!damageStatement.isNonDamage && !damageStatement.isSlipDamage) {
                // Only hits by humans or vehicles count. A hit of 3000 or more unlocks both
                // thresholds, and the max-damage flag is updated only when the new value is
                // strictly greater.
                if (damageStatement.Attacker is HumanBattleBrain || damageStatement.Attacker is VehicleBattleBrain) {
                    if (!damageStatement.isMiss) {
                        if (damage >= 1000)
                            Singleton<GameManager>.Instance.UnlockTrophy("MMXR_JV50PY2V");
                        if (damage >= 3000)
                            Singleton<GameManager>.Instance.UnlockTrophy("MMXR_3M2BAZMA");
                        if (damage > 0 && damage > Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_ENEMY"))
                            Singleton<GameManager>.Instance.SetFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_ENEMY", damage);
                        if (damageStatement.isCritical)
                            Singleton<GameManager>.Instance.IncrementFlag("SF_ACHIEVEMENT_CRITICAL_HIT_COUNT");
                    }
                }
            }

            // 実ダメージ適用.
            Hp = Mathf.Clamp(Hp - damage, 0, HpMax);

            // ダメージポップアップを出す   
            GetComponentInChildren<DamagePopupSpawner>().BeAttackedListener(damageStatement, damage);

            // The statement's buff is applied after HP has changed.
            if (damageStatement.buff != null) AddBuffAndEffect(damageStatement.buff, true);
            // 会心(スキル)
            if (!damageStatement.isMiss && damageStatement.actSpecialEnable)
                ((BattleBrainBase) damageStatement.Attacker).ActSpecialBuffHit(damageStatement.actionInfo, null,ReferenceHelper.Get(((BattleBrainBase)damageStatement.Defender).gameObject));

            // 自爆ポリメ処理.自爆ポリメの場合、やられる度に死を自爆処理を行う.
            if (GetEntity().MasterData.BattleInAttackTypeID == "AT_POLI_SUICIDE" && IsDead && !wasDead) {
                // Unlike the bomb chain above, this runs on the killing hit even for slip damage,
                // and it adds no remaining-HP bonus.
                foreach (var actId in GetEntity().MasterData.EnemyActIds) {
                    if (actId != "") {
                        var currentAct = Singleton<MasterManager>.Instance.EnemyActs.Find(actId);
                        if (currentAct.AttackTypeID == "AT_POLI_SUICIDE") {
                            ReferenceHelper rh = ReferenceHelper.Get(GetBrain().gameObject);
                            var enemy = defender;
                            var raw = AttackRangeTarget.FindTargetsInAttackRange(
                                enemy, rh, RangeShapeType.SUICIDE_BOMB, currentAct.RangeSize, currentAct.RangeDistance);

                            foreach (var h in raw) {
                                if (h.BattleBrain != enemy && h.IsAlive) {
                                    BattleBrainBase.IBattleCalculateSource src = null;
                                    ((EnemyBattleBrain) enemy).PrepareCalculate(currentAct.Id);
                                    var statement = BattleCalculator.Calculate(enemy, h.BattleBrain, damageStatement.actionInfo, src, null, true, false);
                                    damageStatement.addDamageStatement.Add(statement);
                                }
                            }
                            // The blast effect for these targets plays in a coroutine, and the
                            // loop stops after the first matching act.
                            StartCoroutine(ExplosionEffect(currentAct, raw));
                            break;
                        }
                    }
                }
            }

            //  分裂は当てた時だけに変える
            if (!damageStatement.isSlipDamage && damage > 0 && GetEntity().MasterData.BattleInAttackTypeID == "AT_HEDO_DIVIDE" && !IsDead && Hp >= 2 && Random.Range(0, 8) < 3 && Enemies.Count <= Const.GetInt("AT_HEDO_DIVIDE_LIMIT") && GetBrain().Spawner is MonsterSpawner spawner) { 
                // 数確認して処理~
                Hp /= 2;
                // A split needs a non-slip hit that did damage, this enemy alive with HP of at
                // least 2, a 3-in-8 roll, an enemy count no higher than the configured limit and a
                // MonsterSpawner. HP and scale are halved: 101 HP at 1.0 becomes 50 at 0.5, with a
                // size factor of 0.75.
                HpMaxScale /= 2f;
                GetBrain().gameObject.transform.localScale = this.CalcBodyScale(HpMaxScale);
                // The clone spawns at this enemy's position with its new reduced scale, and its HP
                // and scale are set once the coroutine finds it.
                var entity = spawner.SpawnDirect(GetEntity().MasterData.EnemyId, gameObject.transform.position, GetBrain().gameObject.transform.localScale);
                GetBrain().Movement.StopMoving();
                Utils.Async(this.HedoDivide(entity, Hp, HpMaxScale));
            }
        }

        // ヘドロ分裂の処理 : LocalBrainが生成されるにはディレイがあり、
        // エネミーのスポナーで確保されたものに対して開始させる処理が走るのでそれが終わるまで待機しなければいけない
        private IEnumerator HedoDivide(EnemyEntity entity, int hp, float _HpMaxScale) {
            // Each frame the enemy list is searched for the spawned entity, and this enemy is kept
            // from moving until the clone shows up.
            EnemyBattleBrain battleBrain = null;
            while (battleBrain == null) {
                foreach (var enemy in Enemies) {
                    if (enemy.GetEntity() == entity) {
                        battleBrain = enemy;
                    }
                }
                GetBrain().Movement.StopMoving();
                yield return null;
            }
            var brain = battleBrain.GetBrain();
            // The clone gets the same halved HP and scale that this enemy now has.
            battleBrain.Hp = hp;
            battleBrain.HpMaxScale = _HpMaxScale;
            
            // The clone's AI is blinded while it slides into place.
            brain.GetAi().CloseEyes = true;
            var thisPosition = transform.position;
            const float Speed = 0.5f;
            const float SpawnRange = 2f;
            // A destination is chosen around the clone, within twice its movement radius.
            var to = Utils.FindSafePositionForHuman(brain, brain.Movement.Radius * SpawnRange, 100f, 15f, float.NaN, float.NaN,
                    30f, false);
            var nav = brain.GetComponent<NavMeshAgent>();
            // The NavMeshAgent is disabled so it does not override the position written by hand
            // during the slide.
            nav.enabled = false;
            // A linear slide over 0.5 seconds: at time 0.25 the clone is halfway between this
            // enemy and the destination.
            for(var time = 0f; time < Speed; time += TimeManager.SystemTime.DeltaTime) {
                // This uses Unity's destroyed-object comparison, so a clone destroyed mid-slide
                // ends the coroutine.
                if (brain == null) {
                    yield break;
                }
                var ratio = time / Speed;
                var newPosition = thisPosition * (1f - ratio) + to * ratio;
                brain.transform.position = newPosition;
                yield return null;
            }
            if (brain == null) {
                yield break;
            }
            brain.GetAi().CloseEyes = false;
            // Once the slide is done, the clone enters battle, the agent is turned back on at the
            // destination, and the clone retargets and then takes this enemy's target if there is
            // one.
            brain.SetStateBattle();
            nav.enabled = true;
            brain.Movement.MoveToImmediate(to);
            brain.ChangeOtherTarget();
            if (GetTarget() != null) brain.GetBattleBrain().SetTarget(GetTarget());

            // 「なんだコイツら…!?」 
            var humanList = GetAliveHumans();
            if (humanList.Count > 0) humanList[Random.Range(0, humanList.Count)].GetBrain().PlayBattleVoice("V_part_suprise_bad");

        }

        /// <summary>
        /// The effect data is loaded first. Owner and weapon records then emit on this enemy, and
        /// target records emit once per target.
        /// </summary>
        private IEnumerator ExplosionEffect(MmEnemyAct.Param act, List<ReferenceHelper> targets)
        {
            var effectDefine = Singleton<MasterManager>.Instance.BattleEffects.Find(act.EffectId);
            var fx = GetBrain().GetFxListener();
            // データロード待ち
            yield return fx.LoadEffect(act.EffectId);
            // Owner
            foreach (var e in effectDefine.EffectRecords) {
                if (e.Origin == MmBattleEffect.Origin.OWNER || e.Origin == MmBattleEffect.Origin.WEAPON) {
                    fx.FX_SimpleEmit(e.FrameType, effectDefine.FxId, ReferenceHelper.Get(gameObject));
                }
            }
            // Target
            foreach (var e in effectDefine.EffectRecords) {
                if (e.Origin == MmBattleEffect.Origin.TARGET) {
                    foreach (var h in targets) {
                        fx.FX_SimpleEmit(e.FrameType, effectDefine.FxId, ReferenceHelper.Get(h.Object));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The size factor is 0.5 + 0.5 × scale times the original scale: 1.0 keeps the original
        /// size, 0.5 gives 0.75 and 2.0 gives 1.5.
        /// </summary>
        private Vector3 CalcBodyScale(float hpMaxScale) {
            const float DefaultVal = 0.5f;
            var sum = DefaultVal + hpMaxScale * DefaultVal;
            return new Vector3(GetBrain().originalScale.x * sum, GetBrain().originalScale.y * sum,
                GetBrain().originalScale.z * sum);
        }
    }
}
