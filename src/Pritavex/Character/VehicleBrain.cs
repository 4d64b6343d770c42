/*
 * Drives one vehicle character in and out of battle. On creation it hooks hit, kill and voice
 * callbacks on its battle brain, and each LateUpdate it saves the vehicle's scene and pose onto
 * the entity. Each battle turn, BattleActionSequence picks an action from a reserved slot, the AI
 * delegate or the action menu, then dispatches on ActionType. Vehicle-weapon attacks aim the
 * turret and fire through VehicleFxController. Driver-only actions go through the nested
 * DriverAction, which dismounts the driver, runs the human coroutine and remounts. _weaponDamage
 * and _weaponDamageEntity carry a pending part-damage roll from trait or skill code to the next
 * Fire coroutine, which applies and clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Effect.Bullet;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.Item;
using Pritavex.UI;
using Pritavex.UI.Hud;
using Rnd = UnityEngine.Random;

namespace Pritavex.Character
{
/// <summary>
/// Vehicle-side brain. Most battle work runs as coroutines yielded from BattleActionSequence, and
/// anything the driver must do on foot is routed back to the driver's HumanBrain.
/// </summary>
public class VehicleBrain : CharacterBrainBase
{
    /// <summary>
    /// Wwise emitter for driver lines. PlayBattleVoice sets its "Humans" switch to the driver's
    /// PcId before posting each event.
    /// </summary>
    [SerializeField] private GameObject _driverVoice = null;
    private VehicleEntity _vehicleEntity = null;
    private VehicleBehavior _behavior = null;
    /// <summary>
    /// One-way latch. StopUpdateLastPosition sets it and nothing here clears it, so the saved
    /// position stays frozen from then on.
    /// </summary>
    private bool _stopUpdateLastPosition = false;
    /// <summary>
    /// True only while TurretToWait is looping on a turning turret; other code reads it through
    /// IsTurretTurnWaiting.
    /// </summary>
    private bool m_turret_turn_waiting = false;
    /// <summary>
    /// Pending damage level for a weapon part; 0 means none. Trait and skill code set it just
    /// before an attack, and the Fire coroutine applies it once bullets are emitted, then resets it
    /// to 0.
    /// </summary>
    private int _weaponDamage = 0;
    /// <summary>
    /// The weapon part that the pending _weaponDamage is applied to; it is only meaningful while
    /// _weaponDamage is above 0.
    /// </summary>
    private ItemVehicleWeaponEntity _weaponDamageEntity = null;
    /// <summary>
    /// The action chosen last turn, fed back to BattleAi so it can decide the next one. It is null
    /// after a cancelled turn.
    /// </summary>
    private SelectionInfo _lastActionInfo = null;

    /// <summary>
    /// Called on every Activity tick. A handler drives the vehicle by calling SetControl during the
    /// call; otherwise the vehicle is not moved that tick.
    /// </summary>
    public UnityAction<VehicleBehavior, VehicleBrain, bool> VehicleBrainActivity { get; set; } = null;
    /// <summary>
    /// Reset to false at the start of each Activity, so input from a previous tick is never
    /// replayed.
    /// </summary>
    private bool _controlled = false;
    private float _steer;
    private float _accel;
    private bool _neutralTurn;

    public bool IsTurretTurnWaiting()
    {
        return m_turret_turn_waiting;
    }

    protected override void InitializeOnInstantiated()
    {
        // VehicleBehavior is required. Movement, turret, weapon lookups and forces all go through
        // it, and every later step assumes it is present.
        _behavior = GetComponent<VehicleBehavior>();

        // Registers the five battle callbacks once per instance. OnBeHit, OnBeKilled and
        // OnKilledVoice drive voices, recoil and dismounting.
        GetBattleBrain().AddHitTargetListener(OnHitTarget);
        GetBattleBrain().AddKilledTargetListener(OnKilledTarget);
        GetBattleBrain().AddBeHitListener(OnBeHit);
        GetBattleBrain().AddBeKilledListener(OnBeKilled);
        GetBattleBrain().AddKilledVoiceListener(OnKilledVoice);

        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        // With updatePosition, updateRotation and updateUpAxis off, the NavMeshAgent no longer
        // moves or rotates the transform itself. Movement stays with VehicleBehavior.Move.
        agent.updatePosition = false;
        agent.updateRotation = false;
        agent.updateUpAxis = false;

        // Attaches the fx listener. GetFxListener later casts it to VehicleFxController.
        _fxListener = FxListenerBase<VehicleFxController, VehicleBrain>.AddComponent(gameObject, this);
    }

    /// <summary>
    /// Runs once. SetEntity must be called before Start, or no sound switch is set. The asset name
    /// must be at least seven characters long, since Substring(0, 7) throws on anything shorter.
    /// </summary>
    void Start()
    {
        // サウンドロード
        if(_vehicleEntity != null)
        {
            // Adds Wwise's AkGameObj only if the object lacks one, so the object is registered
            // before SetSwitch targets it.
            if (gameObject.GetComponent<AkGameObj>() == null)
            {
                gameObject.AddComponent<AkGameObj>();
            }
            string work = _vehicleEntity.MasterData.AssetName.Substring(0, 7);
            AkSoundEngine.SetSwitch("VehiclesType", work, gameObject);
        }
    }

    /// <summary>
    /// Saves position in LateUpdate so the values reflect this frame's movement. The save is
    /// skipped while user control is locked or after StopUpdateLastPosition.
    /// </summary>
    void LateUpdate()
    {
        if(_vehicleEntity != null)
        {
            if(!GameManager.Instance.IsUserControlLocked)
            {
                if (!_stopUpdateLastPosition)
                {
                    UpdateLastPosition();
                }
            }
        }
    }

    /// <summary>
    /// Copies the current scene name, world position and Euler rotation into the entity. A direct
    /// call needs _vehicleEntity to be set, or it throws.
    /// </summary>
    public void UpdateLastPosition()
    {
        _vehicleEntity.LastSceneName = MapJumpManager.Instance.CurrentSceneName;
        _vehicleEntity.LastPosition = transform.position;
        _vehicleEntity.LastRotation = transform.rotation.eulerAngles;
    }

    public void StopUpdateLastPosition()
    {
        _stopUpdateLastPosition = true;
    }

    public VehicleEntity GetEntity()
    {
        return _vehicleEntity;
    }

    public override ICharacterEntity Entity => GetEntity();
    /// <summary>
    /// The effect id for the body comes from the vehicle master's broken-effect id, so an entity
    /// must be set before this is read.
    /// </summary>
    public override string BodyEffectId => GetEntity().MasterData.BrokenEffectId;
    
    /// <summary>
    /// Each call also adds a VehicleBattleAi component, so a second call leaves two on the object.
    /// </summary>
    public void SetEntity(VehicleEntity entity)
    {
        _vehicleEntity = entity;
        gameObject.AddComponent<VehicleBattleAi>();
    }

    /// <summary>
    /// Dismount sequence. The driver leaves the vehicle, their HumanBattleBrain takes over this
    /// vehicle's battle brain state, and if BattleManager has the vehicle registered, that
    /// registration moves to the human. A driver must exist. Returns the driver's brain so callers
    /// can continue with it.
    /// </summary>
    public HumanBrain VehicleToHuman()
    {
        HumanEntity driverEntity = _vehicleEntity.GetDriver();
        driverEntity.OutVehicle();

        HumanBrain humanBrain = GameManager.Instance.FindHumanGameObject(driverEntity);
        HumanBattleBrain humanBattleBrain = humanBrain.GetComponent<HumanBattleBrain>();
        humanBattleBrain.TakeOver(GetBattleBrain());

        if (BattleManager.Instance.IsRegistered(GetBattleBrain()))
        {
            BattleManager.Instance.Transfer(GetBattleBrain(), humanBattleBrain);
        }
        
        return humanBrain;
    }

    protected override void OnReceiveSelectionInfoAsActorInFree(SelectionInfo info)
    {
        base.OnReceiveSelectionInfoAsActorInFree(info);
    }

    /// <summary>
    /// Looks up the driver's HumanBrain through GameManager. A null driver entity is passed
    /// straight to the lookup.
    /// </summary>
    private HumanBrain GetDriverBrain()
    {
        HumanEntity driverEntity = _vehicleEntity.GetDriver();

        return GameManager.Instance.FindHumanGameObject(driverEntity);
    }

    /// <summary>
    /// One-shot helper that lets the driver step out, perform a human action and climb back in,
    /// with camera handling around it. Request builds a fresh instance for each action.
    /// </summary>
    class DriverAction
    {
        public  HumanBrain              _humanBrain = null;
        public  HumanBattleBrain        _humanBattleBrain = null;
        public  HumanBehavior           _humanBehavior = null;
        private VehicleBrain            _vehicleBrain = null;
        private VehicleBattleBrain      _vehicleBattleBrain = null;
        private IEnumerator             _action = null;
        private float                   _endDelay = DEFAULT_END_DELAY;

        private const float DEFAULT_END_DELAY = 1.0f;

        /// <summary>
        /// The vehicle is dismounted while this object is being filled in, before any frame passes.
        /// endDelay defaults to 1 s; item and several skill calls pass 1.5 s.
        /// </summary>
        public static IEnumerator Request(VehicleBrain vehicleBrain, BattleBrainBase vehicleBattleBrain, IEnumerator action, float endDelay = DEFAULT_END_DELAY)
        {
            DriverAction driverAction = new DriverAction();
            driverAction._vehicleBrain          = vehicleBrain;
            driverAction._vehicleBattleBrain    = (VehicleBattleBrain)vehicleBattleBrain;
            driverAction._action                = action;
            driverAction._endDelay              = endDelay;
            driverAction._humanBrain            = vehicleBrain.VehicleToHuman();
            driverAction._humanBattleBrain      = driverAction._humanBrain.GetComponent<HumanBattleBrain>();
            driverAction._humanBehavior         = driverAction._humanBrain.GetComponent<HumanBehavior>();

            bool done = false;
            // Starts the sequence through the project's Async helper. The callback flips done, and
            // the caller's coroutine is held until then, so BattleActionSequence does not continue
            // before the driver finishes.
            driverAction.DriverActionSequence().Async(true, () => done = true);
            
            yield return new WaitUntil(() => done);
        }

        private IEnumerator DriverActionSequence()
        {
            // Marks the human as acting on the vehicle's behalf for the whole sequence; it is
            // cleared as the last step.
            _humanBattleBrain.TemporaryActing = true;

            yield return WaitReadyToAction();

            BattleBrainBase target = _humanBattleBrain.GetTarget();
            // Uses lock-on only when the human's target is a third party. If the target is null,
            // the human itself or its own vehicle, the camera free-looks on the human instead.
            if (target != null && target != _humanBattleBrain && target != _vehicleBattleBrain)
            {
                CamController.Instance.ActivateLockOnCamera(_humanBattleBrain, target, false);
            }
            else
            {
                CamController.Instance.ActivateFreeLookCamera(_humanBrain, null, false);
            }
            yield return Action(_action);
            yield return End();

            _humanBattleBrain.TemporaryActing = false;
        }

        /// <summary>
        /// Waits three frames after dismount, then until the human is ready or dead, so a dead
        /// driver never blocks the turn.
        /// </summary>
        private IEnumerator WaitReadyToAction()
        {
            for (int i = 0; i < 3; i++)
            {
                yield return null;
            }

            yield return new WaitUntil(() => _humanBattleBrain.IsDead || _humanBrain.IsReadyToAction());
        }

        /// <summary>
        /// A dead driver skips the action entirely. StopMoving runs in both cases so the human is
        /// left standing still.
        /// </summary>
        private IEnumerator Action(IEnumerator action)
        {
            if(!_humanBattleBrain.IsDead)
            {
                yield return action;
            }
            _humanBrain.Movement.StopMoving();
        }

        /// <summary>
        /// Restores the camera 1.5 s after remounting. It does nothing if the camera no longer
        /// follows the human. It keeps lock-on, now from the vehicle, only in LOCKON mode with a
        /// live target; otherwise it free-looks on the vehicle.
        /// </summary>
        private IEnumerator ReturnCamera(BattleBrainBase target)
        {
            yield return new WaitForSeconds(1.5f);
            // アクション終了／もうカメラが移っていたら何もしない
            if (CamController.Instance.Following == _humanBrain.transform)
            {
                if(CamController.Instance.GetCamMode() == CamController.CamMode.LOCKON && target != null && !target.IsDead)
                {
                    CamController.Instance.ActivateLockOnCamera(_vehicleBattleBrain, target, false);

                }
                else
                {
                    CamController.Instance.ActivateFreeLookCamera(_vehicleBrain, null, false);
                }
            }
        }

        private IEnumerator End()
        {
            // Realtime wait, so the pause is not stretched or skipped by time scale.
            yield return new WaitForSecondsRealtime(_endDelay);

            // Remounts only if both the driver and the vehicle survived. Otherwise the human stays
            // on foot and the camera is left alone.
            if (!_humanBattleBrain.IsDead && !_vehicleBattleBrain.IsDead)
            {
                // The human's target is captured before HumanToVehicle and passed to ReturnCamera,
                // which runs on the human's MonoBehaviour.
                _humanBrain.StartCoroutine(ReturnCamera(_humanBattleBrain.GetTarget()));
                _humanBrain.HumanToVehicle();

                BattleBrainBase target = _vehicleBattleBrain.GetTarget();
                // After remounting, a vehicle target that is missing, dead or not an enemy is
                // replaced with the nearest enemy.
                if (target == null || target.IsDead || !(target is EnemyBattleBrain))
                {
                    _vehicleBrain.ChangeOtherTarget();
                }
            }
        }
    }

    /// <summary>
    /// One battle turn for the vehicle. The turn is cancelled if the battle brain asks for it, the
    /// party is running away, or there is no driver. A cancelled turn just waits 1 s. Otherwise the
    /// action comes from the reserved slot first, then the AI delegate, then the action menu, and
    /// is dispatched by ActionType. The target is tidied up at the end.
    /// </summary>
    protected override IEnumerator BattleActionSequence(BattleBrainBase battleBrain, SelectionInfo reservedActionInfo)
    {
        bool isCancel = battleBrain.IsCancelBattleActionSequence() || BattleManager.Runaway;

        HumanEntity driverEntity = _vehicleEntity.GetDriver();
        if (driverEntity != null)
        {
            // Each turn taken with a driver aboard adds one to the driver's likeability counter,
            // cancelled or not.
            driverEntity.AddLikeabilityUpCount();
        }
        else
        {
            isCancel = true;
        }

        // コマンドを決める
        SelectionInfo actionInfo = null;
        if (!isCancel)
        {
            // スロット実行なら、ここで決定したことにする
            if (reservedActionInfo != null)
            {
                actionInfo = reservedActionInfo;
            }
            else if (BattleManager.Runaway)
            {
                actionInfo = null;
            }
            else
            {
                // 行動内容決定
                SelectionInfo selection = BattleAi?.Invoke(this, GetBattleBrain(), _lastActionInfo);
                if (null == selection)
                {
                    // ActionMenu is a single shared instance, so a menu already open for another
                    // actor is waited out before this one opens it.
                    if (ActionMenu.Instance.IsOpened)
                    {
                        yield return new WaitWhile(() => ActionMenu.Instance.IsOpened);
                    }

                    // ツッコミセリフ
                    PlayDamagedConditionVoice();

                    // The menu hands back its choice through the callback; the coroutine yields
                    // until it does.
                    yield return CallActionMenuInBattle(_vehicleEntity.GetDriver(), result => selection = result);
                }

                actionInfo = selection;
            }
        }
        // Saved even when null, so the AI sees a cancelled turn as having no previous action.
        _lastActionInfo = actionInfo;

        if (isCancel)
        {
            // ちょっと待つ
            yield return new WaitForSeconds(1.0f);
        }
        else if(actionInfo != null)
        {
            // 各コマンドで動かす
            if (actionInfo.changeBoarding)
            {
                actionInfo.changeBoarding = false;
                VehicleToHuman().ReserveAction(actionInfo, true);
            }
            else
            {
                // In war, an emergency call goes out to the current live enemy target before this
                // action's target replaces it.
                if (BattleManager.IsInWar)
                {
                    BattleBrainBase targetBattleBrain = GetBattleBrain().GetTarget();
                    if (targetBattleBrain != null && !targetBattleBrain.IsDead)
                    {
                        if (targetBattleBrain is EnemyBattleBrain)
                        {
                            GetBattleBrain().EmergencyCall((EnemyBattleBrain)targetBattleBrain);
                        }
                    }
                }

                // decidedTargets must have at least one entry. Its first entry becomes the
                // vehicle's battle target for every action type below.
                GetBattleBrain().SetTarget(actionInfo.decidedTargets[0].BattleBrain);


                // Blocks until every equipped weapon's effect is loaded, so Fire never starts an
                // effect that is still loading. FindWeaponBehavior must find a behavior for each
                // weapon.
                foreach (ItemVehicleWeaponEntity weapon in GetEntity().GetAllWeapons(true, false))
                {
                    VehicleWeaponBehavior behaviour = _behavior.FindWeaponBehavior(weapon);
                    if (!behaviour.IsEffectLoaded())
                    {
                        // エフェクトをロードし終わるまで待つ
                        yield return behaviour.WaitForEffectLoaded();
                    }

                }

                // data1 is cast per action type, so it must hold the matching entity class. Action
                // types not listed do nothing.
                switch (actionInfo.actionType)
                {
                case ActionType.VEHICLE_ATTACK:
                    yield return AttackCoroutine(actionInfo, (ItemVehicleWeaponEntity)actionInfo.data1);
                    break;
                case ActionType.SKILL:
                    yield return SkillSwitch(actionInfo);
                    break;
                case ActionType.GUARD:
                    yield return Guard();
                    break;
                case ActionType.VEHICLE_TRAIT:
                    yield return Trait(actionInfo, (ItemVehicleTraitChipEntity)actionInfo.data1);
                    break;
                case ActionType.ITEM:
                    yield return Item(actionInfo, (ItemHumanOtherEntity)actionInfo.data1);
                    break;
                case ActionType.ATTACK:
                    // Human-weapon attacks are built on the driver's brain and run through
                    // DriverAction, which handles dismount and remount.
                    yield return DriverAction.Request(this, GetBattleBrain(), GetDriverBrain().Attack(actionInfo, (ItemHumanWeaponEntity)actionInfo.data1, new AttackRangeParam(((ItemHumanWeaponEntity)actionInfo.data1).MasterData)));
                    break;
                }
            }
        }

        // 不正ケアなど
        if (_vehicleEntity.GetDriver() == null || _vehicleEntity.GetDriver().Hp == 0)
        {
            GetBattleBrain().SetTarget(null);
        }
        else if (actionInfo != null && !actionInfo.changeBoarding && GetBattleBrain().IsInBattle())
        {
            BattleBrainBase targetBattleBrain = GetBattleBrain().GetTarget();
            if (targetBattleBrain.IsDead || !(targetBattleBrain is EnemyBattleBrain) || (targetBattleBrain is EnemyBattleBrain && ((EnemyBattleBrain)targetBattleBrain).GetEntity().MasterData.NeverBattle))
            {
                ChangeOtherTarget();
            }
        }
    }

    /// <summary>
    /// Fires one weapon without waiting. It returns the fx access key, or null when the weapon
    /// cannot shoot. In that case fireFinished is invoked at once so counting callers still reach
    /// their total.
    /// </summary>
    private string Attack(SelectionInfo actionInfo, ItemVehicleWeaponEntity weapon, IReadOnlyList<ReferenceHelper> targetsOverride = null, UnityAction fireFinished = null)
    {
        if (!weapon.IsShotPossible())
        {
            fireFinished?.Invoke();
            return null;
        }

        // An explicit target list, for example per-weapon range targets, replaces the menu's
        // decided targets.
        IReadOnlyList<ReferenceHelper> targets = targetsOverride ?? actionInfo.decidedTargets;

        VehicleWeaponBehavior weaponBehavior = _behavior.FindWeaponBehavior(weapon);

        return Fire(actionInfo, weaponBehavior, targets, fireFinished);
    }

    /// <summary>
    /// Fires every listed weapon one after another at the selected target, each with its own range
    /// targets, then waits for all of them to finish releasing. For example, with three weapons
    /// where one cannot shoot, that one's callback fires immediately and the wait ends after the
    /// other two release. An empty list ends at once.
    /// </summary>
    private IEnumerator RashAttack(SelectionInfo actionInfo, List<ItemVehicleWeaponEntity> list)
    {
        // Aims once for the whole volley: a neutral wait pose for several weapons, a direct aim
        // for one.
        yield return AimTargetWeapons(list);

        // Counts the weapons whose bullets are fully released. Each Attack call increments it from
        // the fx callback, or immediately when that weapon cannot shoot.
        int fireFinished = 0;
        ReferenceHelper mainTarget = actionInfo.selectTarget;

        for (int i = 0; i < list.Count; i++)
        {
            ItemVehicleWeaponEntity weapon = list[i];

            MmItemVehicleWeapon.Param weaponMasterData = weapon.MasterData;

            List<ReferenceHelper> overrideTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), mainTarget, weaponMasterData.RangeShapeType, weaponMasterData.RangeSize, weaponMasterData.RangeDistance);

            if (!overrideTargets.Contains(mainTarget)) // 必ず狙い先が実効範囲に入っている想定：なぜなら弾が就くから。
            {
                overrideTargets.Add(mainTarget);
            }

            // パーツブレイク、パーツ回収率減少
            yield return GetBattleBrain().ActSpecialBuffStart(actionInfo, weapon.MasterData.AttackTypeID);

            // The access key is discarded and nothing is awaited here, so the next weapon starts
            // after only the short random gap and shots overlap.
            Attack(actionInfo, weapon, overrideTargets, () => fireFinished++);
            GetBattleBrain().ActSpecialPlayActVoice(actionInfo);

            // A random 0.15 to 0.3 s pause between weapons in the volley.
            yield return new WaitForSeconds(Rnd.Range(0.15f, 0.3f));
        }

        yield return new WaitUntil(() => list.Count == fireFinished);
        // Returns the turret to its default state only after every weapon is done.
        _behavior.SetTurret(null);
    }

    /// <summary>
    /// Aims, starts special buffs and fires one weapon, then waits for its bullets to complete. A
    /// weapon that cannot shoot, or an empty target list, skips everything but the final frame
    /// yield. aimTarget false lets follow-up shots skip re-aiming.
    /// </summary>
    private IEnumerator AttackCoroutine(SelectionInfo actionInfo, ItemVehicleWeaponEntity weapon, IReadOnlyList<ReferenceHelper> targetsOverride = null, bool aimTarget = true)
    {
        if (weapon.IsShotPossible())
        {
            IReadOnlyList<ReferenceHelper> targets = targetsOverride ?? actionInfo.decidedTargets;
            if (targets.Count > 0)
            {
                VehicleWeaponBehavior weaponBehavior = _behavior.FindWeaponBehavior(weapon);
                // The entity is taken from the weapon behavior, and that entity is what the turret
                // aims with.
                ItemVehicleWeaponEntity weaponEntity = weaponBehavior.GetEntity();

                if (aimTarget)
                {
                    yield return AimTarget(weaponEntity);
                }

                // パーツブレイク、パーツ回収率減少
                yield return GetBattleBrain().ActSpecialBuffStart(actionInfo, weapon.MasterData.AttackTypeID);

                yield return Fire(actionInfo, weaponBehavior, targets);
            }
        }

        yield return null;
    }

    private IEnumerator Guard()
    {
        // Adds the BF_GUARD_PG buff with 2 as the buff's second argument.
        yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create("BF_GUARD_PG", 2));
    }

    /// <summary>
    /// Uses a consumable. An in-car item plays its effect on every decided target, applies its
    /// calculation only to living ones, and is then removed when remove is true. An in-car item
    /// with an empty EffectId does nothing and is not removed. Any other item is handed to the
    /// driver on foot with a 1.5 s end delay.
    /// </summary>
    private IEnumerator Item(SelectionInfo actionInfo, ItemHumanOtherEntity item, bool remove = true)
    {
        if(item.MasterData.IsInCar())
        {
            // 車内で使えるアイテム
            if (item.MasterData.EffectId != "")
            {
                // The effect is loaded once before the loop, so every target plays an
                // already-loaded effect.
                yield return GetFxListener().LoadEffect(item.MasterData.EffectId);

                foreach(ReferenceHelper target in actionInfo.decidedTargets)
                {
                    GetFxListener().EffectPlay(target, item.MasterData.EffectId);

                    if (target.IsAlive)
                    {
                        BattleCalculator.Calculate(GetBattleBrain(), target.BattleBrain, actionInfo, item).Apply();
                    }
                }

                if(remove)
                {
                    GameManager.Instance.RemoveItemFromInventory(item);
                }
            }
        }
        else
        {
            // 車外で使えるアイテムは処理を人間に委譲
            yield return DriverAction.Request(this, GetBattleBrain(), GetDriverBrain().Item(new SelectionInfo[] { actionInfo }, new ItemHumanOtherEntity[]{item}, new AttackRangeParam(item.MasterData), true), 1.5f);
        }
    }

    /// <summary>
    /// Waits frame by frame while the turret is still turning. Without a target it returns at once
    /// and the waiting flag stays false.
    /// </summary>
    private IEnumerator TurretToWait()
    {
        if (GetBattleBrain().GetTarget() != null)
        {
            m_turret_turn_waiting = true;

            // 砲塔をターゲットに向ける(ここでは発光、発射はしない)
            while (_behavior.IsTurretTurn())
            {
                yield return null;
            }

            m_turret_turn_waiting = false;

        }
    }

    /// <summary>
    /// A null weapon sets the turret's neutral wait pose instead of aiming a specific weapon. In
    /// both cases it then waits for the turn to finish.
    /// </summary>
    private IEnumerator AimTarget(ItemVehicleWeaponEntity weapon)
    {
        _behavior.SetTurret(weapon);

        if (weapon == null)
        {
            _behavior.SetTurretWait();
        }

        yield return TurretToWait();
    }

    /// <summary>
    /// Several weapons aim as a group with the null wait pose, one weapon aims itself, and an empty
    /// list does no aiming.
    /// </summary>
    private IEnumerator AimTargetWeapons(List<ItemVehicleWeaponEntity> list)
    {
        if (list.Count > 1)
        {
            yield return AimTarget(null);
        }
        else if (list.Count == 1)
        {
            yield return AimTarget(list[0]);
        }
    }

    /// <summary>
    /// Pushes the vehicle backward along the turret direction by weapon type: CANNON 100000,
    /// MACHINE_GUN 20000, SE 30000. Other types get a force of 0. The weapon must be able to shoot.
    /// </summary>
    private void AddShotForce(ItemVehicleWeaponEntity weapon)
    {
        if (weapon.IsShotPossible())
        {
            float force = 0; ;
            switch (weapon.MasterData.Type)
            {
                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                    force = -100000;
                    break;
                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                    force = -20000;
                    break;
                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                    force = -30000;
                    break;
            }
            _behavior.AddForce(_behavior.GetTurretVector() * force);
        }
    }

    private void TurnStartUpdate()
    {
    }

    /// <summary>
    /// Core shot. It builds trait-chip-adjusted weapon data for this mount, spends one bullet,
    /// prepares damage calculation, registers the fx with targets, and starts bullet emission.
    /// Returns the key used to watch this shot.
    /// </summary>
    private string Fire(SelectionInfo actionInfo, VehicleWeaponBehavior weapon, IReadOnlyList<ReferenceHelper> targets, UnityAction allBulletsReleased)
    {
        ItemVehicleWeaponEntity weaponEntity = weapon.GetEntity();

        // 弾を使わないとダメ
        MmItemVehicleWeapon.Param weaponMasterData = weaponEntity.MasterData.CloneForTraitChipEffect(_vehicleEntity.GetAllTraitChip(true), _vehicleEntity.GetEquippingMountIndex(weaponEntity));
        // The bullet is spent before the effect is prepared, so each call consumes ammo even if
        // the fx later does little.
        weaponEntity.UseBullet();

        VehicleFxController fxController = GetComponent<VehicleFxController>();
        GetBattleBrain().PrepareCalculate(weapon);

        MmBattleEffect.Param explosionEffectParam = MasterManager.Instance.BattleEffects.Find(weaponMasterData.AttackEffectId);
        // The last flag is true only for the weapon whose ItemId is VWID_C_SPINNING_DRILL.
        string accessKey = fxController.PrepareFxInfo(explosionEffectParam, new AttackRangeParam(weaponMasterData), weapon.gameObject, actionInfo, targets, false, weaponMasterData.Interceptable, (weaponEntity.ItemId == "VWID_C_SPINNING_DRILL"));

        // The key is also stored on the weapon behavior so later code can find this weapon's
        // latest shot.
        weapon.LastFxAccessKey = accessKey;
        fxController.Bullet(accessKey, allBulletsReleased);

        return accessKey;
    }

    /// <summary>
    /// Public entry; the intercept runs as a coroutine on this vehicle.
    /// </summary>
    public void Intercept(FX_BulletBehaviourBase targetBullet, ItemVehicleWeaponEntity weapon)
    {
        StartCoroutine(InterceptCoroutine(targetBullet, weapon));
    }

    // 弾インターセプト
    private IEnumerator InterceptCoroutine(FX_BulletBehaviourBase targetBullet, ItemVehicleWeaponEntity weapon)
    {
        // The bullet can be destroyed and the weapon can run dry at any wait, so both are checked
        // here, after the effect loads, each frame of the wait, and once more before firing.
        if (targetBullet == null || !weapon.IsShotPossible())
        {
            yield break;
        }

        // ターゲットが遠いと届かないのは、Mu2Rのルールに似せている
        float initialMagnitude = (targetBullet.transform.position - transform.position).magnitude;

        // The starting distance measured just above is taken before any loading, so the threshold
        // below is relative to where the bullet was at the call.
        VehicleWeaponBehavior weaponBehavior = _behavior.FindWeaponBehavior(weapon);

        MmBattleEffect.Param effectParam = MasterManager.Instance.BattleEffects.Find(weapon.MasterData.AttackEffectId);
        ReferenceHelper target = ReferenceHelper.Get(targetBullet.gameObject, false, false);
        ReferenceHelper[] targets = new ReferenceHelper[] { target };

        // The attack range covers just the bullet as the single target.
        AttackRangeParam attackRangeParam = new AttackRangeParam(new ElementaryRangeParam(true, 0));
        string key = GetFxListener().PrepareFxInfo(effectParam, attackRangeParam, weaponBehavior.gameObject, null, targets, false, false, false);
        yield return GetFxListener().LoadEffect(effectParam.FxId);

        if (targetBullet == null || !weapon.IsShotPossible())
        {
            yield break;
        }

        // 閾値より近づいたら
        float thresholdMagnitude = initialMagnitude * 0.6f;
        // Fires when the bullet has closed to 60% of its starting distance. For example, from 50
        // units away, the shot goes out at 30 units or less. The wait also ends early if the
        // bullet is gone or the weapon cannot shoot.
        yield return new WaitUntil(() =>
        {
            if (targetBullet == null || !weapon.IsShotPossible())
            {
                return true;
            }
            return (targetBullet.transform.position - transform.position).magnitude <= thresholdMagnitude;
        });

        // 再確認
        if (targetBullet != null && weapon.IsShotPossible())
        {
            // Emits the interceptor for the prepared key at the bullet's reference.
            GetFxListener().EmitIntercepter(key, target);
        }
    }

    // 乗員がしゃべる
    public override void PlayBattleVoice(string name)
    {
        // Speaks only when there is a driver whose human battle brain is alive. Any exception from
        // the lookup or the posting is swallowed, so a missing human object just means silence.
        HumanEntity driverEntity = _vehicleEntity.GetDriver();
        if (driverEntity != null)
        {
            try
            {
                HumanBrain humanBrain = GameManager.Instance.FindHumanGameObject(driverEntity);
                if (!humanBrain.GetComponent<HumanBattleBrain>().IsDead)
                {
                    AkSoundEngine.SetSwitch("Humans", GetEntity().GetDriver().PcId, _driverVoice);
                    AkSoundEngine.PostEvent(name, _driverVoice);
                }
            }
            catch (Exception)
            {

            }
        }
    }

    // 弾が撃てない状態でのツッコミセリフ
    public void PlayDamagedConditionVoice()
    {
        // A dead vehicle says nothing. Otherwise part damage takes priority over HP: a
        // large-broken part gives the L line, any other non-normal condition the normal line, and
        // only a vehicle with all parts normal falls through to the HP check.
        if(GetBattleBrain().IsDead)
        {
            return;
        }

        string name;

        BrokenVehiclePartUtils.DamagedCondition maximumDamagedCondition = _vehicleEntity.RequestMaximumDamagedCondition();
        
        // なんだこの戦車！いま戦車砲つかえねぇじゃねぇか!!
        name = maximumDamagedCondition == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN
            ? HumanBrain.Voice.V_part_anxiety_L
            : maximumDamagedCondition != BrokenVehiclePartUtils.DamagedCondition.NORMAL
            ? HumanBrain.Voice.V_part_anxiety
            : null
            ;

        if (name != null)
        {
            PlayBattleVoice(name);
            return;
        }

        name = null;
        // Integer HP percentage, with a zero HpMax divided by 1 instead. For example, 45 of 300
        // gives 15, below 20, so the L line plays; 120 of 300 gives 40, the normal line; 150 of
        // 300 gives 50, no line.
        int hpTmp = GetBattleBrain().Hp * 100 / (GetBattleBrain().HpMax > 0 ? GetBattleBrain().HpMax : 1 );

        if(hpTmp < 20)
        {
            name = HumanBrain.Voice.V_part_low_sp_L;
        }
        else if(hpTmp< 50)
        {
            name = HumanBrain.Voice.V_part_low_sp;
        }

        // 体力が残ってない
        if (name != null)
        {
            PlayBattleVoice(name);
            return;
        }
    }

    /// <summary>
    /// Fires and waits. It starts the shot with no release callback and plays the act voice. If a
    /// part-damage roll is pending, it waits until every bullet is emitted, applies that damage and
    /// clears it, then waits until all bullets complete.
    /// </summary>
    private IEnumerator Fire(SelectionInfo actionInfo, VehicleWeaponBehavior weapon, IReadOnlyList<ReferenceHelper> targets)
    {
        string accessKey = Fire(actionInfo, weapon, targets, null);

        GetBattleBrain().ActSpecialPlayActVoice(actionInfo);

        // 弾発射完了を待つために、弾発射完了を取得する。
        if (_weaponDamage > 0)
        {
            // The damage waits for emission so the part breaks after the shot leaves, not before.
            yield return new WaitWhile(() => !GetFxListener().IsAllBulletEmitted(accessKey));
            AddWeaponDamage(_weaponDamageEntity, _weaponDamage);
            _weaponDamage = 0;
        }
        yield return GetFxListener().ObserveAllBulletsCompleted(accessKey);
    }

    private void UpdateBuffs()
    {
    }

    /// <summary>
    /// Rash weapons come from slots 0 up to Params[0] truncated, so Params[0] = 3.7 scans slots 0,
    /// 1 and 2. Empty slots, non-attack weapons, large-broken parts and weapons out of ammo (unless
    /// ammo is infinite) are skipped.
    /// </summary>
    public static List<ItemVehicleWeaponEntity> PickRashWeapons(VehicleEntity vehicleEntity, ItemVehicleTraitChipEntity traitChipEntity)
    {
        List<ItemVehicleWeaponEntity> rashWeapons = new List<ItemVehicleWeaponEntity>();

        float count = traitChipEntity.MasterData.Params[0];

        for (int slotIndex = 0; slotIndex < (int)count; slotIndex++)
        {
            ItemVehicleWeaponEntity weapon = vehicleEntity.GetWeapon(slotIndex);
            if (weapon == null || string.IsNullOrEmpty(weapon.ItemId))
            {
                continue;
            }

            if(!weapon.IsAttackWeapon())
            {
                continue;
            }

            if(BrokenVehiclePartUtils.GetDamagedCondition(weapon) == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
            {
                continue;
            }

            bool hasToBequip = weapon.IsBulletInfinity || weapon.BulletCount > 0;
            if (!hasToBequip)
            {
                continue;
            }

            if (weapon.IsAttackWeapon())
            {
                rashWeapons.Add(weapon);
            }
        }
        return rashWeapons;
    }

    // 攻撃型
    public static List<ItemVehicleWeaponEntity> PickCVSRashWeapons(VehicleEntity vehicleEntity, ItemVehicleTraitChipEntity traitChipEntity)
    {
        // Maps the chip's rash process type to one weapon type; any other process type throws
        // InvalidProgramException. Unlike PickRashWeapons, it scans all weapons from GetAllWeapons
        // instead of a slot count, then applies the same filters.
        MmItemVehicleWeapon.VehicleWeaponType rashWeaponType;
        if (traitChipEntity.MasterData.ProcessType == ProcessType.CANNON_RASH)
        {
            rashWeaponType = MmItemVehicleWeapon.VehicleWeaponType.CANNON;
        }
        else if (traitChipEntity.MasterData.ProcessType == ProcessType.VULCAN_RASH)
        {
            rashWeaponType = MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN;
        }
        else if (traitChipEntity.MasterData.ProcessType == ProcessType.SE_RASH)
        {
            rashWeaponType = MmItemVehicleWeapon.VehicleWeaponType.SE;
        }
        else
        {
            throw new InvalidProgramException(string.Format("Not supported. ProcessType={0}", traitChipEntity.MasterData.ProcessType));
        }

        // 攻撃用パーツ取得
        List<ItemVehicleWeaponEntity> attackWeapons = vehicleEntity.GetAllWeapons(false, false);
        List<ItemVehicleWeaponEntity> rashWeapons = new List<ItemVehicleWeaponEntity>();

        for (int i = 0; i < attackWeapons.Count; i++)
        {
            ItemVehicleWeaponEntity weapon = attackWeapons[i];
            if (weapon.MasterData.Type != rashWeaponType)
            {
                continue;
            }

            if (!weapon.IsAttackWeapon())
            {
                continue;
            }

            if (BrokenVehiclePartUtils.GetDamagedCondition(weapon) == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
            {
                continue;
            }

            bool hasToBequip = weapon.IsBulletInfinity || weapon.BulletCount > 0;
            if (!hasToBequip)
            {
                continue;
            }

            rashWeapons.Add(weapon);
        }

        return rashWeapons;
    }

    /// <summary>
    /// Runs a trait chip action. Params indexes 0 to 3 are read before the switch, so every chip
    /// reaching here needs four parameters. Their roles depend on the process type below. Process
    /// types not listed only yield a frame.
    /// </summary>
    private IEnumerator Trait(SelectionInfo actionInfo, ItemVehicleTraitChipEntity item)
    {
        float atkIndex = item.MasterData.Params[0];
        float count = item.MasterData.Params[1];
        float param3 = item.MasterData.Params[2];
        float param4 = item.MasterData.Params[3];
        ItemVehicleWeaponEntity weapon;
        bool hason_check;

        switch (item.MasterData.ProcessType)
        {
            // ラッシュ
            case ProcessType.RASH:
                {
                    // ラッシュ可能な攻撃用パーツ取得
                    List<ItemVehicleWeaponEntity> rashWeapons = PickRashWeapons(_vehicleEntity, item); 

                    // RashAttack resets the turret itself, so this case has no reset of its own.
                    yield return RashAttack(actionInfo, rashWeapons);
                }
                break;
            case ProcessType.CANNON_RASH:       // 攻撃型 戦車砲ラッシュ
            case ProcessType.VULCAN_RASH:       // 攻撃型 バルカンラッシュ
            case ProcessType.SE_RASH:           // 攻撃型 特殊兵装ラッシュ
                {
                    // ラッシュ可能な攻撃用パーツ取得
                    List<ItemVehicleWeaponEntity> rashWeapons = PickCVSRashWeapons( _vehicleEntity, item);

                    yield return RashAttack(actionInfo, rashWeapons);
                }
                break;

            // 連続発射、波状攻撃、特殊技「ヘッドマウントディスプレイ」
            case ProcessType.RENZOKU_HASSYA:
            case ProcessType.HASON_RENZOKU:
            case ProcessType.HEADER:
                {
                    // 選択されたパーツから攻撃
                    weapon = _vehicleEntity.GetWeapon((int)atkIndex);
                    // Only HASON_RENZOKU rolls for part damage on each shot; RENZOKU_HASSYA and
                    // HEADER never do.
                    hason_check = (item.MasterData.ProcessType == ProcessType.HASON_RENZOKU);

                    int atkCount = (int)count;
                    // HEADER fires once, plus count more shots with a param3 percent chance.
                    // Rnd.Range(0, 100) gives 0 to 99, so param3 = 30 with count = 2 gives three
                    // shots 30% of the time and one otherwise. The other two types fire count
                    // shots.
                    if (item.MasterData.ProcessType == ProcessType.HEADER)
                    {
                        // 確率で+count追加発射
                        atkCount = 1;
                        if (param3 > Rnd.Range(0, 100))  
                        {
                            atkCount += (int)count;
                        }
                    }

                    if (weapon != null && !string.IsNullOrEmpty(weapon.ItemId) && weapon.IsShotPossible())
                    {
                        // Each step recomputes range targets around the first decided target and
                        // waits until the weapon is ready. Only the first step aims, and the loop
                        // stops early once the weapon can no longer shoot.
                        for (int step = 0; step < atkCount; step++)
                        {

                            // メインターゲット
                            ReferenceHelper target = actionInfo.decidedTargets[0];

                            MmItemVehicleWeapon.Param weaponMasterData = weapon.MasterData;
                            List<ReferenceHelper> hitTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), target, weaponMasterData.RangeShapeType, weaponMasterData.RangeSize, weaponMasterData.RangeDistance);

                            VehicleWeaponBehavior weaponBehavior = _behavior.FindWeaponBehavior(weapon);

                            while (!weaponBehavior.IsReadyToFire())
                            {
                                yield return null;
                            }

                            // 波状攻撃の追撃でダメージが加わる
                            if (hason_check && param3 > Rnd.Range(0, 100))
                            {
                                // Sets the pending part damage to param4 on this weapon; the Fire
                                // coroutine of the next AttackCoroutine applies it.
                                _weaponDamage = (int)param4;
                                _weaponDamageEntity = weapon;
                            }

                            yield return AttackCoroutine(actionInfo, weapon, hitTargets, step == 0);

                            if (!weapon.IsShotPossible())
                            {
                                break;
                            }
                        }
                    }

                    // Returns the turret to its default state after the burst.
                    _behavior.SetTurret(null);
                }
                break;

            // 攻撃型特殊技の一部
            case ProcessType.KOKETU: // 砲撃戦車「固定」
            case ProcessType.OVER_BLAST: // 爆撃戦車「オーバーブラスト」
            case ProcessType.KAISIN: // 重戦車「回心の一撃」
                {
                    // 選択されたパーツから攻撃
                    weapon = _vehicleEntity.GetWeapon((int)atkIndex);
                    // KOKETU and OVER_BLAST roll for part damage, while KAISIN does not.
                    hason_check = (item.MasterData.ProcessType == ProcessType.KAISIN) ? false:true;
                    if (weapon != null && !string.IsNullOrEmpty(weapon.ItemId) && weapon.IsShotPossible())
                    {
                        // These types first buff the next attack with count as the coefficient:
                        // critical for KOKETU and KAISIN, damage for OVER_BLAST. Then they make a
                        // single attack.
                        switch (item.MasterData.ProcessType)
                        {
                            case ProcessType.KOKETU: // 砲撃戦車「固定」
                            case ProcessType.KAISIN: // 重戦車「回心の一撃」
                                // 次の攻撃にバフ適用
                                BuffEntity criticalBuff = BuffEntity.Create("BF_CRT_X_PG", 0);
                                criticalBuff.CriticalCoef = count;
                                yield return GetBattleBrain().AddBuffAndEffect(criticalBuff);
                                break;
                            case ProcessType.OVER_BLAST: // 爆撃戦車「オーバーブラスト」
                                // 次の攻撃にバフ適用
                                BuffEntity damageBuff = BuffEntity.Create("BF_DAMAGE_X_PG", 0);
                                damageBuff.AttackDamageCoef = count;
                                yield return GetBattleBrain().AddBuffAndEffect(damageBuff);
                                break;
                        }
                        // 波状攻撃の追撃でダメージが加わる
                        if (hason_check && param3 > Rnd.Range(0, 100))
                        {
                            _weaponDamage = (int)param4;
                            _weaponDamageEntity = weapon;
                        }

                        yield return AttackCoroutine(actionInfo, weapon);

                        if (!weapon.IsShotPossible())
                        {
                            break;
                        }
                    }

                    _behavior.SetTurret(null);
                }
                break;
        }

        // Every path ends with a one-frame yield.
        yield return null;
    }

    /// <summary>
    /// Counts the use and loads the skill effect before dispatching on the skill id, so both happen
    /// even for ids with no case. data2 is cast per skill and must hold the matching entity class.
    /// </summary>
    private IEnumerator SkillSwitch(SelectionInfo actionInfo)
    {
        SkillEntity skill = (SkillEntity)actionInfo.data1;
        skill.IncreaseUsedCount();
        yield return LoadSkillEffect(skill);

        switch (skill.MasterData.Id)
        {
            case "SNIPE": // 射撃
                yield return Skill_SNIPE(actionInfo, skill, (ItemVehicleWeaponEntity)actionInfo.data2);
                break;

            case "BOLT_SPEED": // 戦車砲
                yield return Skill_BOLT_SPEED(actionInfo, skill, (ItemVehicleWeaponEntity)actionInfo.data2);
                break;

            case "FIRE_ALL": // 攻撃型特殊技「一斉射撃」
                yield return Skill_FIRE_ALL(actionInfo, skill);
                break;

            case "HAND_OF_REVENGE": // 攻撃型特殊技「HAND OF REVENGE」
            case "HAND_OF_REVENGE_FIRE": // 攻撃型特殊技「HAND OF REVENGE-フレイム-」
            case "HAND_OF_REVENGE_ICE": // 攻撃型特殊技「HAND OF REVENGE-フリーズ-」
            case "HAND_OF_REVENGE_THUNDER": // 攻撃型特殊技「HAND OF REVENGE-サンダー-」
            case "HAND_OF_REVENGE_SONIC": // 攻撃型特殊技「HAND OF REVENGE-ソニック-」
            case "HAND_OF_REVENGE_LASER": // 攻撃型特殊技「HAND OF REVENGE-レーザー-」
                yield return Skill_HAND_OF_REVENGE(actionInfo, skill);
                break;

            case "LOOSENS": // 攻撃型特殊技「固定解除」
                yield return Skill_LOOSENS(actionInfo, skill);
                break;

            case "MAINT_MAGIC": // 整備スキル「整備魔法」
                yield return Skill_MAINT_MAGIC(actionInfo, skill);
                break;

            case "MOBILE_STORM": // 攻撃型特殊技「モバイルストーム」
                yield return Skill_MOBILE_STORM(actionInfo, skill);
                break;

            case "BIZARRE_FOOD_BITES": // 援護型特殊技
                yield return Skill_BIZARRE_FOOD_BITES(actionInfo, skill, (ItemHumanOtherEntity)actionInfo.data2);
                break;

            case "FIRST_AID": // 「救命型特殊技「ファーストエイド」
                yield return Skill_FIRST_AID(actionInfo, skill);
                break;

            case "HEALING_DUTY": // 「救命型特殊技「癒しの務め」
                yield return Skill_HEALING_DUTY(actionInfo, skill);
                break;

            case "ROAR": // 「号令型特殊技「咆哮」
                yield return Skill_ROAR(actionInfo, skill);
                break;

            case "BABEL_BLAST": // 「援護型特殊技「バベルブラスト」
                yield return Skill_BABEL_BLAST(actionInfo, skill, (ItemVehicleWeaponEntity)actionInfo.data2);
                break;

            case "DUAL_GUN": // 「援護型特殊技「デュアルガン」
                yield return Skill_DUAL_GUN(actionInfo, skill);
                break;

            case "WILD_THROW": // 「援護型特殊技「ワイルドスロウ」
                yield return Skill_WILD_THROW(actionInfo, skill, (ItemHumanOtherEntity)actionInfo.data2);
                break;

            case "CHUG": // 「底力型特殊技「チャグリング」
                yield return Skill_CHUG(actionInfo, skill);
                break;

            case "DRIVE_TAUNT": // 「底力型特殊技「挑発ドライブ」
                yield return Skill_DRIVE_TAUNT(actionInfo, skill);
                break;

            case "BLIND_FIRE": // 「底力型特殊技「ブラインドファイア」
                yield return Skill_BLIND_FIRE(actionInfo, skill);
                break;

            case "PARTY_CARE": // 「援護型特殊技「パーティのほかに頼もしいのがついてるぜ！」
                yield return Skill_PARTY_CARE(actionInfo, skill, (ItemHumanOtherEntity)actionInfo.data2);
                break;

            case "RABID_GUARD": // 「回避型特殊技「猛犬ガード」
                yield return Skill_RABID_GUARD(actionInfo, skill);
                break;

            case "OVER_DRIP": // 「援護型特殊技「オーバードリップ」
                yield return Skill_OVER_DRIP(actionInfo, skill);
                break;

            case "GROUP_DOPING": // 「援護型特殊技「集団ドーピング」
                yield return Skill_GROUP_DOPING(actionInfo, skill, (ItemHumanOtherEntity)actionInfo.data2);
                break;

            case "BATTLEFIELD_AED": // 「援護型特殊技「戦場AED」
                yield return Skill_BATTLEFIELD_AED(actionInfo, skill);
                break;

            case "AID": // 「一般スキル「援助」
                yield return Skill_AID(actionInfo, skill);
                break;

            case "PLAY_DEAD": // 「判断力型スキル「死んだフリ」
                yield return Skill_PLAY_DEAD(actionInfo, skill);
                break;

            case "DAMAGED_REPAIR": // 「救命型特殊技「損傷復旧」
                yield return Skill_DAMAGED_REPAIR(actionInfo, skill);
                break;

            case "WRECK_REPAIR": // 「ハイセンス「廃棄代替」
                yield return Skill_WRECK_REPAIR(actionInfo, skill);
                break;

            case "ARMOR_SMITH": // 「行動型特殊技「装甲製造」
                yield return Skill_ARMOR_SMITH(actionInfo, skill, (ItemHumanOtherEntity)actionInfo.data2);
                break;

            case "SILENT_BOMBER": // 「援護型特殊技「静かな爆撃者」
                yield return Skill_SILENT_BOMBER(actionInfo, skill, (ItemHumanOtherEntity)actionInfo.data2);
                break;

            case "PURSUIT": // 「援護型特殊技「追撃」
                yield return Skill_PURSUIT(actionInfo, skill, (ItemVehicleWeaponEntity)actionInfo.data2);
                break;

            case "SKY_SPEAR": // 「手甲ペイン「空牙槍」
                yield return Skill_SKY_SPEAR(actionInfo, skill, (ItemVehicleWeaponEntity)actionInfo.data2);
                break;

            case "EARTH_RUMBLE": // 「ハイセンス「大地轟音」
                // EARTH_RUMBLE passes the index of the chosen human weapon within the driver's
                // weapons, not the weapon itself.
                yield return Skill_EARTH_RUMBLE(actionInfo, skill, _vehicleEntity.GetDriver().GetWeaponIndex((ItemHumanWeaponEntity)actionInfo.data2));
                break;
        }
    }

    // 射撃（クイックアサルト）
    private IEnumerator Skill_SNIPE(SelectionInfo actionInfo, SkillEntity skill, ItemVehicleWeaponEntity weapon)
    {
        // Applies the skill's self buff with the skill parameter before the effect and the single
        // attack.
        yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, null, null, null, null, skill.GetParameter()));
        yield return SkillEffectPlay(actionInfo, skill);

        // 攻撃
        yield return AttackCoroutine(actionInfo, weapon);
    }

    // 戦車砲（キャノンアサルト）
    private IEnumerator Skill_BOLT_SPEED(SelectionInfo actionInfo, SkillEntity skill, ItemVehicleWeaponEntity weapon)
    {
        yield return SkillEffectPlay(actionInfo, skill);

        // Two shots, with i counting 1 then 0. Only the first aims, and each waits for the weapon
        // to be ready.
        for (int i = 1; i >= 0; i--)
        {
            VehicleWeaponBehavior weaponBehavior = _behavior.FindWeaponBehavior(weapon);
            while (!weaponBehavior.IsReadyToFire())
            {
                yield return null;
            }

            yield return AttackCoroutine(actionInfo, weapon, null, i == 1);
        }
    }

    // 攻撃型特殊技「一斉射撃」
    private IEnumerator Skill_FIRE_ALL(SelectionInfo actionInfo, SkillEntity skill)
    {
        // Fires every attack weapon that can currently shoot, as one volley. RashAttack picks the
        // aim pose from how many were selected.
        List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(false, false);

        List<ItemVehicleWeaponEntity> selected = new List<ItemVehicleWeaponEntity>();

        for (int i = 0; i < weaponList.Count; i++)
        {
            ItemVehicleWeaponEntity weapon = weaponList[i];
            if(!weapon.IsAttackWeapon())
            {
                continue;
            }
            if(!weapon.IsShotPossible())
            {
                continue;
            }
            selected.Add(weapon);
        }

        yield return SkillEffectPlay(actionInfo, skill);
        yield return RashAttack(actionInfo, selected);
        _behavior.SetTurret(null);
    }


    // 攻撃型特殊技「HAND OF REVENGE -@-」
    private IEnumerator Skill_HAND_OF_REVENGE(SelectionInfo actionInfo, SkillEntity skill, BattleBrainBase Target = null)
    {
        // The Target parameter is not passed on; the driver's coroutine gets only the action and
        // the skill.
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_HAND_OF_REVENGE_XXX(actionInfo, skill));
    }

    // 攻撃型特殊技「固定解除」
    private IEnumerator Skill_LOOSENS(SelectionInfo actionInfo, SkillEntity skill)
    {
        // Like the other driver-side skills, the human coroutine is created on the driver's brain
        // and run by DriverAction with the default 1 s end delay.
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_LOOSENS(actionInfo, skill));
    }

    // 整備スキル「整備魔法」
    private IEnumerator Skill_MAINT_MAGIC(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_MAINT_MAGIC(actionInfo, skill));
    }


    // 攻撃型特殊技「モバイルストーム」
    private IEnumerator Skill_MOBILE_STORM(SelectionInfo actionInfo, SkillEntity skill)
    {
        // 発射前にタレットを初期方向にする。
        yield return AimTarget(null);

        // 派手な攻撃をRand回行う。
        List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(false, false);

        // Filled below with random picks that may repeat weapons.
        List<ItemVehicleWeaponEntity> weaponEntities = new List<ItemVehicleWeaponEntity>();

        // The skill parameter plus 0 or 1, since the integer Rnd.Range excludes 100's counterpart
        // here, the max of 2. A parameter of 3 gives 3 or 4 shots.
        int attackCount = skill.GetParameter() + Rnd.Range(0, 2);
        // Removes unusable weapons in place, walking backwards so removals do not shift the
        // indexes still to be checked.
        for (int i = weaponList.Count - 1; i >= 0; i--)
        {
            if (!weaponList[i].IsAttackWeapon() || !weaponList[i].IsShotPossible())
            {
                weaponList.RemoveAt(i);
            }
        }

        yield return SkillEffectPlay(actionInfo, skill);

        // With no usable weapon the attack is skipped, but the turret is still reset.
        if (weaponList.Count > 0)
        {
            for (int atkCnt = 0; atkCnt < attackCount; atkCnt++)
            {
                weaponEntities.Add(weaponList[Rnd.Range(0, weaponList.Count)]);
            }

            yield return RashAttack(actionInfo, weaponEntities);
        }
        _behavior.SetTurret(null);
    }

    // 援護型特殊技「ビザールフードバイツ」
    private IEnumerator Skill_BIZARRE_FOOD_BITES(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_BIZARRE_FOOD_BITES(actionInfo, skill, item));
    }


    // 「救命型特殊技「ファーストエイド」
    private IEnumerator Skill_FIRST_AID(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_FIRST_AID(actionInfo, skill));
    }

    // 「救命型特殊技「癒しの務め」
    private IEnumerator Skill_HEALING_DUTY(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_HEALING_DUTY(actionInfo, skill));
    }

    // 「号令型特殊技「咆哮」
    private IEnumerator Skill_ROAR(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_ROAR(actionInfo, skill));
    }

    // 「援護型特殊技「バベルブラスト」
    private IEnumerator Skill_BABEL_BLAST(SelectionInfo actionInfo, SkillEntity skill, ItemVehicleWeaponEntity weapon)
    {
        // The chance and damage of the part-damage roll come from the VCID_LION_AFFINITY__1 trait
        // chip's Params[2] and Params[3], not from the skill. A successful roll is applied by the
        // Fire coroutine of the following attack.
        yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, 0, skill.GetParameter()));
        yield return SkillEffectPlay(actionInfo, skill);
        // CoheWoundカラムは書かれていなさそうなので、決め打ちします。
        MmItemVehicleTraitChip.Param data = MasterManager.Instance.ItemVehicleTraitChips.Find("VCID_LION_AFFINITY__1");
        float param3 = data.Params[2];
        float param4 = data.Params[3];
        if (param3 > Rnd.Range(0, 100))
        {
            _weaponDamage = (int)param4;
            _weaponDamageEntity = weapon;
        }

        yield return AttackCoroutine(actionInfo, weapon);

    }

    // 「援護型特殊技「デュアルガン」
    private IEnumerator Skill_DUAL_GUN(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_DUAL_GUN(actionInfo, skill, true));
    }

    // 「援護型特殊技「ワイルドスロウ」
    private IEnumerator Skill_WILD_THROW(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
    {
        // Throwing skills pass a 1.5 s end delay, so the driver lingers longer before remounting.
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_WILD_THROW(actionInfo, skill, item, true), 1.5f);
    }


    // 「底力型特殊技「チャグリング」
    private IEnumerator Skill_CHUG(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_CHUG(actionInfo, skill, true), 1.5f);
    }

    // 「底力型特殊技「挑発ドライブ」
    private IEnumerator Skill_DRIVE_TAUNT(SelectionInfo actionInfo, SkillEntity skill)
    {
        // The skill parameter divided by 9 is converted by the battle brain and used as the buff's
        // second argument. The raw parameter is passed as well.
        int param1 = GetBattleBrain().SkillParameterToInt(skill.GetParameter() / 9f);
        yield return SkillEffectPlay(actionInfo, skill);
        yield return GetBattleBrain().AddBuffAndEffect(BuffEntity.Create(skill.MasterData.SelfBuff, param1, null, null, null, null, null, skill.GetParameter()));
    }

    // 「底力型特殊技「ブラインドファイア」
    private IEnumerator Skill_BLIND_FIRE(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_BLIND_FIRE(actionInfo, skill, true), 1.5f);
    }

    // 「援護型特殊技「パーティのほかに頼もしいのがついてるぜ！」
    private IEnumerator Skill_PARTY_CARE(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_PARTY_CARE(actionInfo, skill, item), 1.5f);
    }

    // 「回避型特殊技「猛犬ガード」
    private IEnumerator Skill_RABID_GUARD(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_RABID_GUARD(actionInfo, skill));
    }

    // 「援護型特殊技「オーバードリップ」
    private IEnumerator Skill_OVER_DRIP(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_OVER_DRIP(actionInfo, skill), 1.5f);
    }

    // 「援護型特殊技「集団ドーピング」
    private IEnumerator Skill_GROUP_DOPING(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_GROUP_DOPING(actionInfo, skill, item), 1.5f);
    }

    // 「援護型特殊技「戦場AED」
    private IEnumerator Skill_BATTLEFIELD_AED(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_BATTLEFIELD_AED(actionInfo, skill), 1.5f);
    }

    // 「一般スキル「集団援護」
    private IEnumerator Skill_AID(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_AID(actionInfo, skill));
    }

    // 「判断力型スキル「死んだふり」
    public IEnumerator Skill_PLAY_DEAD(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_PLAY_DEAD(actionInfo, skill), 1.5f);
    }

    // 「救命型特殊技「損害復旧」
    public IEnumerator Skill_DAMAGED_REPAIR(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_DAMAGED_REPAIR(actionInfo, skill), 1.5f);
    }

    // 「ハイセンス「廃車代替」
    public IEnumerator Skill_WRECK_REPAIR(SelectionInfo actionInfo, SkillEntity skill)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_WRECK_REPAIR(actionInfo, skill), 1.5f);
    }

    // 「行動型特殊技「装甲製造」
    public IEnumerator Skill_ARMOR_SMITH(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_ARMOR_SMITH(actionInfo, skill, item), 1.5f);
    }

    // 「援護型特殊技「静かな爆撃者」
    public IEnumerator Skill_SILENT_BOMBER(SelectionInfo actionInfo, SkillEntity skill, ItemHumanOtherEntity item)
    {
        yield return DriverAction.Request(                      this, GetBattleBrain(), GetDriverBrain().Skill_SILENT_BOMBER(actionInfo, skill, item));
    }

    // 「追撃」
    private IEnumerator Skill_PURSUIT(SelectionInfo actionInfo, SkillEntity skill, ItemVehicleWeaponEntity weapon)
    {

        yield return SkillEffectPlay(actionInfo, skill);

        // One shot, plus a second when the 0 to 99 roll is below the skill parameter. A parameter
        // of 25 gives two shots 25% of the time. Each shot waits until ready and aims.
        int attackNum = 1 + (Rnd.Range(0, 100) < skill.GetParameter() ? 1 : 0);

        for (int i = attackNum - 1; i >= 0; i--)
        {
            VehicleWeaponBehavior weaponBehavior = _behavior.FindWeaponBehavior(weapon);
            while (!weaponBehavior.IsReadyToFire())
            {
                yield return null;
            }

            yield return AttackCoroutine(actionInfo, weapon);
        }
    }

    // 手甲「空牙槍」
    private IEnumerator Skill_SKY_SPEAR(SelectionInfo actionInfo, SkillEntity skill, ItemVehicleWeaponEntity weapon)
    {
        yield return SkillEffectPlay(actionInfo, skill);
        yield return AttackCoroutine(actionInfo, weapon);
    }

    // 手甲「大地轟音」
    private IEnumerator Skill_EARTH_RUMBLE(SelectionInfo actionInfo, SkillEntity skill, int weapon_index)
    {
        yield return DriverAction.Request(this, GetBattleBrain(), GetDriverBrain().Skill_EARTH_RUMBLE(actionInfo, skill, weapon_index));
    }

    /// <summary>
    /// Raises the part's damage level and shows a popup only if its damaged condition changed as a
    /// result. The popup spawner is searched among the battle brain's children and must exist.
    /// </summary>
    private void AddWeaponDamage(ItemVehicleWeaponEntity weapon, int damage)
    {
        BrokenVehiclePartUtils.DamagedCondition beforeCondition = weapon.RequestDamagedCondition();

        weapon.AddDamageLevel(damage);

        BrokenVehiclePartUtils.DamagedCondition afterCondition = weapon.RequestDamagedCondition();

        // 変動していたら、ポップアップ表示
        if (afterCondition != beforeCondition)
        {
            DamagePopupSpawner spawner = GetBattleBrain().GetComponentInChildren<DamagePopupSpawner>();
            // The popup spawns at the spawner's damage locator plus random noise, so repeated
            // popups do not stack exactly.
            spawner.BrokenDamagedConditionPopup(spawner.GetLocatorPosition_DAMAGE_POPUP() + spawner.MakePositionNoise(), afterCondition, weapon);
        }
    }

    public void UnexplodedPopup(ItemVehicleWeaponEntity weapon)
    {
        DamagePopupSpawner spawner = GetBattleBrain().GetComponentInChildren<DamagePopupSpawner>();
        // Same placement as the condition popup, for an unexploded shot on this weapon.
        spawner.UnexplodedPopup(spawner.GetLocatorPosition_DAMAGE_POPUP() + spawner.MakePositionNoise(), weapon);
    }

    // 一番近いターゲットに変更する
    public override void ChangeOtherTarget()
    {
        // Linear scan for the closest enemy by character distance. Ties keep the earlier one
        // because the comparison is strict. An empty enemy list sets the target to null.
        IReadOnlyList<EnemyBattleBrain> enemies = BattleManager.GetEnemies();
        float nearestMagnitude = float.MaxValue;
        EnemyBattleBrain nearestEnemy = null;
        for (int i = 0; i < enemies.Count; i++)
        {
            EnemyBattleBrain enemy = enemies[i];
            float magnitude = Utils.GetCharaToCharaDistance(this, enemy.GetBrain());
            if (magnitude < nearestMagnitude)
            {
                nearestMagnitude = magnitude;
                nearestEnemy = enemy;
            }
        }
        GetBattleBrain().SetTarget(nearestEnemy);
    }

    private IEnumerator SkillEffectPlay(SelectionInfo actionInfo, SkillEntity skill)
    {
        // An empty EffectId skips the effect and an empty VoiceId skips the voice. The effect
        // plays on the vehicle itself.
        if (skill.MasterData.EffectId != "")
        {
            yield return GetFxListener().LoadEffect(skill.MasterData.EffectId);
            GetFxListener().EffectPlay(ReferenceHelper.Get(gameObject, true, true), skill.MasterData.EffectId);
        }
        if (skill.MasterData.VoiceId != "")
        {
            GetBattleBrain().ActSpecialPlayActVoice(actionInfo, skill.MasterData.VoiceId);
        }
    }

    /// <summary>
    /// Stores one tick's drive input. Only calls made during Activity's VehicleBrainActivity
    /// callback take effect, because Activity clears the flag just before invoking it.
    /// </summary>
    public void SetControl(float steer, float accel, bool neutralTurn)
    {
        _controlled = true;
        _steer = steer;
        _accel = accel;
        _neutralTurn = neutralTurn;
    }

    protected override void Activity()
    {
        // No driving while system time is stopped; the callback is not invoked either.
        if (TimeManager.SystemTime.IsStopped)
        {
            return;
        }

        _controlled = false;
        VehicleBrainActivity?.Invoke(_behavior, this, true);

        // The vehicle moves only if a handler supplied input during this tick.
        if (_controlled)
        {
            _behavior.Move(_steer, _accel, _neutralTurn);
        }
    }

    private void OnHitTarget(DamageStatement statement)
    {
    }

    /// <summary>
    /// Only enemy kills give experience: the enemy's master Exp times the difficulty coefficient,
    /// rounded up. For example, 25 × 1.1 = 27.5 gives 28. Zero or less shows and adds nothing.
    /// </summary>
    private void OnKilledTarget(DamageStatement statement)
    {
        if(statement.Defender is EnemyBattleBrain)
        {
            EnemyBrain enemyBrain = ((EnemyBattleBrain)statement.Defender).GetComponent<EnemyBrain>();
            var enemyParams = MasterManager.Instance.Enemies.Find(enemyBrain.GetEntity().EnemyId);

            int exp = Mathf.CeilToInt(enemyParams.Exp * AdjustEnemyParamByDifficulty.Exp);
            if (exp > 0)
            {
                ExpHudController.Instance.ReserveShowHud(exp);
                GameManager.Instance.AddExp(exp, false);
            }
        }
    }

    private void OnBeHit(DamageStatement statement)
    {
        // Any real hit pushes the vehicle backward along the turret direction.
        if(statement.damage > 0 && !statement.isMiss)
        {
            _behavior.AddForce(_behavior.GetTurretVector() * -100000f);
        }

        if (!statement.isMiss && !statement.isOnBeHitVoiceOff)
        { 
            string name = null;
            // Attacker is cast to BattleBrainBase and read below, so it must be one.
            BattleBrainBase attacker = (BattleBrainBase)statement.Attacker;
            // Part damage picks the voice first. A large-broken part gives the wreck line, except
            // when the broken part is the vehicle body itself, which gives none; lesser damage
            // gives the corruption line. Otherwise a non-slip hit from an attacker with an attack
            // type may use that act special's second voice.
            if(statement.brokenDamagedCondition != BrokenVehiclePartUtils.DamagedCondition.NORMAL)
            {
                if (statement.brokenDamagedCondition == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                {
                    if(!(statement.brokenSelectedPart is VehicleEntity))
                    {
                        name = HumanBrain.Voice.V_part_tank_wreck;
                    }
                }
                else
                {
                    name = HumanBrain.Voice.V_part_tank_corruption;
                }
            }
            else if (!statement.isSlipDamage && attacker.AttackTypeID != "")
            {
                var actSpecial = MasterManager.Instance.ActSpecials.Find(attacker.AttackTypeID);
                if (actSpecial != null && actSpecial.VoiceId != "" && !attacker._actSpecialMiss)
                {
                    name = actSpecial.VoiceId2;
                }
            }

            if (name != null)
            {
                PlayBattleVoice(name);
            }
        }
    }

    private void OnKilledVoice(DamageStatement statement)
    {
        // The L response line plays when isVoiceLvupItemBoss is set on the statement.
        PlayBattleVoice(statement.isVoiceLvupItemBoss ? HumanBrain.Voice.V_part_response_L : HumanBrain.Voice.V_part_response);
    }

    private void OnBeKilled(DamageStatement statement)
    {
        // Marks the behavior dead. The statement is never read, which lets OnBeDriverKilled pass
        // null.
        _behavior.IsDead = true;

        if (GetEntity().GetDriver() != null)
        {
            PlayBattleVoice(HumanBrain.Voice.V_part_tank_escape);

            // The driver bails out on foot. The camera moves to them only if it was following this
            // vehicle.
            HumanBrain driver = VehicleToHuman();
            
            if (CamController.Instance.Following == transform)
            {
                CamController.Instance.ActivateFreeLookCamera(driver, null, false);
            }
        }
    }

    // ドライバーが死んだりなどした場合、人間側から呼ばれる
    public void OnBeDriverKilled()
    {
        // Clears the target first, then runs the same path as the vehicle being destroyed.
        GetBattleBrain().SetTarget(null);
        OnBeKilled(null);
    }

    // アクセサ
    public new VehicleBattleBrain GetBattleBrain()
    {
        // Hides the base accessor with new, so only calls typed as VehicleBrain get the cast
        // version. The cast throws if the battle brain is not a VehicleBattleBrain.
        return (VehicleBattleBrain)base.GetBattleBrain();
    }
    public new VehicleFxController GetFxListener()
    {
        // Same pattern for the fx listener, cast to the VehicleFxController added at
        // instantiation.
        return (VehicleFxController)base.GetFxListener();
    }
}
}
