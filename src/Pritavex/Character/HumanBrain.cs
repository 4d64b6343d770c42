/*
 * Controls a human party member in and out of battle: it wires damage and kill listeners to the
 * battle brain when instantiated, records the last scene, position and rotation while the
 * character is alive and controllable, and runs each battle turn as a chain of coroutines. A turn
 * goes TurnStartUpdate, then DecideAction (a reserved action, the BattleAi delegate or the action
 * menu), then either boarding a vehicle or moving to a line of fire and dispatching to Attack,
 * SkillSwitch, Item or Guard, then retargeting. Attacks, skills and items follow one pattern: wait
 * for idle, turn to the target, set up damage, attach a weapon prop if needed, prepare FX under an
 * access key, play the motion, then wait for that key's bullets. The coroutines poll
 * IsCancelBattleActionSequence between waits and stop early once it turns true. The state these
 * steps share is the human entity from SetEntity, the single attached weapon prop, the
 * playing-dead flag and the previous turn's selection.
 */
namespace Pritavex.Character
{
    using Pritavex.Battle;
    using Pritavex.Core;
    using Pritavex.Effect.Bullet;
    using Pritavex.Item;
    using Pritavex.Library;
    using Pritavex.Master;
    using Pritavex.UI;
    using Pritavex.UI.Hud;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// CharacterBrainBase for humans. InitializeOnInstantiated fetches HumanBehavior, HumanAiInput
    /// and GroundedMovement with GetComponent and uses them without a null check, so the GameObject
    /// has to carry all three.
    /// </summary>
    public class HumanBrain : CharacterBrainBase
    {
        private List<Vector3> _lastPositionForRecovery = new List<Vector3>();

        /// <summary>
        /// Set only through SetEntity. Start and LateUpdate tolerate null, but the battle
        /// coroutines, HumanToVehicle and OnBeKilled dereference it directly, so an entity has to
        /// be assigned before any of those run.
        /// </summary>
        [System.NonSerialized]
        protected HumanEntity _humanEntity;
        /// <summary>
        /// Animation driver fetched from the same GameObject in InitializeOnInstantiated; every
        /// motion, movement, turn, hit reaction and the Guard flag go through it.
        /// </summary>
        [System.NonSerialized]
        protected HumanBehavior _behavior;
        /// <summary>
        /// Weapon prop currently parented under a locator, or null. ReplaceWeaponBehaviorAsync
        /// removes an old prop before spawning a new one, so at most one prop is tracked here at a
        /// time, and RemoveWeapon both destroys it and clears this reference.
        /// </summary>
        [System.NonSerialized]
        protected HumanWeaponBehavior _weaponBehaviour;
        [System.NonSerialized]
        protected HumanAiInput _ai;
        /// <summary>
        /// This character's previous selection, handed to BattleAi so the decision can take it into
        /// account. DecideAction overwrites it every time it finishes, with null when a
        /// cancellation ends the menu wait.
        /// </summary>
        private SelectionInfo _lastActionInfo;
        private int _lastLevel;
        /// <summary>
        /// Set true at the start of Skill_PLAY_DEAD and left set by that coroutine.
        /// BattleActionSequence resets it after each decision and HumanToVehicle resets it on
        /// boarding, so the flag stays up from the feign until this character's next turn.
        /// </summary>
        private bool _playingDead;

        /// <summary>
        /// Raised from Activity with the behaviour, this brain and a flag that is true when the
        /// character is idling and its battle brain is not inside a battle action sequence.
        /// </summary>
        public UnityAction<HumanBehavior, HumanBrain, bool> HumanBrainActivity { get; set; }

        public bool IsPlayingDead() => this._playingDead;

        /// <summary>
        /// One-time setup for a freshly instantiated character. The FX listener goes on the
        /// GameObject of the first Animator returned by GetComponentsInChildren, which also
        /// searches this object itself; with no Animator anywhere the [0] index throws. The five
        /// battle listeners are added here once, and the handlers further down are reached through
        /// the battle brain's events.
        /// </summary>
        protected override void InitializeOnInstantiated()
        {
            this._behavior = base.GetComponent<HumanBehavior>();
            Animator[] componentsInChildren = base.GetComponentsInChildren<Animator>();
            this._fxListener = FxListenerBase<HumanFxController, HumanBrain>.AddComponent(componentsInChildren[0].gameObject, this);
            this._ai = base.GetComponent<HumanAiInput>();
            this._ai.Initialize();
            base.GetComponent<Pritavex.Character.Movement.GroundedMovement>().RootMotion = true;
            this.GetBattleBrain().AddHitTargetListener(new UnityAction<DamageStatement>(this.OnHitTarget));
            this.GetBattleBrain().AddKilledTargetListener(new UnityAction<DamageStatement>(this.OnKilledTarget));
            this.GetBattleBrain().AddBeHitListener(new UnityAction<DamageStatement>(this.OnBeHit));
            this.GetBattleBrain().AddBeKilledListener(new UnityAction<DamageStatement>(this.OnBeKilled));
            this.GetBattleBrain().AddKilledVoiceListener(new UnityAction<DamageStatement>(this.OnKilledVoice));
        }

        /// <summary>
        /// Sets the AkSoundEngine switch group Humans to this character's PcId on this GameObject,
        /// the same object PlayBattleVoice posts its events on. It only happens when SetEntity was
        /// called before Unity invoked Start.
        /// </summary>
        private void Start()
        {
            if (this._humanEntity != null)
            {
                AkSoundEngine.SetSwitch("Humans", this._humanEntity.PcId, base.gameObject);
            }
        }

        /// <summary>
        /// Saves where the character last stood, once per frame after animation updates. It only
        /// writes while an entity is set, user control is not locked and HP is above zero, so a
        /// dead or locked character keeps the values recorded before that state began. Rotation is
        /// stored as Euler angles.
        /// </summary>
        private void LateUpdate()
        {
            if (this._humanEntity != null && !Singleton<GameManager>.Instance.IsUserControlLocked && this._humanEntity.Hp > 0)
            {
                this._humanEntity.LastSceneName = Singleton<MapJumpManager>.Instance.CurrentSceneName;
                this._humanEntity.LastPosition = base.transform.position;
                this._humanEntity.LastRotation = base.transform.rotation.eulerAngles;
            }
        }

        public HumanEntity GetEntity() => this._humanEntity;

        public override ICharacterEntity Entity => GetEntity();

        public override string BodyEffectId => string.Empty;

        /// <summary>
        /// Assigns the entity and then runs the OnSetEntity hook; the hook runs on every call,
        /// repeated calls included.
        /// </summary>
        public void SetEntity(HumanEntity entity)
        {
            this._humanEntity = entity;
            this.OnSetEntity(entity);
        }

        /// <summary>
        /// Override point for subclasses. The base version adds a HumanBattleAi component, and
        /// AddComponent does not look for an existing one, so each call adds another.
        /// </summary>
        protected virtual void OnSetEntity(HumanEntity entity)
        {
            base.gameObject.AddComponent<HumanBattleAi>();
        }

        /// <summary>
        /// Moves this human into the vehicle recorded as its last vehicle and returns that
        /// vehicle's brain. GetLastVehicle has to return a vehicle and GameManager has to find its
        /// GameObject, because both results are used directly. The vehicle's battle brain takes
        /// over this battle brain, and if BattleManager has this battle brain registered, the
        /// registration is transferred to the vehicle's battle brain. Feigning death also ends
        /// here.
        /// </summary>
        public VehicleBrain HumanToVehicle()
        {
            VehicleEntity lastVehicle = this._humanEntity.GetLastVehicle();
            VehicleBrain vehicleGameObject = Singleton<GameManager>.Instance.FindVehicleGameObject(lastVehicle);
            VehicleBattleBrain component = vehicleGameObject.GetComponent<VehicleBattleBrain>();
            this._humanEntity.IntoVehicle(lastVehicle.EntityId, true);
            component.TakeOver(this.GetBattleBrain());
            if (Singleton<BattleManager>.Instance.IsRegistered(this.GetBattleBrain()))
            {
                Singleton<BattleManager>.Instance.Transfer(this.GetBattleBrain(), component);
            }
            this._playingDead = false;
            return vehicleGameObject;
        }

        /// <summary>
        /// Destroys the current prop and clears the field, and does nothing when there is no prop.
        /// Unity destroys the object at the end of the frame, but the field is nulled at once, so a
        /// ReplaceWeaponBehaviorAsync later in the same frame already sees no prop and spawns a new
        /// one.
        /// </summary>
        public void RemoveWeapon()
        {
            if (this._weaponBehaviour != null)
            {
                GameObject.Destroy(this._weaponBehaviour.gameObject);
                this._weaponBehaviour = null;
            }
        }

        protected override void OnReceiveSelectionInfoAsActorInFree(SelectionInfo info)
        {
            base.OnReceiveSelectionInfoAsActorInFree(info);
        }

        /// <summary>
        /// Delivers this turn's selection through the callback, with a fixed priority. A reserved
        /// action wins, a runaway yields null, and otherwise the BattleAi delegate decides, with
        /// the action menu as the fallback when it gives nothing. The result, null included,
        /// becomes _lastActionInfo for the next call.
        /// </summary>
        private IEnumerator DecideAction(BattleBrainBase battleBrain, SelectionInfo reservedActionInfo, UnityAction<SelectionInfo> callback)
        {
            SelectionInfo selection;
            if (reservedActionInfo != null)
            {
                selection = reservedActionInfo;
            }
            else if (BattleManager.Runaway)
            {
                selection = null;
            }
            else
            {
                // When BattleAi is unset, the null-conditional call yields null and the menu path
                // runs.
                selection = BattleAi?.Invoke(this, battleBrain, this._lastActionInfo);
                if (selection == null)
                {
                    // If the menu is already open, this waits one frame at a time until it closes.
                    // A cancellation during that wait ends the coroutine with a null result and a
                    // cleared _lastActionInfo.
                    if (Singleton<ActionMenu>.Instance.IsOpened)
                    {
                        while (Singleton<ActionMenu>.Instance.IsOpened)
                        {
                            yield return null;
                            if (battleBrain.IsCancelBattleActionSequence())
                            {
                                selection = null;
                                this._lastActionInfo = null;
                                callback(null);
                                yield break;
                            }
                        }
                        yield return new WaitWhile(() => Singleton<ActionMenu>.Instance.IsOpened);
                    }
                    // The turn-start injury voice plays only on the menu path; reserved, runaway
                    // and AI selections skip it.
                    this.PlayTurnStartVoice();
                    // The menu result is captured through the closure and stored below once the
                    // menu coroutine finishes.
                    yield return this.CallActionMenuInBattle(this._humanEntity, result =>
                    {
                        selection = result;
                    });
                }
            }
            this._lastActionInfo = selection;
            callback(selection);
        }

        /// <summary>
        /// Runs one turn. TurnStartUpdate lowers the guard and waits for idle, and then the
        /// likeability count rises for every turn that gets this far, even one that is cancelled
        /// right after; only then is an action decided. A null action, from cancellation, a runaway
        /// or an empty choice, skips straight to the end. After an action the target is checked
        /// again, so the next turn starts against a live enemy that can be fought.
        /// </summary>
        protected override IEnumerator BattleActionSequence(BattleBrainBase battleBrain, SelectionInfo reservedActionInfo)
        {
            yield return this.TurnStartUpdate();
            this._humanEntity.AddLikeabilityUpCount();
            SelectionInfo actionInfo;
            // A cancelled sequence or a runaway bypasses DecideAction entirely. Any reserved
            // action passed in is dropped for this turn, and _lastActionInfo keeps its earlier
            // value.
            if (battleBrain.IsCancelBattleActionSequence() || BattleManager.Runaway)
            {
                actionInfo = null;
            }
            else
            {
                SelectionInfo decided = null;
                yield return this.DecideAction(battleBrain, reservedActionInfo, result =>
                {
                    decided = result;
                });
                actionInfo = decided;
            }
            // Any feigned death ends once the turn reaches this point, whether or not an action
            // was chosen.
            this._playingDead = false;
            if (actionInfo != null)
            {
                // Boarding: the flag is cleared on the selection before it goes to the vehicle,
                // the vehicle brain reserves that same selection, and the vehicle's remaining wait
                // time is set to zero. HumanToVehicle needs the last vehicle to exist.
                if (actionInfo.changeBoarding)
                {
                    actionInfo.changeBoarding = false;
                    this._humanEntity.GetLastVehicle();
                    VehicleBrain target = this.HumanToVehicle();
                    VehicleBattleBrain component = target.GetComponent<VehicleBattleBrain>();
                    target.ReserveAction(actionInfo, true);
                    component.SetRemainingWaitTime(0f);
                }
                else
                {
                    // The first decided target becomes the battle target, so a non-boarding action
                    // needs at least one decided target; otherwise the [0] index throws.
                    this._behavior.HitReset();
                    battleBrain.SetTarget(actionInfo.decidedTargets[0].BattleBrain);
                    // During a war, a live enemy target triggers EmergencyCall on this human's
                    // battle brain before the character moves.
                    if (BattleManager.IsInWar)
                    {
                        BattleBrainBase target = battleBrain.GetTarget();
                        if ((target != null && !target.IsDead) && (target is EnemyBattleBrain))
                        {
                            this.GetBattleBrain().EmergencyCall((EnemyBattleBrain) target);
                        }
                    }
                    // Waits for the move toward a firing position, bounded by the
                    // PC_MOVE_TO_LINE_OF_FIRE_TIMEOUT constant. The success flag is ignored, so
                    // the action runs from wherever the character ended up.
                    yield return battleBrain.MoveToLineOfFire(Const.Get("PC_MOVE_TO_LINE_OF_FIRE_TIMEOUT"), delegate (bool isSucceed) {
                    });

                    if (!battleBrain.IsCancelBattleActionSequence())
                    {
                        // data1 is cast to the type each action uses: a weapon entity for ATTACK,
                        // an other-item entity for ITEM, and a skill entity inside SkillSwitch.
                        // Action types not listed do nothing, and the whole switch is skipped if
                        // cancellation began during the move.
                        switch (actionInfo.actionType)
                        {
                            case ActionType.ATTACK:
                                yield return this.Attack(actionInfo, (ItemHumanWeaponEntity) actionInfo.data1, new AttackRangeParam((((ItemHumanWeaponEntity) actionInfo.data1).MasterData)), null);
                                break;

                            case ActionType.SKILL:
                                yield return this.SkillSwitch(actionInfo);
                                break;

                            case ActionType.ITEM:
                                yield return this.Item(new SelectionInfo[] { actionInfo }, new ItemHumanOtherEntity[] { (ItemHumanOtherEntity) actionInfo.data1 }, new AttackRangeParam(((ItemHumanOtherEntity) actionInfo.data1).MasterData), true);
                                break;

                            case ActionType.GUARD:
                                yield return this.Guard();
                                break;
                        }
                    }
                    // If the battle brain's target was cleared during the action, the nearest
                    // enemy is picked right away.
                    if (!battleBrain.IsCancelBattleActionSequence() && (battleBrain.GetTarget() == null))
                    {
                        this.ChangeOtherTarget();
                    }
                    this.Movement.StopTurning();
                }
            }
            // The boarding branch clears changeBoarding, so this check runs after every non-null
            // action while the battle brain reports being in battle. The target is replaced when
            // it is dead, is not an enemy, or is an enemy whose master data is marked NeverBattle.
            if ((actionInfo != null) && !actionInfo.changeBoarding && GetBattleBrain().IsInBattle())
            {
                BattleBrainBase target = GetBattleBrain().GetTarget();
                if (target.IsDead || !(target is EnemyBattleBrain) || ((target is EnemyBattleBrain) && ((EnemyBattleBrain) target).GetEntity().MasterData.NeverBattle))
                {
                    this.ChangeOtherTarget();
                }
            }
        }

        /// <summary>
        /// Picks the enemy with the smallest character-to-character distance. The comparison is
        /// strict, so on a tie the earlier enemy in the list stays: distances 8, 5, 5 select the
        /// second one. With no enemies the target is set to null.
        /// </summary>
        public override void ChangeOtherTarget()
        {
            IReadOnlyList<EnemyBattleBrain> enemies = BattleManager.GetEnemies();
            float maxValue = float.MaxValue;
            EnemyBattleBrain target = null;
            for (int index = 0; index < enemies.Count; index++)
            {
                float toCharaDistance;
                EnemyBattleBrain brain = enemies[index];
                toCharaDistance = Utils.GetCharaToCharaDistance(this, brain.GetBrain());
                if (toCharaDistance < maxValue)
                {
                    maxValue = toCharaDistance;
                    target = brain;
                }
            }
            this.GetBattleBrain().SetTarget(target);
        }

        public bool IsReadyToAction()
        {
            return this._ai.IsWaitingForGetOnOffVehicle();
        }

        /// <summary>
        /// Waits until the behaviour is idle, for at most 5 seconds counted with
        /// TimeManager.RealDeltaTime, or until cancellation. On timeout it returns without the
        /// character idling, and callers carry on anyway. A character that is already idle passes
        /// through without yielding.
        /// </summary>
        private IEnumerator WaitForIdle()
        {
            float timeout = 5f;
            while (!this._behavior.IsIdling())
            {
                yield return null;
                timeout -= TimeManager.RealDeltaTime;
                if (timeout <= 0f)
                {
                    break;
                }
                if (this.GetBattleBrain().IsCancelBattleActionSequence())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Attacks with an equipped weapon slot. Only indexes 0 and 1 are kept, and anything else,
        /// such as -1 or 2, becomes 0. An empty slot falls back to a newly created
        /// HUMAN_WEAPON_SUDE entity, the same fallback used by SINK_OR_SWIM, DUAL_GUN and the
        /// counterattack in OnBeHit.
        /// </summary>
        private IEnumerator AttackByEquipment(SelectionInfo actionInfo, int weaponIndex, SkillEntity skill_work = null)
        {
            weaponIndex = weaponIndex < 0 || 2 <= weaponIndex ? 0 : weaponIndex;
            ItemHumanWeaponEntity weaponEntity = this._humanEntity.GetWeapon(weaponIndex);
            weaponEntity = weaponEntity != null ? weaponEntity : ItemHumanWeaponEntity.Create("HUMAN_WEAPON_SUDE");
            AttackRangeParam rangeParam = new AttackRangeParam(weaponEntity.MasterData);
            yield return this.Attack(actionInfo, weaponEntity, rangeParam, skill_work);
        }

        /// <summary>
        /// Plays one weapon attack and returns once every bullet it fired is done. The prop is
        /// attached before PrepareFxInfo because its GameObject is the FX caster, the effect asset
        /// is awaited before the bullets are prepared, and PrepareCalculate runs before
        /// ActSpecialBuffStart. decidedTargets needs at least one entry. Cancellation is checked
        /// after the turn and after the buff start, and not again once the motion has begun.
        /// </summary>
        public IEnumerator Attack(SelectionInfo actionInfo, ItemHumanWeaponEntity weaponEntity, AttackRangeParam rangeParam, SkillEntity skill_work = null)
        {
            yield return this.WaitForIdle();
            yield return this.TurnToWait(actionInfo.decidedTargets[0]);
            if (this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                yield break;
            }
            HumanWeaponBehavior weaponBehavior = null;
            // The prop is kept if this very entity instance is already attached; otherwise a new
            // one is loaded onto the weapon's LocatorName.
            yield return this.ReplaceWeaponBehavior(weaponEntity, weaponEntity.MasterData.LocatorName, newWeaponBehavior =>
            {
                weaponBehavior = newWeaponBehavior;
            });
            if (!Singleton<EffectAssetManager>.Instance.IsReady(weaponEntity.MasterData.EffectId))
            {
                yield return Singleton<EffectAssetManager>.Instance.WaitReady(weaponEntity.MasterData.EffectId);
            }
            this.GetBattleBrain().PrepareCalculate(weaponEntity, skill_work);
            yield return this.GetBattleBrain().ActSpecialBuffStart(actionInfo, null, null, false);
            if (this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                yield break;
            }
            MmBattleEffect.Param effect = Singleton<MasterManager>.Instance.BattleEffects.Find(weaponEntity.MasterData.EffectId);
            // The returned access key groups this attack's bullets; ObserveAllBulletsCompleted
            // below waits on the same key.
            string accessKey = this.GetFxListener().PrepareFxInfo(effect, rangeParam, weaponBehavior.gameObject, actionInfo, actionInfo.decidedTargets, true, weaponEntity.MasterData.Interceptable, false);
            MmHumanAnimation.Param param = Singleton<MasterManager>.Instance.HumanAnimations.Find(weaponEntity.MasterData.MotionId);
            this.GetBattleBrain().ActSpecialPlayActVoice(actionInfo, null);
            // MotionId is resolved through the animation master to a motion code, and the prop's
            // own animation starts in the same frame.
            this._behavior.Action(param.MotionCode);
            this._weaponBehaviour?.PlayAnimation();
            yield return this.GetFxListener().ObserveAllBulletsCompleted(accessKey);
        }

        /// <summary>
        /// Shared body of most skills. Unlike Attack, the caster is the character's own GameObject,
        /// the range comes from a fixed ElementaryRangeParam rather than master data, and an empty
        /// target list is allowed, in which case TurnToWait receives null and skips turning. An
        /// optional weapon id spawns a prop on the __R_WEAPON locator after the FX is prepared. A
        /// skill without MotionId plays no motion and returns without waiting on the bullets.
        /// </summary>
        private IEnumerator Skill(SelectionInfo actionInfo, SkillEntity skill, object skill_work = null, string weapon = null)
        {
            yield return this.WaitForIdle();
            yield return this.TurnToWait(actionInfo.decidedTargets.Count > 0 ? actionInfo.decidedTargets[0] : null);
            // skill_work is passed on to the damage setup; BIZARRE_FOOD_BITES uses it to hand over
            // the item it consumed.
            this.GetBattleBrain().PrepareCalculate(skill, skill_work);
            
            yield return this.GetBattleBrain().ActSpecialBuffStart(actionInfo, null, null, false);
            yield return this.GetFxListener().LoadEffect(skill.MasterData.EffectId);
            if (this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                yield break;
            }
            MmBattleEffect.Param effect = Singleton<MasterManager>.Instance.BattleEffects.Find(skill.MasterData.EffectId);
            AttackRangeParam rangeParam = new AttackRangeParam(new ElementaryRangeParam(true, 0f));
            string accessKey = this.GetFxListener().PrepareFxInfo(effect, rangeParam, base.gameObject, actionInfo, actionInfo.decidedTargets, true, false, false);
            if (weapon != null)
            {
                // The prop entity is created anew on each call, so it never matches an attached
                // prop by reference and any earlier prop is replaced.
                yield return this.ReplaceWeaponBehavior(ItemHumanWeaponEntity.Create(weapon), "__R_WEAPON", delegate (HumanWeaponBehavior newWeaponBehavior) {
                });
            }
            if (skill.MasterData.VoiceId != "")
            {
                this.GetBattleBrain().ActSpecialPlayActVoice(actionInfo, skill.MasterData.VoiceId);
            }
            else
            {
                this.GetBattleBrain().ActSpecialPlayActVoice(actionInfo, null);
            }
            if (!string.IsNullOrEmpty(skill.MasterData.MotionId))
            {
                MmHumanAnimation.Param param = Singleton<MasterManager>.Instance.HumanAnimations.Find(skill.MasterData.MotionId);
                this._behavior.Action(param.MotionCode);
                this._weaponBehaviour?.PlayAnimation();
                yield return this.GetFxListener().ObserveAllBulletsCompleted(accessKey);
            }
        }

        /// <summary>
        /// Raises the Guard flag, which TurnStartUpdate lowers at the start of the next turn. It
        /// also drops FX info queued for animation events and adds the BF_GUARD_PG buff with 2 as
        /// its second argument.
        /// </summary>
        private IEnumerator Guard()
        {
            this._behavior.Guard = true;
            this.GetFxListener().ClearFxInfoForAnimationEvent();
            yield return this.GetBattleBrain().AddBuffAndEffect(BuffEntity.Create("BF_GUARD_PG", 2, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
        }

        /// <summary>
        /// Uses one or more items in a single motion. Each selection is paired with the item at the
        /// same index, so items needs at least as many entries as actionInfos. For each pair it
        /// consumes stock when remove is set, sets up damage and the buff start, and prepares FX
        /// under its own access key. Afterwards the effects load, the character turns to the first
        /// selection's first target, plays the motion of items[0], and waits for each key in turn.
        /// An empty actionInfos returns at once.
        /// </summary>
        public IEnumerator Item(SelectionInfo[] actionInfos, ItemHumanOtherEntity[] items, AttackRangeParam rangeParam, bool @remove = true)
        {
            if (actionInfos.Length == 0)
            {
                yield break;
            }
            
            var bundledAccessKies = new System.Collections.Generic.List<string>();
            var effectIds = new System.Collections.Generic.HashSet<string>();
            for (int i = 0; i < actionInfos.Length; ++i)
            {
                if (this.GetBattleBrain().IsCancelBattleActionSequence())
                {
                    break;
                }
                
                SelectionInfo actionInfo = actionInfos[i];
                ItemHumanOtherEntity item = items[i];
                // A pair is skipped only when remove is set and the inventory holds no item with
                // that id. With remove false, as in WILD_THROW and SkillItemUseOneAction, which
                // take stock out themselves, no pair is skipped here.
                if (!(!@remove || Singleton<GameManager>.Instance.HasItem(item.ItemId)))
                {
                    continue;
                }

                if (@remove)
                {
                    // The entity actually used is the first inventory instance with the same id,
                    // which need not be the instance that was passed in.
                    item = (ItemHumanOtherEntity) Singleton<GameManager>.Instance.GetInventoryItems(item.ItemId)[0];
                    Singleton<GameManager>.Instance.RemoveItemFromInventory(item);
                }
                
                this.GetBattleBrain().PrepareCalculate(item, null);
                yield return this.GetBattleBrain().ActSpecialBuffStart(actionInfo, null, null, false);
                
                string effectId;
                GameObject caster;
                bool interceptable;
                // An item with a ProxyWeaponId is fired through that weapon: its prop is attached
                // and becomes the caster, and the effect and interceptability come from the
                // weapon's master data. Otherwise any prop is removed and the character itself
                // casts with the item's own effect.
                if (!String.IsNullOrEmpty(item.MasterData.ProxyWeaponId))
                {
                    ItemHumanWeaponEntity weapon = ItemHumanWeaponEntity.Create(item.MasterData.ProxyWeaponId);
                    yield return this.ReplaceWeaponBehavior(weapon, weapon.MasterData.LocatorName, delegate (HumanWeaponBehavior newWeaponBehavior) { });
                    
                    effectId = weapon.MasterData.EffectId;
                    caster = this._weaponBehaviour.gameObject;
                    interceptable = weapon.MasterData.Interceptable;
                }
                else
                {
                    this.RemoveWeapon();
                    
                    effectId = item.MasterData.EffectId;
                    caster = base.gameObject;
                    interceptable = item.MasterData.Interceptable;
                }
                effectIds.Add(effectId);
                
                var effect = Singleton<MasterManager>.Instance.BattleEffects.Find(effectId);
                var accessKey = this.GetFxListener().PrepareFxInfo(effect, rangeParam, caster, actionInfo, actionInfo.decidedTargets, true, interceptable, false);
                bundledAccessKies.Add(accessKey);
            }
            
            // Several keys, for example three throws from WILD_THROW, are bundled with a 0.20f
            // argument; a single key is left as it is.
            if (bundledAccessKies.Count > 1)
            {
                this.GetFxListener().SetBundledAccessKeys(bundledAccessKies.ToArray(), 0.20f);
            }
            // The set means each distinct effect loads once even when several items share it.
            foreach (string effectId in effectIds)
            {
                yield return this.GetFxListener().LoadEffect(effectId);
            }
            
            yield return this.TurnToWait(actionInfos[0].decidedTargets[0]);
            if (this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                yield break;
            }
            MmHumanAnimation.Param param = Singleton<MasterManager>.Instance.HumanAnimations.Find(items[0].MasterData.MotionId);
            this.GetBattleBrain().ActSpecialPlayActVoice(actionInfos[0], null);
            this._behavior.Action(param.MotionCode);
            this._weaponBehaviour?.PlayAnimation();
            for (int i = 0; i < bundledAccessKies.Count; ++i)
            {
                yield return this.GetFxListener().ObserveAllBulletsCompleted(bundledAccessKies[i]);
            }
        }

        /// <summary>
        /// Turns toward a target other than the character itself and waits until the remaining
        /// angle is at most 3 degrees. A 5-second real-time limit or a cancellation stops the turn
        /// explicitly and ends the wait. A null target, or the character itself, returns at once.
        /// </summary>
        private IEnumerator TurnToWait(ReferenceHelper to)
        {
            if ((to != null) && (to.CharacterBrain != this))
            {
                if (this.GetBattleBrain().IsCancelBattleActionSequence())
                {
                    yield break;
                }
                
                this.Movement.TurnTo(to, true);
                float timeout = 5f;
                while (this.Movement.GetRemainingAngle() > 3f)
                {
                    timeout -= TimeManager.RealDeltaTime;
                    if (timeout <= 0f)
                    {
                        this.Movement.StopTurning();
                        break;
                    }
                    
                    if (this.GetBattleBrain().IsCancelBattleActionSequence())
                    {
                        this.Movement.StopTurning();
                        break;
                    }
                    
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Runs at the start of each turn. The guard from a previous Guard action is lowered, then
        /// it waits for idle with no timeout and leaves only when the character is idle or the
        /// sequence is cancelled.
        /// </summary>
        private IEnumerator TurnStartUpdate()
        {
            this._behavior.Guard = false;
            while (!this._behavior.IsIdling() && !this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Turns the callback-based replacement into a coroutine: the callback sets a flag and the
        /// coroutine waits on it. The wrapper calls completed unconditionally, so a non-null
        /// delegate is required; callers that do not need the prop pass empty delegates.
        /// </summary>
        protected virtual IEnumerator ReplaceWeaponBehavior(ItemHumanWeaponEntity weaponEntity, string locatorName, UnityAction<HumanWeaponBehavior> completed)
        {
            var isCompleted = false;
            this.ReplaceWeaponBehaviorAsync(weaponEntity, locatorName, weaponBehavior =>
            {
                isCompleted = true;
                completed(weaponBehavior);
            });
            yield return new WaitWhile(() => !isCompleted);
        }
        
        /// <summary>
        /// Makes the prop match weaponEntity. An attached prop is kept only for the very same
        /// entity instance, checked with ReferenceEquals, so a newly created entity with the same
        /// id still causes a reload. A load happens only when no prop remains and the entity has a
        /// non-empty ItemId. Otherwise completed receives whatever prop is attached, which is null
        /// when weaponEntity was null and the old prop was removed.
        /// </summary>
        protected virtual void ReplaceWeaponBehaviorAsync(ItemHumanWeaponEntity weaponEntity, string locatorName, UnityAction<HumanWeaponBehavior> completed)
        {
            if ((this._weaponBehaviour != null) && !ReferenceEquals(this._weaponBehaviour.Entity, weaponEntity))
            {
                this.RemoveWeapon();
            }
            if ((this._weaponBehaviour == null) && ((weaponEntity != null) && !String.IsNullOrEmpty(weaponEntity.ItemId)))
            {
                AssetUtils.LoadAsset<GameObject>(weaponEntity.MasterData.AssetName, delegate (GameObject prefab) {
                    Transform locator = LocatorFinder.Find(base.gameObject, locatorName, false, 0);
                    GameObject obj2 = UnityEngine.Object.Instantiate<GameObject>(prefab, locator);
                    // Zero local position, identity rotation and unit scale put the prefab exactly
                    // on the locator's transform.
                    obj2.transform.localPosition = Vector3.zero;
                    obj2.transform.localRotation = Quaternion.identity;
                    obj2.transform.localScale = Vector3.one;
                    // The instance is named after the item id, and the entity is bound to the prop
                    // so that later calls can compare its Entity with the requested entity.
                    obj2.gameObject.name = weaponEntity.ItemId;
                    HumanWeaponBehavior component = obj2.GetComponent<HumanWeaponBehavior>();
                    component.SetWeaponEntity(weaponEntity);
                    this._weaponBehaviour = component;
                    completed(component);
                }, false, true);
            }
            else
            {
                if (completed != null)
                {
                    completed(this._weaponBehaviour);
                }
            }
        }

        /// <summary>
        /// Starts the interception coroutine on this MonoBehaviour unless the battle action
        /// sequence is being cancelled; each call starts its own independent coroutine.
        /// </summary>
        public void Intercept(FX_BulletBehaviourBase targetBullet)
        {
            if (!this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                base.StartCoroutine(InterceptCoroutine(targetBullet));
            }
        }
        
        /// <summary>
        /// Shoots the HUMAN_SKILL_INTERCEPTER effect from the __LIGHT locator at an incoming
        /// bullet. It records the starting distance, prepares and loads the effect, then waits
        /// until the bullet has closed to 60 percent of that distance: a bullet first seen 10 units
        /// away is intercepted at 6 units. A destroyed bullet, caught by Unity's overloaded null
        /// check, or a cancellation ends the wait, and in that case nothing is emitted.
        /// </summary>
        private IEnumerator InterceptCoroutine(FX_BulletBehaviourBase targetBullet)
        {
            if (targetBullet == null)
            {
                yield break;
            }
            
            float initialMagnitude = (targetBullet.transform.position - transform.position).magnitude;
            
            MmBattleEffect.Param effect = Singleton<MasterManager>.Instance.BattleEffects.Find("HUMAN_SKILL_INTERCEPTER");
            GameObject caster = LocatorFinder.Find(gameObject, "__LIGHT", false, 0).gameObject;
            ReferenceHelper target = ReferenceHelper.Get(targetBullet.gameObject, false, false);
            ReferenceHelper[] targets = {target};
            AttackRangeParam rangeParam = new AttackRangeParam(new ElementaryRangeParam(true, 0f));
            string key = this.GetFxListener().PrepareFxInfo(effect, rangeParam, caster, null, targets, false, false, false);
            
            yield return this.GetFxListener().LoadEffect(effect.FxId);
            
            // Loading can take several frames, so the bullet may already be gone.
            if (targetBullet == null)
            {
                yield break;
            }

            const float ratio = 0.6f;
            float thresholdMagnitude = initialMagnitude * ratio;
            yield return new WaitUntil(() => {
                    if (targetBullet == null)
                    {
                        return true;
                    }
                    
                    if (this.GetBattleBrain().IsCancelBattleActionSequence())
                    {
                        return true;
                    }
                    
                    float magnitude = (targetBullet.transform.position - transform.position).magnitude;
                    return magnitude <= thresholdMagnitude;
                });

            if ((targetBullet != null) && !this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                this.GetFxListener().EmitIntercepter(key, target);
            }
        }

        /// <summary>
        /// Dispatches a skill by its master id. The usage count rises before anything else, so the
        /// use counts even when the action is cancelled during the effect load. For some skills
        /// data2 carries the weapon or item involved and is cast to match. An id without a case
        /// does nothing after the load.
        /// </summary>
        private IEnumerator SkillSwitch(SelectionInfo actionInfo)
        {
            SkillEntity skill = (SkillEntity) actionInfo.data1;
            skill.IncreaseUsedCount();

            yield return LoadSkillEffect(skill);
            if (this.GetBattleBrain().IsCancelBattleActionSequence())
            {
                yield break;
            }

            switch (skill.MasterData.Id)
            {
                case "SNIPE":
                {
                    // GetWeaponIndex turns the chosen weapon into its slot, and AttackByEquipment
                    // maps any index outside 0 and 1 to 0.
                    int weaponIndex = this._humanEntity.GetWeaponIndex((ItemHumanWeaponEntity) actionInfo.data2);
                    yield return this.Skill_SNIPE(actionInfo, skill, weaponIndex);
                    break;
                }

                // All variants share one handler, which builds its weapon from the skill id.
                case "HAND_OF_REVENGE":
                case "HAND_OF_REVENGE_FIRE":
                case "HAND_OF_REVENGE_ICE":
                case "HAND_OF_REVENGE_THUNDER":
                case "HAND_OF_REVENGE_SONIC":
                case "HAND_OF_REVENGE_LASER":
                {
                    yield return this.Skill_HAND_OF_REVENGE_XXX(actionInfo, skill);
                    break;
                }

                case "LOOSENS":
                {
                    yield return this.Skill_LOOSENS(actionInfo, skill);
                    break;
                }

                case "MAINT_MAGIC":
                {
                    yield return this.Skill_MAINT_MAGIC(actionInfo, skill);
                    break;
                }

                case "BIZARRE_FOOD_BITES":
                {
                    yield return this.Skill_BIZARRE_FOOD_BITES(actionInfo, skill, (ItemHumanOtherEntity) actionInfo.data2);
                    break;
                }

                case "FIRST_AID":
                {
                    yield return this.Skill_FIRST_AID(actionInfo, skill);
                    break;
                }

                case "HEALING_DUTY":
                {
                    yield return this.Skill_HEALING_DUTY(actionInfo, skill);
                    break;
                }

                case "SMOKE_BOMB":
                {
                    yield return this.Skill_SMOKE_BOMB(actionInfo, skill);
                    break;
                }

                case "SINK_OR_SWIM":
                {
                    yield return this.Skill_SINK_OR_SWIM(actionInfo, skill);
                    break;
                }

                case "ROAR":
                {
                    yield return this.Skill_ROAR(actionInfo, skill);
                    break;
                }

                case "HUMAN_PATRIOT":
                {
                    yield return this.Skill_HUMAN_PATRIOT(actionInfo, skill);
                    break;
                }

                case "DUAL_GUN":
                {
                    yield return this.Skill_DUAL_GUN(actionInfo, skill, false);
                    break;
                }

                case "COUNTER_ATTACK":
                {
                    yield return this.Skill_COUNTER_ATTACK(actionInfo, skill);
                    break;
                }

                // Both ids run the same handler, which picks a punch or a kick weapon from the
                // character's Sex.
                case "AMOROUSNESS_KICK":
                case "MASCULINITY_FIST":
                {
                    yield return this.Skill_MASCULINITY_FIST(actionInfo, skill);
                    break;
                }

                case "BEAST_ROAR":
                {
                    int weaponIndex = this._humanEntity.GetWeaponIndex((ItemHumanWeaponEntity) actionInfo.data2);
                    yield return this.Skill_BEAST_ROAR(actionInfo, skill, weaponIndex);
                    break;
                }

                case "HIJACK":
                {
                    int weaponIndex = this._humanEntity.GetWeaponIndex((ItemHumanWeaponEntity) actionInfo.data2);
                    yield return this.Skill_HIJACK(actionInfo, skill, weaponIndex);
                    break;
                }

                case "WILD_THROW":
                {
                    yield return this.Skill_WILD_THROW(actionInfo, skill, (ItemHumanOtherEntity) actionInfo.data2, false);
                    break;
                }

                case "CHUG":
                {
                    yield return this.Skill_CHUG(actionInfo, skill, false);
                    break;
                }

                case "BLIND_FIRE":
                {
                    yield return this.Skill_BLIND_FIRE(actionInfo, skill, false);
                    break;
                }

                case "PARTY_CARE":
                {
                    yield return this.Skill_PARTY_CARE(actionInfo, skill, (ItemHumanOtherEntity) actionInfo.data2);
                    break;
                }

                case "RABID_GUARD":
                {
                    yield return this.Skill_RABID_GUARD(actionInfo, skill);
                    break;
                }

                case "OVER_DRIP":
                {
                    yield return this.Skill_OVER_DRIP(actionInfo, skill);
                    break;
                }

                case "GROUP_DOPING":
                {
                    yield return this.Skill_GROUP_DOPING(actionInfo, skill, (ItemHumanOtherEntity) actionInfo.data2);
                    break;
                }

                case "BANNED_SYRINGE":
                {
                    yield return this.Skill_BANNED_SYRINGE(actionInfo, skill);
                    break;
                }

                case "HANDMADE_CHAFF":
                {
                    yield return this.Skill_HANDMADE_CHAFF(actionInfo, skill);
                    break;
                }

                case "BATTLEFIELD_AED":
                {
                    yield return this.Skill_BATTLEFIELD_AED(actionInfo, skill);
                    break;
                }

                case "CANINE_INSTINCT":
                {
                    yield return this.Skill_CANINE_INSTINCT(actionInfo, skill);
                    break;
                }

                case "GROOMING":
                {
                    yield return this.Skill_GROOMING(actionInfo, skill);
                    break;
                }

                case "DIG":
                {
                    yield return this.Skill_DIG(actionInfo, skill);
                    break;
                }

                case "BARK":
                {
                    yield return this.Skill_BARK(actionInfo, skill);
                    break;
                }

                case "AID":
                {
                    yield return this.Skill_AID(actionInfo, skill);
                    break;
                }

                case "PLAY_DEAD":
                {
                    yield return this.Skill_PLAY_DEAD(actionInfo, skill);
                    break;
                }

                case "DAMAGED_REPAIR":
                {
                    yield return this.Skill_DAMAGED_REPAIR(actionInfo, skill);
                    break;
                }

                case "WRECK_REPAIR":
                {
                    yield return this.Skill_WRECK_REPAIR(actionInfo, skill);
                    break;
                }

                case "ARMOR_SMITH":
                {
                    yield return this.Skill_ARMOR_SMITH(actionInfo, skill, (ItemHumanOtherEntity) actionInfo.data2);
                    break;
                }

                case "EARTH_RUMBLE":
                {
                    int weaponIndex = this._humanEntity.GetWeaponIndex((ItemHumanWeaponEntity) actionInfo.data2);
                    yield return this.Skill_EARTH_RUMBLE(actionInfo, skill, weaponIndex);
                    break;
                }

                case "SILENT_BOMBER":
                {
                    yield return this.Skill_SILENT_BOMBER(actionInfo, skill, (ItemHumanOtherEntity) actionInfo.data2);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses one stocked item per target, for GROUP_DOPING, PARTY_CARE and ARMOR_SMITH. Targets
        /// beyond the stock are trimmed in place from the end of decidedTargets, and one stock item
        /// is removed from the inventory per remaining target. The skill effect then plays and Item
        /// runs with remove false, since the stock is already consumed, with RangePickType forced
        /// to ALL. Example: 4 targets and 2 in stock drop the last 2 targets and consume 2 items.
        /// With no stock or no targets nothing plays.
        /// </summary>
        private IEnumerator SkillItemUseOneAction(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
        {
            List<ItemHumanOtherEntity> stock = this.GetBattleBrain().EnumItemHumanOtherId(item.ItemId, false);
            if (stock.Count > 0)
            {
                int excess = actionInfo.decidedTargets.Count - stock.Count;
                for (int i = 0; i < excess; i++)
                {
                    actionInfo.decidedTargets.RemoveAt(actionInfo.decidedTargets.Count - 1);
                }
                List<ItemHumanOtherEntity> useItems = new List<ItemHumanOtherEntity>();
                for (int i = 0; i < actionInfo.decidedTargets.Count; i++)
                {
                    useItems.Add(stock[i]);
                    Singleton<GameManager>.Instance.RemoveItemFromInventory(stock[i]);
                }
                if (actionInfo.decidedTargets.Count == 0)
                {
                    yield break;
                }
                yield return this.SkillEffectPlay(actionInfo, skill);
                AttackRangeParam rangeParam = new AttackRangeParam(item.MasterData);
                rangeParam.RangePickType = RangePickType.ALL;
                yield return this.Item(new SelectionInfo[] { actionInfo }, useItems.ToArray(), rangeParam, false);
            }
        }

        /// <summary>
        /// Adds the skill's self buff with the skill parameter in the seventh argument, plays the
        /// skill effect, then attacks with the chosen weapon slot.
        /// </summary>
        private IEnumerator Skill_SNIPE(SelectionInfo actionInfo, SkillEntity skill, int weapon_index)
        {
            yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, null, null, null, null, skill.GetParameter(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
            yield return SkillEffectPlay(actionInfo, skill);
            yield return AttackByEquipment(actionInfo, weapon_index, null);
        }

        /// <summary>
        /// Fires a weapon entity created from the skill id, with AimCount set to the skill
        /// parameter. The effect load starts here without waiting, and Attack waits until it is
        /// ready. The voice comes from the act-special entry keyed by the skill's VoiceId and plays
        /// before the attack. The temporary prop is removed afterwards, so the next action starts
        /// without it.
        /// </summary>
        internal IEnumerator Skill_HAND_OF_REVENGE_XXX(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
            ItemHumanWeaponEntity weaponEntity = ItemHumanWeaponEntity.Create(skill.SkillId);
            AttackRangeParam rangeParam = new AttackRangeParam(weaponEntity.MasterData);
            rangeParam.AimCount = skill.GetParameter();
            Singleton<EffectAssetManager>.Instance.Load(weaponEntity.MasterData.EffectId);
            if (!string.IsNullOrEmpty(skill.MasterData.VoiceId))
            {
                MmActSpecial.Param actSpecial = Singleton<MasterManager>.Instance.ActSpecials.Find(skill.MasterData.VoiceId);
                if (actSpecial != null)
                {
                    PlayBattleVoice(actSpecial.ActVoiceId);
                }
            }
            yield return Attack(actionInfo, weaponEntity, rangeParam, skill);
            RemoveWeapon();
            weaponEntity = null;
        }

        /// <summary>
        /// Plain skills such as this one run the shared Skill body with no work object and no prop.
        /// </summary>
        internal IEnumerator Skill_LOOSENS(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_MAINT_MAGIC(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        /// <summary>
        /// Consumes the passed item first and hands it to Skill as the work object for the damage
        /// setup. If no item with that id is held, the skill does nothing.
        /// </summary>
        internal IEnumerator Skill_BIZARRE_FOOD_BITES(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
        {
            if (Singleton<GameManager>.Instance.HasItem(item.ItemId))
            {
                Singleton<GameManager>.Instance.RemoveItemFromInventory(item);
                yield return Skill(actionInfo, skill, item, null);
            }
        }

        internal IEnumerator Skill_FIRST_AID(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_HEALING_DUTY(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        private IEnumerator Skill_SMOKE_BOMB(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        private IEnumerator Skill_SINK_OR_SWIM(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return this.SkillEffectPlay(actionInfo, skill);
            // Number of attacks is 2 + parameter, because the pre-decrement loop runs until attacksLeft
            // drops below 0. For example parameter 1 gives 3 attacks.
            int attacksLeft = 2 + skill.GetParameter();
            // The first decided target anchors every hit, and its IsAlive is checked after each
            // one.
            ReferenceHelper reference = actionInfo.decidedTargets[0];
            while (--attacksLeft >= 0)
            {
                if (this.GetBattleBrain().IsCancelBattleActionSequence())
                {
                    yield break;
                }
                // Each hit picks slot 0 or 1 at random, since the integer Range excludes its upper
                // bound, and an empty slot gets the HUMAN_WEAPON_SUDE fallback. Each hit gets a
                // new selection whose targets are recomputed around the anchor for that weapon's
                // range shape, size and distance.
                int weaponIndex = UnityEngine.Random.Range(0, 2);
                ItemHumanWeaponEntity weaponEntity = this._humanEntity.GetWeapon(weaponIndex);
                weaponEntity = weaponEntity != null ? weaponEntity : ItemHumanWeaponEntity.Create("HUMAN_WEAPON_SUDE");
                SelectionInfo actionInfoX = new SelectionInfo();
                actionInfoX.actionCharacter = actionInfo.actionCharacter;
                actionInfoX.changeBoarding = actionInfo.changeBoarding;
                actionInfoX.actionType = ActionType.ATTACK;
                actionInfoX.data1 = weaponEntity;
                actionInfoX.selectTarget = reference;
                actionInfoX.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(this.GetBattleBrain(), reference, weaponEntity.MasterData.RangeShapeType, weaponEntity.MasterData.RangeSize, weaponEntity.MasterData.RangeDistance);
                AttackRangeParam rangeParam = new AttackRangeParam(weaponEntity.MasterData);
                yield return this.Attack(actionInfoX, weaponEntity, rangeParam, null);
                if (!reference.IsAlive)
                {
                    yield break;
                }
            }
        }

        internal IEnumerator Skill_ROAR(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        /// <summary>
        /// Loads the skill effect before adding the self buff, with the parameter as the buff's
        /// second argument, then runs the shared Skill body.
        /// </summary>
        private IEnumerator Skill_HUMAN_PATRIOT(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return this.GetFxListener().LoadEffect(skill.MasterData.EffectId);
            yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, skill.GetParameter(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
            yield return Skill(actionInfo, skill, null);
        }

        /// <summary>
        /// Attacks once with slot 0 and once with slot 1, each with its own selection and range
        /// around the first decided target. An empty slot uses HUMAN_WEAPON_SUDE, and the second
        /// shot is skipped when the first leaves the main target dead.
        /// </summary>
        internal IEnumerator Skill_DUAL_GUN(SelectionInfo actionInfo, SkillEntity skill, bool driverAction = false)
        {
            yield return SkillEffectPlay(actionInfo, skill);
            ReferenceHelper mainTarget = actionInfo.decidedTargets[0];
            for (int i = 0; i < 2; i++)
            {
                if (GetBattleBrain().IsCancelBattleActionSequence())
                {
                    yield break;
                }
                ItemHumanWeaponEntity itemHumanWeaponEntity = GetEntity().GetWeapon(i);
                itemHumanWeaponEntity = ((itemHumanWeaponEntity != null) ? itemHumanWeaponEntity : ItemHumanWeaponEntity.Create("HUMAN_WEAPON_SUDE"));
                SelectionInfo actionInfo2 = new SelectionInfo();
                actionInfo2.actionCharacter = actionInfo.actionCharacter;
                actionInfo2.changeBoarding = actionInfo.changeBoarding;
                actionInfo2.actionType = ActionType.ATTACK;
                actionInfo2.data1 = itemHumanWeaponEntity;
                actionInfo2.selectTarget = mainTarget;
                actionInfo2.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), mainTarget, itemHumanWeaponEntity.MasterData.RangeShapeType, itemHumanWeaponEntity.MasterData.RangeSize, itemHumanWeaponEntity.MasterData.RangeDistance);
                AttackRangeParam rangeParam = new AttackRangeParam(itemHumanWeaponEntity.MasterData);
                yield return Attack(actionInfo2, itemHumanWeaponEntity, rangeParam);
                if (!mainTarget.IsAlive)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The parameter goes both into the buff's last creation argument and into its Counter
        /// property before the buff is added.
        /// </summary>
        private IEnumerator Skill_COUNTER_ATTACK(SelectionInfo actionInfo, SkillEntity skill)
        {
            BuffEntity buff = BuffEntity.Create(skill.MasterData.SelfBuff, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, skill.GetParameter());
            buff.Counter = skill.GetParameter();
            yield return GetBattleBrain().AddBuffAndEffect(buff);
            yield return Skill(actionInfo, skill, null);
        }

        /// <summary>
        /// Attacks with a punch weapon when Sex is 0 and with a kick weapon otherwise, waiting for
        /// its effect asset before buffing and attacking. Afterwards the character damages itself:
        /// BattleCalculator uses this battle brain as both attacker and defender, and the statement
        /// is marked as slip damage. For slip damage OnBeHit plays neither the act-special voice
        /// nor the damage voice.
        /// </summary>
        private IEnumerator Skill_MASCULINITY_FIST(SelectionInfo actionInfo, SkillEntity skill)
        {
            {
                var weapon = ItemHumanWeaponEntity.Create(GetEntity().Sex == 0 ? "HUMAN_WEAPON_PUNCH" : "HUMAN_WEAPON_KICK");
                yield return Singleton<EffectAssetManager>.Instance.WaitReady(weapon.MasterData.EffectId);
                yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, skill.GetParameter(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
                yield return SkillEffectPlay(actionInfo, skill);
                AttackRangeParam rangeParam = new AttackRangeParam(weapon.MasterData);
                yield return Attack(actionInfo, weapon, rangeParam);
            }
            
            DamageStatement dm = BattleCalculator.Calculate(GetBattleBrain(), GetBattleBrain(), actionInfo, skill, null, true, false);
            dm.isSlipDamage = true;
            dm.Apply();
        }

        /// <summary>
        /// Self buff with the parameter as the third argument, then the skill effect, then an
        /// equipment attack that does not pass the skill to the damage setup.
        /// </summary>
        private IEnumerator Skill_BEAST_ROAR(SelectionInfo actionInfo, SkillEntity skill, int weapon_index)
        {
            yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, skill.GetParameter(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
            yield return this.SkillEffectPlay(actionInfo, skill);
            yield return this.AttackByEquipment(actionInfo, weapon_index, null);
        }

        /// <summary>
        /// Clears the battle brain's Hijack flag before anything else. Unlike SNIPE and BEAST_ROAR,
        /// it passes the skill to AttackByEquipment, so the damage setup includes it.
        /// </summary>
        private IEnumerator Skill_HIJACK(SelectionInfo actionInfo, SkillEntity skill, int weapon_index)
        {
            this.GetBattleBrain().Hijack = false;

            yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
            yield return SkillEffectPlay(actionInfo, skill);
            yield return AttackByEquipment(actionInfo, weapon_index, skill);
        }

        /// <summary>
        /// Throws stocked copies of an item at random enemies. The throw count is drawn from 1 to
        /// the parameter and then capped by stock: parameter 3 with 2 in stock draws 1 to 3 and
        /// keeps at most 2. Each throw picks its enemy independently, so one enemy can be chosen
        /// twice; it removes one stock item and gets its own selection with targets around that
        /// enemy. All throws share one Item call with remove false, which bundles their bullets.
        /// </summary>
        internal IEnumerator Skill_WILD_THROW(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item, bool driverAction = false)
        {
            yield return this.SkillEffectPlay(actionInfo, skill);
            MmItemHumanOther.Param param = item.MasterData;
            string itemId = item.ItemId;
            int parameter = skill.GetParameter();

            List<ItemHumanOtherEntity> stock = GetBattleBrain().EnumItemHumanOtherId(itemId, false);
            int attempts = UnityEngine.Random.Range(1, parameter + 1);
            attempts = attempts > stock.Count ? stock.Count : attempts;

            List<ReferenceHelper> targets = new List<ReferenceHelper>();
            IReadOnlyList<EnemyBattleBrain> enemies = BattleManager.GetEnemies();
            for (int i = 0; i < attempts; i++)
            {
                EnemyBattleBrain target_brain = enemies[UnityEngine.Random.Range(0, enemies.Count)];
                targets.Add(ReferenceHelper.Get(target_brain.gameObject, true, true));
            }
            
            AttackRangeParam rangeParam = new AttackRangeParam(param);
            List<SelectionInfo> actionInfos = new List<SelectionInfo>();
            List<ItemHumanOtherEntity> itemList = new List<ItemHumanOtherEntity>();
            for (int i = 0; i < targets.Count; ++i)
            {
                ReferenceHelper target = targets[i];
                ItemHumanOtherEntity item2 = stock[i];
                itemList.Add(item2);
                Singleton<GameManager>.Instance.RemoveItemFromInventory(item2);
                SelectionInfo actionInfo2 = new SelectionInfo();
                actionInfo2.actionCharacter = actionInfo.actionCharacter;
                actionInfo2.changeBoarding = actionInfo.changeBoarding;
                actionInfo2.actionType = ActionType.ATTACK;
                actionInfo2.data1 = item;
                actionInfo2.selectTarget = target;
                actionInfo2.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), target, param.RangeShapeType, param.RangeSize, param.RangeDistance);
                actionInfos.Add(actionInfo2);
            }
            if (actionInfos.Count > 0)
            {
                yield return Item(actionInfos.ToArray(), itemList.ToArray(), rangeParam, false);
            }
        }

        /// <summary>
        /// Drinks random recovery items whose ProcessType is KAIFUKU. With a parameter below 2 the
        /// count is drawn from the parameter up to 2; otherwise it runs from 2 to the parameter. It
        /// is then capped by the number held: parameter 1 gives 1 or 2, parameter 4 gives 2, 3 or
        /// 4. The list is rebuilt before every drink because Item, called with remove true, takes
        /// an item out of the inventory each time, and the loop stops early when none are left.
        /// </summary>
        internal IEnumerator Skill_CHUG(SelectionInfo actionInfo, SkillEntity skill, bool driverAction = false)
        {
            var items = GetBattleBrain().EnumItemHumanOtherType(MmItemHumanOther.OtherItemType.RECOVER, false);
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].MasterData.ProcessType != ProcessType.KAIFUKU)
                {
                    items.RemoveAt(i);
                }
            }
            if (items.Count != 0)
            {
                int parameter = skill.GetParameter();
                int count = UnityEngine.Random.Range((parameter < 2) ? parameter : 2, (parameter < 2) ? 3 : (parameter + 1));
                count = (count > items.Count) ? items.Count : count;
                yield return this.SkillEffectPlay(actionInfo, skill);
                for (int i = 0; i < count; i++)
                {
                    items = GetBattleBrain().EnumItemHumanOtherType(MmItemHumanOther.OtherItemType.RECOVER, false);
                    for (int j = items.Count - 1; j >= 0; j--)
                    {
                        if (items[j].MasterData.ProcessType != ProcessType.KAIFUKU)
                        {
                            items.RemoveAt(j);
                        }
                    }
                    if (items.Count <= 0)
                    {
                        break;
                    }
                    ItemHumanOtherEntity item = items[UnityEngine.Random.Range(0, items.Count)];
                    AttackRangeParam rangeParam = new AttackRangeParam(item.MasterData);
                    yield return Item(new SelectionInfo[] { actionInfo }, new ItemHumanOtherEntity[] { item }, rangeParam);
                }
            }
        }

        /// <summary>
        /// Attacks with the weapon carried in data2 and adds a random 1 to parameter extra shots to
        /// the weapon's FireCount; parameter 2 adds 1 or 2.
        /// </summary>
        internal IEnumerator Skill_BLIND_FIRE(SelectionInfo actionInfo, SkillEntity skill, bool driverAction = false)
        {
            yield return SkillEffectPlay(actionInfo, skill);
            int parameter = skill.GetParameter();
            ReferenceHelper reference = actionInfo.selectTarget;
            ItemHumanWeaponEntity weapon = (ItemHumanWeaponEntity) actionInfo.data2;
            AttackRangeParam rangeParam = new AttackRangeParam(weapon.MasterData);
            rangeParam.FireCount += UnityEngine.Random.Range(1, parameter + 1);
            yield return Attack(actionInfo, weapon, rangeParam);
        }

        /// <summary>
        /// Uses the same item-per-target flow as GROUP_DOPING.
        /// </summary>
        internal IEnumerator Skill_PARTY_CARE(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
        {
            yield return Skill_GROUP_DOPING(actionInfo, skill, item);
        }

        internal IEnumerator Skill_RABID_GUARD(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_OVER_DRIP(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_GROUP_DOPING(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
        {
            yield return SkillItemUseOneAction(actionInfo, skill, item);
        }

        /// <summary>
        /// Runs the shared Skill body and attaches a BANNED_SYRINGE prop on the __R_WEAPON locator.
        /// </summary>
        private IEnumerator Skill_BANNED_SYRINGE(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null, "BANNED_SYRINGE");
        }

        private IEnumerator Skill_HANDMADE_CHAFF(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_BATTLEFIELD_AED(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        private IEnumerator Skill_CANINE_INSTINCT(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        private IEnumerator Skill_GROOMING(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        /// <summary>
        /// Digs up one item before the animation. When Random.value is at most 0.85 it picks one of
        /// the 15 listed ids with equal chance, and otherwise one of the two stone ids.
        /// ItemSupplier.Accept receives the new entity before the shared Skill body plays.
        /// </summary>
        private IEnumerator Skill_DIG(SelectionInfo actionInfo, SkillEntity skill)
        {
            string str = (UnityEngine.Random.value <= 0.8500000f) ? new string[] { "HOID_HEAL_CAPSULE", "HOID_SLIMY_CELL", "HOID_PARAWAY", "HOID_FIRE_EXTINGUISHER", "HOID_SPREADING_HEAT_SOURCE", "HOID_EYE_DROPS", "HOID_CARE_MEDICINE", "HOID_SPARE_AMMUNITION_010", "HOID_DAMAGE_REPAIR_KIT", "HOID_HAND_GRENADE", "HOID_NOENEMY_CHAFF", "HOID_ENEMY_CHAFF", "HOID_ANT_LEGS", "HOID_BEAST_MEAT", "HOID_DOPING_TAB" }[UnityEngine.Random.Range(0, 15)] : new string[] { "HOID_STONE_GOOD", "HOID_STONE_BAD" }[UnityEngine.Random.Range(0, 2)];
            ItemHumanOtherEntity entity = ItemHumanOtherEntity.Create(str);
            ItemEntityBase[] items = new ItemEntityBase[] { entity };
            ItemSupplier.Accept(0, items, false);
            yield return Skill(actionInfo, skill, null);
        }

        private IEnumerator Skill_BARK(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_AID(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        /// <summary>
        /// Feigns death: raises _playingDead, plays the skill effect and motion, then waits up to
        /// PLAY_DEAD_TIME in in-game time, leaving early if the character dies or the war ends. A
        /// surviving character then plays the motion found under the fixed animation id below. The
        /// flag stays set until the next BattleActionSequence or a boarding clears it.
        /// </summary>
        internal IEnumerator Skill_PLAY_DEAD(SelectionInfo actionInfo, SkillEntity skill)
        {
            _playingDead = true;
            yield return SkillEffectPlay(actionInfo, skill);
            var param = Singleton<MasterManager>.Instance.HumanAnimations.Find(skill.MasterData.MotionId);
            _behavior.Action(param.MotionCode);
            
            float time = 0f;
            // Time advances before the yield and the exit checks run after it, so at least one
            // frame passes even when the limit is zero.
            while (time < Const.GetInt("PLAY_DEAD_TIME"))
            {
                time += TimeManager.InGameTime.DeltaTime;
                
                yield return null;

                if (GetBattleBrain().IsDead || !BattleManager.IsInWar)
                {
                    break;
                }
            }
            
            if (!GetBattleBrain().IsDead)
            {
                param = Singleton<MasterManager>.Instance.HumanAnimations.Find("起き上がり");
                _behavior.Action(param.MotionCode);
            }
        }

        internal IEnumerator Skill_DAMAGED_REPAIR(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_WRECK_REPAIR(SelectionInfo actionInfo, SkillEntity skill)
        {
            yield return Skill(actionInfo, skill, null);
        }

        internal IEnumerator Skill_ARMOR_SMITH(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
        {
            yield return SkillItemUseOneAction(actionInfo, skill, item);
        }

        /// <summary>
        /// Plays the skill effect, then an equipment attack with the chosen slot and no self buff.
        /// </summary>
        internal IEnumerator Skill_EARTH_RUMBLE(SelectionInfo actionInfo, SkillEntity skill, int weapon_index)
        {
            yield return SkillEffectPlay(actionInfo, skill);
            yield return AttackByEquipment(actionInfo, weapon_index, null);
        }

        /// <summary>
        /// Buffs, plays the skill effect, then uses the item through Item with remove true, which
        /// consumes the first held copy and skips the use when none is held.
        /// </summary>
        internal IEnumerator Skill_SILENT_BOMBER(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
        {
            yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, skill.GetParameter(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null));
            yield return SkillEffectPlay(actionInfo, skill);
            AttackRangeParam rangeParam = new AttackRangeParam(item.MasterData);
            yield return Item(new SelectionInfo[] { actionInfo }, new ItemHumanOtherEntity[] { item }, rangeParam, true);
        }

        /// <summary>
        /// Reports activity to HumanBrainActivity listeners, then forwards automatic movement to
        /// the animation driver. Moving takes priority over turning. Turning passes the normalized
        /// direction to the turn point, which comes out as a zero vector when that point equals the
        /// character's position.
        /// </summary>
        protected override void Activity()
        {
            this.HumanBrainActivity?.Invoke(this._behavior, this, (this._behavior.IsIdling() && !this.GetBattleBrain().IsInBattleActionSequence()));
            if (this.Movement.IsAutoMoving())
            {
                this._behavior.Move(this.Movement.GetDesiredVelocity());
            }
            else if (this.Movement.IsAutoTurning())
            {
                Vector3 direction = (this.Movement.PositionTurnTo - base.transform.position).normalized;
                this._behavior.Turn(direction);
            }
        }

        private void OnHitTarget(DamageStatement statement)
        {
        }

        /// <summary>
        /// Grants experience when the killed defender is an enemy. Base Exp from the enemy master
        /// is scaled by the difficulty factor and rounded up: 15 times 1.1 is 16.5, which gives 17.
        /// A positive amount is shown on the HUD and added. If the level rose during this handler,
        /// the statement gets isVoiceLvupItemBoss, which OnKilledVoice turns into the _L response
        /// voice.
        /// </summary>
        private void OnKilledTarget(DamageStatement statement)
        {
            int level = this.GetEntity().Level;
            EnemyBattleBrain attacker = statement.Defender as EnemyBattleBrain;
            if (attacker != null)
            {
                EnemyEntity entity = attacker.GetComponent<EnemyBrain>().GetEntity();
                int exp = Mathf.CeilToInt(Singleton<MasterManager>.Instance.Enemies.Find(entity.EnemyId).Exp * AdjustEnemyParamByDifficulty.Exp);
                if (exp > 0)
                {
                    Singleton<ExpHudController>.Instance.ReserveShowHud(exp);
                    Singleton<GameManager>.Instance.AddExp(exp, false, false);
                }
            }
            if (this.GetEntity().Level > level)
            {
                statement.isVoiceLvupItemBoss = true;
            }
        }

        private void OnKilledVoice(DamageStatement statement)
        {
            this.PlayBattleVoice(statement.isVoiceLvupItemBoss ? Voice.V_part_response_L : Voice.V_part_response);
        }

        /// <summary>
        /// Chooses a hurt voice and may launch a counterattack. No voice plays on a miss, when the
        /// voice is switched off, or when the defender is already dead. An act-special voice from
        /// the attacker's AttackTypeID comes first, unless the damage is slip damage or the act
        /// special missed. Otherwise non-slip damage above zero plays the damage voice, the _L one
        /// on a critical. When a counter is launched, the hit reaction animation is skipped.
        /// </summary>
        private void OnBeHit(DamageStatement statement)
        {
            bool countered = false;
            if (!statement.isMiss && (!statement.isOnBeHitVoiceOff && !((BattleBrainBase) statement.Defender).IsDead))
            {
                string name = null;
                BattleBrainBase attacker = (BattleBrainBase) statement.Attacker;
                if (!statement.isSlipDamage && attacker.AttackTypeID != "")
                {
                    MmActSpecial.Param param = Singleton<MasterManager>.Instance.ActSpecials.Find(attacker.AttackTypeID);
                    if ((param != null) && (param.VoiceId != "") && !attacker._actSpecialMiss)
                    {
                        name = param.VoiceId;
                    }
                }
                if ((name == null) && ((statement.damage > 0) && !statement.isSlipDamage))
                {
                    name = statement.isCritical ? Voice.V_part_damage_L : Voice.V_part_damage;
                }
                if (name != null)
                {
                    PlayBattleVoice(name);
                }
            }
            // The as-casts go through Unity's null check, so a destroyed attacker or defender
            // rules out a counter. The type test lets a counter happen only between an enemy and a
            // non-enemy.
            if (((statement.Attacker as MonoBehaviour) != null) && ((statement.Defender as MonoBehaviour) != null))
            {
                if (((statement.Attacker is EnemyBattleBrain) && !(statement.Defender is EnemyBattleBrain)) || (!(statement.Attacker is EnemyBattleBrain) && (statement.Defender is EnemyBattleBrain)))
                {
                    // Countering needs a BF_COUNTER_PG buff on this battle brain and no battle
                    // action sequence already running.
                    if ((GetBattleBrain().FindBuff("BF_COUNTER_PG") != null) && !GetBattleBrain().IsInBattleActionSequence())
                    {
                        countered = true;
                        // The counter uses weapon slot 0, or the HUMAN_WEAPON_SUDE fallback, and
                        // targets the attacker within that weapon's range. It turns the character
                        // to face the attacker at once, reserves the selection, requests an
                        // action, and doubles the animation speed for that sequence.
                        ItemHumanWeaponEntity weapon = GetEntity().GetWeapon(0);
                        weapon = (weapon != null) ? weapon : ItemHumanWeaponEntity.Create("HUMAN_WEAPON_SUDE");
                        MmItemHumanWeapon.Param masterData = weapon.MasterData;
                        SelectionInfo info = new SelectionInfo();
                        info.actionType = ActionType.ATTACK;
                        info.data1 = weapon;
                        info.selectTarget = ReferenceHelper.Get(((MonoBehaviour) statement.Attacker).gameObject, true, true);
                        info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), info.selectTarget, masterData.RangeShapeType, masterData.RangeSize, masterData.RangeDistance);
                        base.transform.LookAt(info.selectTarget.Position, Vector3.up);
                        ReserveAction(info, false);
                        ((IBattleManagement) GetBattleBrain()).RequestBattleAction();
                        GetBattleBrain().SetAnimationSpeedDuringThisBattleActionSequence(2f);
                    }
                }
            }
            if (!countered)
            {
                this._behavior.Hit(statement);
            }
        }

        /// <summary>
        /// Cleans up on death. It closes the action menu if this character holds it, removes the
        /// prop, and tells the vehicle being driven that its driver died. It calls Exterminated
        /// when no player is left alive, and then plays the annihilated voice.
        /// </summary>
        private void OnBeKilled(DamageStatement statement)
        {
            if (Singleton<ActionMenu>.Instance.IsOpened && IsActionMenuHolderMe())
            {
                Singleton<ActionMenu>.Instance.ForceClose();
            }
            this.RemoveWeapon();
            VehicleEntity vehicle = this._humanEntity.GetVehicle();
            if (vehicle != null)
            {
                Singleton<GameManager>.Instance.FindVehicleGameObject(vehicle).OnBeDriverKilled();
            }
            if (BattleBrainBase.GetAlivePlayers(false).Count == 0)
            {
                Singleton<GameManager>.Instance.Exterminated();
            }
            this.PlayBattleVoice(Voice.V_part_annihilated);
        }

        /// <summary>
        /// Starts the skill's effect on the character and plays its act voice, skipping whichever
        /// id is empty; only the effect load is awaited, not the playback.
        /// </summary>
        private IEnumerator SkillEffectPlay(SelectionInfo actionInfo, SkillEntity skill)
        {
            if (skill.MasterData.EffectId != "")
            {
                yield return this.GetFxListener().LoadEffect(skill.MasterData.EffectId);
                this.GetFxListener().EffectPlay(ReferenceHelper.Get(base.gameObject, true, true), skill.MasterData.EffectId, null, null);
            }
            if (skill.MasterData.VoiceId != "")
            {
                this.GetBattleBrain().ActSpecialPlayActVoice(actionInfo, skill.MasterData.VoiceId);
            }
        }

        /// <summary>
        /// Posts the named event on this GameObject, so it plays with the Humans switch value set
        /// in Start.
        /// </summary>
        public override void PlayBattleVoice(string name)
        {
            AkSoundEngine.PostEvent(name, base.gameObject);
        }

        /// <summary>
        /// Plays an injury voice by whole-number HP percentage: below 20 the _L voice, 20 to 49 the
        /// normal one, 50 and above nothing. The division truncates, so 45 of 250 HP is 18 percent
        /// and 124 of 250 is 49.
        /// </summary>
        public void PlayTurnStartVoice()
        {
            string name = null;
            int hpPercent = (this.GetBattleBrain().Hp * 100) / this.GetBattleBrain().HpMax;
            if (hpPercent < 20)
            {
                name = Voice.V_part_injury_L;
            }
            else if (hpPercent < 50)
            {
                name = Voice.V_part_injury;
            }
            if (name != null)
            {
                this.PlayBattleVoice(name);
            }
        }

        /// <summary>
        /// Narrows the base battle brain to HumanBattleBrain; the cast throws if the base returns
        /// any other type.
        /// </summary>
        public HumanBattleBrain GetBattleBrain()
        {
            return (HumanBattleBrain) base.GetBattleBrain();
        }

        /// <summary>
        /// Narrows the base FX listener to the HumanFxController attached in
        /// InitializeOnInstantiated.
        /// </summary>
        public HumanFxController GetFxListener()
        {
            return (HumanFxController) base.GetFxListener();
        }

        /// <summary>
        /// Sound event names passed to PlayBattleVoice; each value is the same as its field name.
        /// </summary>
        public struct Voice
        {
            public static string V_part_damage = "V_part_damage";
            public static string V_part_damage_L = "V_part_damage_L";
            public static string V_part_tank_corruption = "V_part_tank_corruption";
            public static string V_part_tank_wreck = "V_part_tank_wreck";
            public static string V_part_tank_escape = "V_part_tank_escape";
            public static string V_part_response_L = "V_part_response_L";
            public static string V_part_response = "V_part_response";
            public static string V_part_damage_burn = "V_part_damage_burn";
            public static string V_part_damage_freeze = "V_part_damage_freeze";
            public static string V_part_awake = "V_part_awake";
            public static string V_part_injury_L = "V_part_injury_L";
            public static string V_part_injury = "V_part_injury";
            public static string V_part_anxiety_L = "V_part_anxiety_L";
            public static string V_part_anxiety = "V_part_anxiety";
            public static string V_part_low_sp_L = "V_part_low_sp_L";
            public static string V_part_low_sp = "V_part_low_sp";
            public static string V_part_annihilated = "V_part_annihilated";
            public static string V_part_motivation = "V_part_motivation";
            public static string V_part_tongue = "V_part_tongue";
            public static string V_part_running = "V_part_running";
            public static string V_part_running_tired_L = "V_part_running_tired_L";
            public static string V_part_running_tired = "V_part_running_tired";
            public static string V_part_breath = "V_part_breath";
            public static string V_part_attack = "V_part_attack";
            public static string V_part_call_toAll_battle = "V_part_call_toAll_battle";
            public static string V_part_escape = "V_part_escape";
        }
    }
}
