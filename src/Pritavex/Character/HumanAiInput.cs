/*
 * Drives a party or scene character once per brain tick through a small state machine that decides
 * whether it is player-controlled, an NPC, following, seated on the leader's vehicle, inside a
 * vehicle, dead, or playing a get-on or get-off animation. Initialize gathers sibling components
 * and subscribes AiInput to the brain's HumanBrainActivity event. Each tick GetTransition picks
 * the wanted state, SetState runs the old state's Exit and the new state's Enter, and then the new
 * state's Update runs in the same tick. Enter and Exit handlers toggle the nav agent, collisions,
 * collider, dither fade, user input and camera. The _fixed transform pins the character to a hatch
 * or seat locator in LateUpdate. The get-on and get-off states hold until the animation event
 * FinishGetOnOffVehicle clears the playing flags, and they lock player control between their Enter
 * and Exit.
 */
using Cinemachine;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Map;
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
namespace Pritavex.Character
{
    /// <summary>
    /// キャラクターのAI制御を司り、行動を選択します。
    /// </summary>
    [RequireComponent(typeof(HumanBrain))]
    public class HumanAiInput : MonoBehaviour
    {
        /// <summary>
        /// Concrete non-generic subclass of UnityEvent carrying the behavior, the brain and the
        /// permitMovement flag. It is raised only from UpdateManualState, while the character is
        /// idling.
        /// </summary>
        public class UserInputEvent : UnityEvent<HumanBehavior, HumanBrain, bool>
        {
            public UserInputEvent()
                : base()
            {
            }
        }

        /// <summary>
        /// INITIAL is only the starting value of _state, because it is the enum's default.
        /// GetTransition never returns it, and SetState has no Enter case for it, so switching to
        /// INITIAL would throw.
        /// </summary>
        public enum State
        {
            INITIAL,
            MANUAL,
            NPC,
            IN_VEHICLE,
            FOLLOW,
            ON_VEHICLE,
            DEAD,
            GETTING_ON,
            GETTING_OFF,
        }

        /// <summary>
        /// UpdateFollowState re-issues a move or turn only when its tick counter is a multiple of
        /// this value. After EnterFollowState resets the counter, that happens on the 3rd, 6th, 9th
        /// tick and so on.
        /// </summary>
        private static readonly int REPATH_INTERVAL = 3;

        public State AiState
        {
            get { return _state; }
        }

        /// <summary>
        /// Listeners receive manual-control ticks. This returns the public _userInputActivity
        /// instance, which is created at construction, so it is never null.
        /// </summary>
        public UserInputEvent UserInputActivity
        {
            get { return _userInputActivity; }
        }

        /// <summary>
        /// 敵の移動に社用するエージェントを強制的に切る  対戦シーンなどで用いる
        /// </summary>
        public bool ForceOffNavMeshAgent
        {
            get { return _forceOffNavMeshAgent; }
            // Setting either value disables an enabled agent, and setting false does not re-enable
            // it. The agent comes back only when SetNavigation(true), PutVehicleSide or
            // ExitOnVehicleState next run. This reads _navMeshAgent, so Initialize must have run
            // first.
            set
            {
                _forceOffNavMeshAgent = value;
                if (_navMeshAgent.enabled)
                {
                    _navMeshAgent.enabled = false;
                }
            }
        }

        /// <summary>
        /// Must run before the brain raises HumanBrainActivity. Every component is fetched from
        /// this GameObject, except the animation-event relay, which is added to the animator's
        /// object.
        /// </summary>
        public void Initialize()
        {
            _behavior = GetComponent<HumanBehavior>();
            _brain = GetComponent<HumanBrain>();
            _battleBrain = GetComponent<HumanBattleBrain>();
            _userInput = GetComponent<HumanUserInput>();
            _rigidbody = GetComponent<Rigidbody>();
            _collider = GetComponent<Collider>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _ditherFade = GetComponent<CharacterDitherFade>();

            // The relay sits on the animator's GameObject so that get-on and get-off animation
            // events can reach FinishGetOnOffVehicle, which ends the GETTING_ON and GETTING_OFF
            // holds.
            _behavior.Animator.gameObject.AddComponent<HumanGetOnOffVehicleEvent>().AddListener(FinishGetOnOffVehicle);
            _battleBrain.AddBeKilledListener(this.OnBeKilled);

            // From here on, AiInput is the only entry point for per-tick state changes.
            _brain.HumanBrainActivity += AiInput;
        }

        /// <summary>
        /// Called from the animation event and from both getting Exit handlers. Clearing both flags
        /// lets GetTransition stop forcing GETTING_ON or GETTING_OFF, so the state moves on at the
        /// next tick.
        /// </summary>
        private void FinishGetOnOffVehicle()
        {
            _behavior.Animator.SetTrigger("FinishGetOnOffVehicle");
            _playingGetOnVehicleAnimation = false;
            _playingGetOffVehicleAnimation = false;
        }

        /// <summary>
        /// LateUpdate runs after every Update, so copying the locator pose here overrides any
        /// movement applied earlier in the frame. This keeps the character on the hatch or seat
        /// while _fixed is set.
        /// </summary>
        void LateUpdate()
        {
            if (_fixed != null)
            {
                transform.position = _fixed.position;
                transform.rotation = _fixed.rotation;
            }
        }

        void OnDestroy()
        {
            // Exceptions are swallowed, for example the NullReferenceException raised when
            // Initialize never ran and _brain is still null.
            try
            {
                _brain.HumanBrainActivity -= AiInput;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true in MANUAL, FOLLOW and IN_VEHICLE only while neither get-on nor get-off
        /// animation is playing. Every other state returns false.
        /// </summary>
        public bool IsWaitingForGetOnOffVehicle()
        {
            switch (_state)
            {
                case State.MANUAL:
                case State.FOLLOW:
                    return !_playingGetOnVehicleAnimation && !_playingGetOffVehicleAnimation;
                case State.IN_VEHICLE:
                    return !_playingGetOnVehicleAnimation && !_playingGetOffVehicleAnimation;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Priority order. In the IRONBASE scene, PcId alone picks MANUAL or NPC. Elsewhere, a
        /// non-party member returns NPC at once. Otherwise the order is dead, riding, leader,
        /// seated on the leader's vehicle, then FOLLOW. The leader alone then gets the getting-on
        /// and getting-off overrides.
        /// </summary>
        private State GetTransition()
        {
            HumanEntity leader = GameManager.Instance.GetLeaderHumanEntity(true);
            HumanEntity managed = _brain.GetEntity();

            State stateTransition;

            // 地下基地のライマスターであれば手操作
            if (MapJumpManager.Instance.CurrentSceneName == Const.IRONBASE_SCENE && managed.PcId == Const.TARIS_PCID)
            {
                stateTransition = State.MANUAL;
            }
            else if (MapJumpManager.Instance.CurrentSceneName == Const.IRONBASE_SCENE && managed.PcId != Const.TARIS_PCID)
            {
                stateTransition = State.NPC;
            }
            else
            {
                // パーティに参加していなければ気にしない
                if (GameManager.Instance.GetPartyIndex(_brain.GetEntity().EntityId) < 0)
                {
                    // This early return also skips the override block below, so non-party
                    // characters never enter GETTING_ON or GETTING_OFF.
                    return State.NPC;
                }

                if (_battleBrain.IsDead)
                {
                    stateTransition = State.DEAD;
                }
                else if (managed.IsRiding)
                {
                    stateTransition = State.IN_VEHICLE;
                }
                else if (leader == managed)
                {
                    stateTransition = State.MANUAL;
                }
                else if (!_battleBrain.IsInBattleActionSequence() && leader.IsRiding && !BattleManager.IsInWar && leader.IsRiding) //戦闘シーケンス中、本来乗ってないキャラの上に強制的に乗る為、強制的に降ろされる事があるので、降りる台詞を喋った直後だとバグる時がある。その対処。
                {
                    // A non-leader party member outside war and outside a battle action sequence,
                    // whose leader is riding, is seated on the leader's vehicle instead of
                    // following on foot.
                    stateTransition = State.ON_VEHICLE;
                }
                else
                {
                    stateTransition = State.FOLLOW;
                }
            }

            //乗っていないのにセリフで乗った時
            if (_state != State.INITIAL && leader == managed && !BattleManager.IsInWar)
            {
                // Applies only to the leader, outside war and after the first tick. While an
                // animation flag is set, the state is held in GETTING_ON or GETTING_OFF whatever
                // the entity reports.
                if (_playingGetOnVehicleAnimation)
                {
                    stateTransition = State.GETTING_ON;
                }

                else if (_playingGetOffVehicleAnimation)
                {
                    stateTransition = State.GETTING_OFF;
                }
                else
                {

                    //ステートが乗るを無視していられる状態なのに、乗る状態になっていたら
                    if ((stateTransition == State.IN_VEHICLE) && (_state != State.IN_VEHICLE && _state != State.GETTING_ON))
                    {
                        // Example: the leader is in MANUAL and the entity now rides, so IN_VEHICLE
                        // is computed and GETTING_ON is chosen instead. After the animation event
                        // clears the flag, the state is GETTING_ON and the computed IN_VEHICLE is
                        // kept, so the leader enters IN_VEHICLE.
                        stateTransition = State.GETTING_ON;
                    }

                    //ステートが降りるを無視していられる状態なのに、降りる状態になっていたら
                    if ((stateTransition != State.IN_VEHICLE) && (_state == State.IN_VEHICLE && _state != State.GETTING_OFF && stateTransition != State.DEAD))
                    {
                        // Example: the state is IN_VEHICLE and the entity stopped riding, so
                        // MANUAL is computed and becomes GETTING_OFF. A computed DEAD goes
                        // straight to DEAD. Once the flags clear, the state is no longer
                        // IN_VEHICLE, so MANUAL goes through.
                        stateTransition = State.GETTING_OFF;
                    }
                }
            }

            return stateTransition;
        }

        /// <summary>
        /// _state is assigned before the old Exit handler runs, so Exit handlers see the incoming
        /// state in _state. ExitInVehicleState relies on this to skip placement when moving to
        /// GETTING_OFF. The call does nothing when the state is unchanged.
        /// </summary>
        private void SetState(State newState)
        {
            if (_state != newState)
            {
                State prevState = _state;
                _state = newState;

                switch (prevState)
                {
                    case State.INITIAL: break;
                    case State.MANUAL: ExitManualState(); break;
                    case State.NPC: ExitNpcState(); break;
                    case State.IN_VEHICLE: ExitInVehicleState(); break;
                    case State.FOLLOW: ExitFollowState(); break;
                    case State.ON_VEHICLE: ExitOnVehicleState(); break;
                    case State.DEAD: ExitDeadState(); break;
                    case State.GETTING_ON: ExitGettingOnState(); break;
                    case State.GETTING_OFF: ExitGettingOffState(); break;
                    // Reached only for values outside the enum.
                    default: throw new InvalidProgramException();
                }

                _stateTime = 0.0f;

                switch (newState)
                {
                    case State.MANUAL: EnterManualState(); break;
                    case State.NPC: EnterNpcState(); break;
                    case State.IN_VEHICLE: EnterInVehicleState(); break;
                    case State.FOLLOW: EnterFollowState(); break;
                    case State.ON_VEHICLE: EnterOnVehicleState(); break;
                    case State.DEAD: EnterDeadState(); break;
                    case State.GETTING_ON: EnterGettingOnState(); break;
                    case State.GETTING_OFF: EnterGettingOffState(); break;
                    // INITIAL also lands here, so it can never be entered.
                    default: throw new InvalidProgramException();
                }
            }
        }

        /// <summary>
        /// Handler for the brain's activity event. Nothing happens while system time is stopped: no
        /// state time, no transitions and no updates.
        /// </summary>
        private void AiInput(HumanBehavior behavior, HumanBrain brain, bool permitMovement)
        {
            if (TimeManager.SystemTime.IsStopped)
            {
                return;
            }

            // Accumulated in in-game time and reset to zero by SetState on every transition.
            _stateTime += TimeManager.InGameTime.DeltaTime;

            SetState(GetTransition());

            switch (_state)
            {
                case State.MANUAL: UpdateManualState(permitMovement); break;
                case State.NPC: UpdateNpcState(); break;
                case State.IN_VEHICLE: UpdateInVehicleState(); break;
                case State.FOLLOW: UpdateFollowState(); break;
                case State.ON_VEHICLE: UpdateOnVehicleState(); break;
                case State.DEAD: UpdateDeadState(); break;
                case State.GETTING_ON: UpdateGettingOnState(); break;
                case State.GETTING_OFF: UpdateGettingOffState(); break;
                default: throw new InvalidProgramException();
            }
        }

        #region Manual
        /// <summary>
        /// Clearing _fixed stops any locator pinning. Stop cancels auto-moves or turns left over
        /// from AI states before the user takes over.
        /// </summary>
        protected virtual void EnterManualState()
        {
            _fixed = null;
            _ditherFade.Show();
            _userInput.SetEnable(true);
            SetNavigation(true);
            Stop();

            _behavior.Unresponsive = false;
            _behavior.SetNoCheckCameraOverlap(false);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(true);
            }

            _collider.enabled = true;
        }

        /// <summary>
        /// Input listeners are raised only while the behavior reports idling. permitMovement is
        /// passed on unchanged from the brain.
        /// </summary>
        protected virtual void UpdateManualState(bool permitMovement)
        {
            if (_behavior.IsIdling())
            {
                UserInputActivity?.Invoke(_behavior, _brain, permitMovement);
            }
        }

        /// <summary>
        /// EnterGettingOffState also disables input, because it is entered from IN_VEHICLE rather
        /// than through this Exit.
        /// </summary>
        protected virtual void ExitManualState()
        {
            _userInput.SetEnable(false);
        }
        #endregion

        #region Npc
        /// <summary>
        /// Same physical setup as manual control, but user input stays off. UpdateNpcState and
        /// ExitNpcState do nothing per tick here.
        /// </summary>
        protected virtual void EnterNpcState()
        {
            SetNavigation(true);
            Stop();
            _ditherFade.Show();

            _behavior.Unresponsive = false;
            _behavior.SetNoCheckCameraOverlap(false);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(true);
            }

            _collider.enabled = true;
        }

        protected virtual void UpdateNpcState()
        {
        }

        protected virtual void ExitNpcState()
        {
        }
        #endregion

        /// <summary>
        /// The character is hidden with collisions, collider, nav agent and dynamic bones off. The
        /// vehicle is stored in _inThisVehicle so exits can still place the character beside it
        /// after the entity stops reporting one.
        /// </summary>
        protected virtual void EnterInVehicleState()
        {
            Stop();

            SetNavigation(false);

            _behavior.Unresponsive = true;
            _behavior.SetNoCheckCameraOverlap(true);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(false);
            }

            _fixed = null;

            _ditherFade.Hide();
            _collider.enabled = false;

            _inThisVehicle = _brain.GetEntity().GetVehicle();
        }

        /// <summary>
        /// The stored vehicle is refreshed only when one is reported, so a null from the entity
        /// keeps the last known vehicle.
        /// </summary>
        protected virtual void UpdateInVehicleState()
        {
            VehicleEntity riding = _brain.GetEntity().GetVehicle();
            if (riding != null)
            {
                _inThisVehicle = riding;
            }

            // 表示しないのでHCMでも車両に追従します。
            if (_ditherFade.IsHidden && _inThisVehicle != null)
            {
                VehicleBrain vehicle = GameManager.Instance.FindVehicleGameObject(_inThisVehicle);
                if (vehicle != null)
                {
                    transform.position = vehicle.transform.position;
                }
            }
        }
        /// <summary>
        /// _state already holds the next state here. For GETTING_OFF, ExitGettingOffState places
        /// the character after the animation, so placing it here too is skipped.
        /// </summary>
        protected virtual void ExitInVehicleState()
        {
            if (_state != State.GETTING_OFF)
            {
                PutVehicleSide(_inThisVehicle);
            }
        }
        /// <summary>
        /// Picks a spot beside the vehicle, picks a facing, then detaches, warps the agent and
        /// resets the movement transform. Example with a vehicle radius of 2: the search distance
        /// is 5 when the vehicle's battle brain has a target, otherwise 2.75.
        /// </summary>
        private void PutVehicleSide(VehicleEntity targetVehicle)
        {
            // 配置順は、HCMDataを優先し、その後ターゲットの位置から算出し、ランダムで配置位置を決めます。
            Vector3 position;
            Transform hcmTarget = Utils.FindVehicleSidePosition(targetVehicle.EntityId, out position);
            CharacterBrainBase vehicle = GameManager.Instance.FindVehicleGameObject(targetVehicle);
            BattleBrainBase fightingTarget = vehicle.GetBattleBrain();
            if (hcmTarget == null)
            {
                if (fightingTarget.GetTarget() != null)
                {
                    Vector3 target = fightingTarget.GetTarget().transform.position - fightingTarget.transform.position;
                    // The search direction is the bearing from the vehicle to its target minus 30
                    // degrees, with a 60-degree range.
                    float degree = Utils.GetSignedAngleOnPlane(Vector3.forward, target) - 30.0f;
                    float distance = vehicle.Radius + 3.0f;
                    position = Utils.FindSafePositionForHuman(vehicle, distance, distanceError: 0.5f, maxPathLength: 15.0f, degree: degree, degreeRange: 60.0f);
                }
                else
                {
                    // This uses this character's own yaw plus 90 degrees, not the vehicle's, with
                    // a narrower 30-degree range.
                    float vehicleDegree = transform.rotation.eulerAngles.y + 90.0f;

                    float distance = vehicle.Radius + 0.75f;
                    position = Utils.FindSafePositionForHuman(vehicle, distance, distanceError: 0.5f, maxPathLength: 15.0f, degree: vehicleDegree, degreeRange: 30.0f);
                }
            }

            float degree_;
            // The character faces its battle target from the chosen position, otherwise it takes
            // the vehicle's yaw.
            if (_battleBrain.GetTarget() != null && _battleBrain.GetTarget() != _battleBrain) // 自分のバトルブレインをターゲットにするキャラがいる
            {
                Vector3 target = _battleBrain.GetTarget().transform.position - position;
                degree_ = Utils.GetSignedAngleOnPlane(Vector3.forward, target);
            }
            else
            {
                degree_ = vehicle.transform.rotation.eulerAngles.y;
            }

            // Detaching first means the pose set below is in world space and no longer follows any
            // parent.
            transform.SetParent(null);


            // The agent is enabled only if not forced off. Warp repositions it onto the navmesh
            // point without pathing there.
            if (!ForceOffNavMeshAgent)
            {
                _navMeshAgent.enabled = true;
                _navMeshAgent.Warp(position);
            }

            _brain.Movement.ResetTransform(position, Quaternion.Euler(0.0f, degree_, 0.0f));

            // Restores collisions that SetNavigation(false) turned off when the vehicle state was
            // entered.
            _rigidbody.detectCollisions = true;
        }

        #region Follow

        /// <summary>
        /// Resetting the counter delays the first repath to the third tick. Capturing the war flag
        /// stops the first update from seeing a false war edge.
        /// </summary>
        protected virtual void EnterFollowState()
        {
            _repathTimer = 0.0f;
            _ditherFade.Show();
            _behavior.Unresponsive = false;
            _behavior.SetNoCheckCameraOverlap(false);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(true);
            }

            _collider.enabled = true;

            SetNavigation(true);
            Stop();

            _lastWar = BattleManager.IsInWar;
        }

        protected virtual void UpdateFollowState()
        {
            if (_battleBrain.IsCannotMoving())
            {
                Stop();
                return;
            }

            // _lastWar is not updated while a battle action sequence runs, so a war start or end
            // during it is still handled once the sequence finishes.
            if (_battleBrain.IsInBattleActionSequence())
            {
                return;
            }

            CharacterBrainBase player = GameManager.Instance.GetPlayerBrain(true);
            if (player == null)
            {
                Stop();
                return;
            }

            // 戦闘に突入したらリーダーの後ろに回ります。
            bool currentWar = BattleManager.IsInWar;
            // When war ends, the current path is dropped before any repositioning.
            if (_lastWar && !currentWar)
            {
                // 戦闘終了時
                Stop();
            }

            // On either war edge, a follower farther than the scene threshold from the player is
            // teleported to a safe spot about 7 units from the player, with an error of 1 unit.
            if ((!_lastWar && currentWar) || (_lastWar && !currentWar))
            {
                // 自分自身がプレイヤーなら処理しない
                if (player != _brain)
                {
                    float distance = FieldController.IsDungeon(false) ? Const.Get("BATTLE-IN_HUMAN_DUNGEON_DISTANCE") : Const.Get("BATTLE-IN_HUMAN_FIELD_DISTANCE");
                    if (Vector3.Distance(transform.position, player.transform.position) > distance)
                    {
                        Vector3 position = Utils.FindSafePositionForHuman(player, 7.0f, distanceError: 1.0f, maxPathLength: 15.0f, degreeRange: 30.0f);
                        _brain.Movement.MoveToImmediate(position);

                        // 非表示になる事があるので明示的に表示させます。
                        _ditherFade.Show(true);
                    }
                }
            }

            _lastWar = currentWar;

            CharacterBrainBase follow;
            float followDistance;

            // With no target, or while running away, the member follows the player. With an enemy
            // target it approaches the enemy. With any other target it stands still.
            BattleBrainBase fightingTarget = _battleBrain.GetTarget();
            if (fightingTarget == null || BattleManager.Runaway) // 逃走状態か戦闘対象がいない
            {
                // プレイヤーの後ろ側につきます。
                follow = player;
                int partyIndex = GameManager.Instance.GetPartyIndex(_brain.GetEntity().EntityId);
                // This equals 3 times the square root of (1 + partyIndex). Index 0 gives 3, index
                // 1 gives about 4.24, and index 3 gives 6. The index is not negative here, because
                // non-party members never reach FOLLOW.
                followDistance = Mathf.Sqrt(3.0f * 3.0f + partyIndex * 3.0f * 3.0f);
            }
            else if (fightingTarget is EnemyBattleBrain)
            {
                follow = fightingTarget.GetComponent<CharacterBrainBase>();
                // Half the enemy's DistancingLimit, so a limit of 10 stops the follower at 5. The
                // cast expects the target's CharacterBrainBase to be an EnemyBrain.
                followDistance = ((EnemyBrain)follow).GetEntity().MasterData.DistancingLimit * 0.5f;
            }
            else
            {
                _brain.Movement.StopMoving();
                follow = null;
                followDistance = 0.0f;
            }

            _repathTimer++;

            // Every REPATH_INTERVAL ticks: when close enough and the target is in sight, the
            // member only turns toward it, otherwise it paths to the target's position.
            if (follow != null && _repathTimer % REPATH_INTERVAL == 0)
            {
                float distance = Utils.GetCharaToCharaDistance(follow, _brain);
                float targetDistance = followDistance;
                if (distance <= targetDistance && _brain.IsInsight(follow.gameObject))
                {
                    _brain.Movement.TurnTo(follow.transform.position, false);
                }
                else
                {
                    _brain.Movement.MoveTo(follow.transform.position);
                }
            }
        }

        protected virtual void ExitFollowState()
        {
        }

        #endregion

        /// <summary>
        /// The character starts fading out, and _fadeCompleted and _sitting are reset so
        /// UpdateOnVehicleState seats it once the fade finishes. Unlike IN_VEHICLE, dynamic bones
        /// and the camera overlap check stay on.
        /// </summary>
        protected virtual  void EnterOnVehicleState() {

            Stop();

            SetNavigation(false);
            _fadeCompleted = false;

            _ditherFade.Hide();

            _behavior.Unresponsive = true;
            _behavior.SetNoCheckCameraOverlap(false);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(true);
            }

            _collider.enabled = false;

            _sitting = null;
        }

        /// <summary>
        /// Waits until the fade-out completes, then pins the character to the seat locator on the
        /// player's brain and fades it back in. LateUpdate keeps it on that seat from then on.
        /// </summary>
        protected virtual void UpdateOnVehicleState()
        {
            HumanEntity leader = GameManager.Instance.GetLeaderHumanEntity(false);
            CharacterBrainBase player = GameManager.Instance.GetPlayerBrain(false);

            if (player == null)
            {
                return;
            }

            if (!_fadeCompleted && _ditherFade.IsHidden)
            {
                _fadeCompleted = true;

                _behavior.RideOnVehicle = true;

                _sitting = player;

                // Throws unless the player brain is a VehicleBrain and the leader rides, so the
                // seat is always looked up on a vehicle.
                if (!(_sitting is VehicleBrain && leader.IsRiding))
                {
                    throw new InvalidProgramException("The leader is not riding.");
                }

                HumanEntity entity = _brain.GetEntity();
                // The seat number is the member's party index. A member with JobId DOG uses the
                // leader's index instead. Index 2 looks up "__SIT_2".
                int partyIndex = entity.JobId != "DOG" ? GameManager.Instance.GetPartyIndex(entity.EntityId) : GameManager.Instance.GetPartyIndex(leader.EntityId);
                // The local named transform shadows Component.transform only inside this block.
                Transform transform = LocatorFinder.Find(_sitting.gameObject, "__SIT_" + partyIndex);
                _fixed = transform;

                _ditherFade.Show(true);
            }

            // If the player brain changes after seating, the state re-arms the fade. The seating
            // block then runs again for the new vehicle once hidden, and _fixed keeps the old seat
            // until then.
            if (_sitting != null && _sitting != player)
            {
                _sitting = player;
                _fadeCompleted = false;
                _ditherFade.Hide();
            }
        }

        /// <summary>
        /// Nothing is done if the fade never completed and no seat was taken. Otherwise the spot is
        /// chosen like PutVehicleSide's fallback, but around the seated vehicle and without a
        /// locator lookup.
        /// </summary>
        protected virtual void ExitOnVehicleState() {
            if (_sitting == null)
            {
                return;
            }

            _ditherFade.Hide();

            BattleBrainBase fightingTarget = _sitting.GetBattleBrain();
            Vector3 position;
            if (fightingTarget.GetTarget() != null)
            {
                Vector3 target = fightingTarget.GetTarget().transform.position - fightingTarget.transform.position;
                float degree = Utils.GetSignedAngleOnPlane(Vector3.forward, target) - 30.0f;
                float distance = _sitting.Radius + 3.0f;
                position = Utils.FindSafePositionForHuman(_sitting, distance, distanceError: 0.5f, maxPathLength: 15.0f, degree: degree, degreeRange: 60.0f);
            }
            else
            {
                // This yaw comes from this character's rotation, which LateUpdate has been copying
                // from the seat locator.
                float vehicleDegree = transform.rotation.eulerAngles.y + 90.0f;

                float distance = _sitting.Radius + 0.75f;
                position = Utils.FindSafePositionForHuman(_sitting, distance, distanceError: 0.5f, maxPathLength: 15.0f, degree: vehicleDegree, degreeRange: 30.0f);
            }

            // Clearing _fixed before moving the transform keeps LateUpdate from snapping it back
            // onto the seat.
            _fixed = null;

            if (!ForceOffNavMeshAgent)
            {
                _navMeshAgent.enabled = true;
                _navMeshAgent.Warp(position);
            }

            transform.position = position;
            transform.rotation = _sitting.transform.rotation;
            transform.localScale = Vector3.one;

            _behavior.RideOnVehicle = false;

            _rigidbody.detectCollisions = true;
        }

        #region Dead

        /// <summary>
        /// Navigation is turned off but the collider stays enabled while the death animation plays.
        /// </summary>
        protected virtual void EnterDeadState()
        {
            Stop();

            SetNavigation(false);

            _behavior.Unresponsive = true;
            _behavior.SetNoCheckCameraOverlap(false);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(true);
            }

            _collider.enabled = true;

            _behavior.Die();
        }

        protected virtual void UpdateDeadState()
        {
        }

        protected virtual void ExitDeadState()
        {
            // Revives first, then pulls the character to a safe spot about 10 units from the
            // player if it lies beyond the scene's too-far threshold.
            _behavior.Revive();

            // 死んでいる間にプレイヤーキャラから距離が離れると蘇生直後にキャラが見にくい位置に出てしまう
            // ので、一定距離離れている場合はプレイヤーに位置を寄せます。
            CharacterBrainBase player = GameManager.Instance.GetPlayerBrain(true);
            if (player != null)
            {
                float tooFarAwayThreshold = FieldController.IsDungeon(false) ? Const.Get("TOO_FAR_AWAY_DUNGEON_THRESHOLD") : Const.Get("TOO_FAR_AWAY_FIELD_THRESHOLD");
                if (Vector3.Distance(player.transform.position, transform.position) > tooFarAwayThreshold)
                {
                    Vector3 position = Utils.FindSafePositionForHuman(player, 10.0f, distanceError: 1.0f, maxPathLength: 15.0f, degreeRange: 30.0f);
                    _brain.Movement.MoveToImmediate(position);

                    _ditherFade.Show(true);
                }
            }
        }

        #endregion

        #region GettinOn

        /// <summary>
        /// Locks player control until ExitGettingOnState. It picks the get-on animation by chassis
        /// id, with the tank animation as the fallback, pins the character to the hatch locator at
        /// once, switches to the hatch virtual camera, and sets the flag that holds this state.
        /// </summary>
        protected virtual void EnterGettingOnState()
        {
            GameManager.Instance.LockPlayerControl();

            Stop();

            SetNavigation(false);

            _behavior.Unresponsive = true;
            _behavior.SetNoCheckCameraOverlap(true);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(false);
            }

            _collider.enabled = false;

            // This state is chosen only when the entity reports riding, so the vehicle is the
            // entity's current one.
            VehicleBrain vehicle = GameManager.Instance.FindVehicleGameObject(_brain.GetEntity().GetVehicle());
            switch (vehicle.GetEntity().ChassisId)
            {
                case "CHASSIS_BUGGY_010":
                    _behavior.GetOnBuggy();
                    break;
                case "CHASSIS_NOBUS_010":
                    _behavior.GetOnBus();
                    break;
                default:
                    _behavior.GetOnTank();
                    break;
            }

            vehicle.GetComponent<VehicleBehavior>().CloseHatch();

            Transform hatch = LocatorFinder.Find(vehicle.gameObject, "__HATCH");
            _fixed = hatch;
            transform.position = _fixed.position;
            transform.rotation = _fixed.rotation;

            Transform hatchCamera = LocatorFinder.Find(vehicle.gameObject, "__HATCH_CAMERA", false);
            CinemachineVirtualCameraBase camera = hatchCamera.GetComponent<CinemachineVirtualCameraBase>();
            CamController.Instance.ActivateSimpleEventCamera(camera, null);

            _ditherFade.Show(0.0f, true, 0.0f);

            _playingGetOnVehicleAnimation = true;
        }

        protected virtual void UpdateGettingOnState()
        {
        }

        /// <summary>
        /// Clearing the flags here also covers exits forced before the animation event, such as war
        /// starting or death. The camera then follows the last vehicle, locked on when its battle
        /// brain has a target.
        /// </summary>
        protected virtual void ExitGettingOnState()
        {
            FinishGetOnOffVehicle();

            _ditherFade.Hide(0.0f);

            _fixed = null;

            VehicleBrain vehicle = GameManager.Instance.FindVehicleGameObject(_brain.GetEntity().GetLastVehicle());
            VehicleBattleBrain vehicleBrain = vehicle.GetBattleBrain();
            if (vehicleBrain != null && vehicleBrain.GetTarget() != null)
            {
                CamController.Instance.ActivateLockOnCamera(vehicleBrain, vehicleBrain.GetTarget());
            }
            else
            {
                CamController.Instance.ActivateFreeLookCamera(vehicle, CinemachineVirtualCameraBase.BlendHint.CylindricalPosition);
            }

            GameManager.Instance.UnlockPlayerControl();
        }

        #endregion

        #region GettingOff

        /// <summary>
        /// The vehicle comes from _inThisVehicle, stored in IN_VEHICLE, because the entity no
        /// longer reports a current vehicle when this state starts.
        /// </summary>
        protected virtual void EnterGettingOffState()
        {
            GameManager.Instance.LockPlayerControl();

            VehicleBrain vehicle = GameManager.Instance.FindVehicleGameObject(_inThisVehicle);

            _userInput.SetEnable(false);

            SetNavigation(false);

            _behavior.Unresponsive = true;
            _behavior.SetNoCheckCameraOverlap(true);

            if (_behavior.GetDynamicBoneSettings() != null)
            {
                _behavior.GetDynamicBoneSettings().SetActive(false);
            }

            _collider.enabled = false;

            switch (vehicle.GetEntity().ChassisId)
            {
                case "CHASSIS_BUGGY_010":
                    _behavior.GetOffBuggy();
                    break;
                case "CHASSIS_NOBUS_010":
                    _behavior.GetOffBus();
                    break;
                default:
                    _behavior.GetOffTank();
                    break;
            }

            vehicle.GetComponent<VehicleBehavior>().OpenHatch();

            Transform hatch = LocatorFinder.Find(vehicle.gameObject, "__HATCH");
            _fixed = hatch;
            transform.position = _fixed.position;
            transform.rotation = _fixed.rotation;

            Transform hatchCamera = LocatorFinder.Find(vehicle.gameObject, "__HATCH_CAMERA", false);
            CinemachineVirtualCameraBase camera = hatchCamera.GetComponent<CinemachineVirtualCameraBase>();
            CamController.Instance.ActivateSimpleEventCamera(camera, null);

            _ditherFade.Show(0.0f);

            _playingGetOffVehicleAnimation = true;
        }

        protected virtual void UpdateGettingOffState()
        {
        }

        /// <summary>
        /// The flags are cleared, then the character is placed beside the stored vehicle, which
        /// ExitInVehicleState skipped for this path. The vehicle is then forgotten and the camera
        /// returns to the character before control is unlocked.
        /// </summary>
        protected virtual void ExitGettingOffState()
        {
            _ditherFade.Hide(0.0f);

            FinishGetOnOffVehicle();

            PutVehicleSide(_inThisVehicle);

            _inThisVehicle = null;

            _fixed = null;

            if (_battleBrain.GetTarget() != null)
            {
                CamController.Instance.ActivateLockOnCamera(_battleBrain, _battleBrain.GetTarget());
            }
            else
            {
                CamController.Instance.ActivateFreeLookCamera(_brain, CinemachineVirtualCameraBase.BlendHint.CylindricalPosition);
            }

            GameManager.Instance.UnlockPlayerControl();
        }

        #endregion

        /// <summary>
        /// An auto-move is stopped only while the agent is enabled. An auto-turn is stopped
        /// regardless.
        /// </summary>
        private void Stop()
        {
            if (_navMeshAgent.enabled)
            {
                if (_brain.Movement.IsAutoMoving())
                {
                    _brain.Movement.StopMoving();
                }
            }

            if (_brain.Movement.IsAutoTurning())
            {
                _brain.Movement.StopTurning();
            }
        }

        /// <summary>
        /// Collision detection always follows active. The agent follows it only when not forced
        /// off, so a forced-off agent stays disabled.
        /// </summary>
        private void SetNavigation(bool active)
        {
            _rigidbody.detectCollisions = active;
            if (!ForceOffNavMeshAgent)
            {
                _navMeshAgent.enabled = active;
            }
        }

        /// <summary>
        /// Only acts while a get-on or get-off animation flag is set.
        /// </summary>
        private void OnBeKilled(DamageStatement statement)
        {
            // ロックオン中に車両に突っ込まれた場合など、死んだキャラのカメラがかかってしまうことがある。
            if (_playingGetOnVehicleAnimation || _playingGetOffVehicleAnimation)
            {
                // 強制的に自由カメラに戻します。
                CamController.Instance.ActivateFreeLookCamera(_brain);
            }
        }

        /// <summary>
        /// Starts as INITIAL, the enum default, until the first AiInput tick.
        /// </summary>
        private State _state;
        private float _stateTime;
        /// <summary>
        /// Set once the fade-out in ON_VEHICLE completes and the seat is assigned.
        /// </summary>
        private bool _fadeCompleted;
        /// <summary>
        /// The vehicle brain the character is seated on in ON_VEHICLE. Null until the fade-out
        /// completes.
        /// </summary>
        private CharacterBrainBase _sitting;
        /// <summary>
        /// Locator pose copied in LateUpdate. Null means no pinning.
        /// </summary>
        private Transform _fixed;
        /// <summary>
        /// Counts follow ticks, not seconds.
        /// </summary>
        private float _repathTimer;
        private HumanBehavior _behavior;
        private HumanBrain _brain;
        private HumanBattleBrain _battleBrain;
        private HumanUserInput _userInput;
        private Rigidbody _rigidbody;
        private Collider _collider;
        private NavMeshAgent _navMeshAgent;
        private CharacterDitherFade _ditherFade;
        /// <summary>
        /// The vehicle remembered from IN_VEHICLE until ExitGettingOffState clears it.
        /// </summary>
        private VehicleEntity _inThisVehicle;
        private bool _forceOffNavMeshAgent;
        /// <summary>
        /// Set by the getting Enter handlers and cleared only by FinishGetOnOffVehicle.
        /// GetTransition uses it to hold the getting states.
        /// </summary>
        private bool _playingGetOnVehicleAnimation;
        private bool _playingGetOffVehicleAnimation;
        /// <summary>
        /// War flag from the previous follow update, used to detect war edges.
        /// </summary>
        private bool _lastWar;
        private float _blinded;
        public UserInputEvent _userInputActivity = new UserInputEvent();
    }
}
