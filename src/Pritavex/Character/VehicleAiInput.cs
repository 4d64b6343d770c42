/*
 * Runs a vehicle through a state machine driven by the VehicleBrain activity callback. Each
 * callback works out the state from the scene, the vehicle's damage, its driver, its ownership and
 * the war flag. When the state changes it runs the old state's exit handler and the new state's
 * enter handler, then runs the current state's update. Each enter handler sets the same switches
 * to that state's mix: physics or trigger colliders, NavMeshAgent or NavMeshObstacle,
 * interactability, dither fade, camera-overlap check and flashlight. Initialize must run before
 * any callback, because it caches the components and subscribes.
 */
using UnityEngine;

using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Interact;
using Pritavex.Library;
using Pritavex.Map;
using UnityEngine.AI;

namespace Pritavex.Character
{
    [RequireComponent(typeof(VehicleBrain))]
    public class VehicleAiInput : MonoBehaviour
    {
        static readonly float REPATH_INTERVAL = 0.1f;

        public enum State
        {
            INITIAL,
            NOT_OWNED,  // トレードシップ
            NO_DRIVER,  // 運転手がいない
            MANUAL,     // 乗っている
            FOLLOW,     // 追従
            HIDING,     // 仮想空間に隠れている
            BROKEN,      // 大破した
            DEAD_DRIVER     // 運転手が死んでいる
        }

        /// <summary>
        /// INITIAL is only the starting value: GetTransition never returns it, and SetState throws
        /// if asked to enter it from any other state.
        /// </summary>
        State _state = State.INITIAL;
        float _stateTime = 0;
        float _repathTimer = 0;

        VehicleBehavior _behavior = null;
        VehicleBrain _brain = null;
        VehicleBattleBrain _battleBrain = null;
        VehicleUserInput _userInput = null;
        Rigidbody _rigidbody = null;
        NavMeshAgent _agent = null;
        NavMeshObstacle _obstacle = null;
        CharacterDitherFade _ditherFade = null;
        ActionTarget _actionTarget = null;
        Collider[] _colliders = null;
        /// <summary>
        /// Lets OnDestroy unsubscribe only when Initialize has cached _brain and subscribed, so
        /// destroying an uninitialized component never touches a null brain.
        /// </summary>
        bool _initialized = false;
        /// <summary>
        /// Stationary time and callback count used by the NO_DRIVER and BROKEN update to decide
        /// when to freeze the parked body; both are reset on entering NO_DRIVER and whenever the
        /// vehicle moves.
        /// </summary>
        float _parkingSecond = 0;
        int _parkingCount = 0;

        public State AiState => _state;

        // ManualのときのPermitMovementを受け取る
        //  manual_permit_movement(VehicleBehavior behavior, VehicleBrain brain, bool permit_movement)
        public UnityEngine.Events.UnityAction<VehicleBehavior, VehicleBrain, bool> UserInputActivity
        { get; set; }

        public void Initialize()
        {
            _initialized = true;

            // エレメントを取得
            _behavior = GetComponent<VehicleBehavior>();
            _brain = GetComponent<VehicleBrain>();
            _battleBrain = GetComponent<VehicleBattleBrain>();
            _userInput = GetComponent<VehicleUserInput>();
            _rigidbody = GetComponent<Rigidbody>();
            _ditherFade = GetComponent<CharacterDitherFade>();
            _colliders = GetComponentsInChildren<Collider>();
            _agent = GetComponent<NavMeshAgent>();
            _actionTarget = GetComponent<ActionTarget>();
            _obstacle = GetComponent<NavMeshObstacle>();

            // 通知を登録
            _brain.VehicleBrainActivity += AiInput;

            // Enters the first real state at once; because _state is still INITIAL, no exit
            // handler runs.
            SetState(GetTransition());
        }

        void OnDestroy()
        {
            if (_initialized)
            {
                // 通知を解除
                _brain.VehicleBrainActivity -= AiInput;
            }
        }

        /// <summary>
        /// Checks run in priority order and the first match wins, so a wrecked vehicle reports
        /// BROKEN even while the leader sits in it, and the IRONBASE scene check overrides
        /// everything else.
        /// </summary>
        State GetTransition()
        {
            HumanEntity leader = GameManager.Instance.GetLeaderHumanEntity(true);
            HumanEntity driver = _brain.GetEntity().GetDriver();

            if (MapJumpManager.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                // IRONBASEで大破してると、LASTまで乗っていた人がIRONBASEを経由して消えるときに消えずらいので仕方なく
                return State.NO_DRIVER;
            }

            if (_battleBrain.IsDead)
            {
                return State.BROKEN;
            }

            // Only an Hp of exactly zero counts as a dead driver.
            if (driver != null && driver.Hp == 0)
            {
                // ドライバーが死んだ場合の動作
                return State.DEAD_DRIVER;
            }

            // Reached only when the driver is alive; a null driver is skipped here even when the
            // leader is also null.
            if (driver != null && leader == driver && driver.IsRiding)
            {
                return State.MANUAL;
            }

            // An unowned vehicle reports NOT_OWNED even when it also has no driver, because this
            // check comes first.
            if (_brain.GetEntity().IsOwned == false)
            {
                return State.NOT_OWNED;
            }

            if (driver == null)
            {
                return State.NO_DRIVER;
            }

            // An owned vehicle whose driver is someone other than the riding leader hides outside
            // war and follows during war.
            if (BattleManager.IsInWar == false)
            {
                // テレコメ時は隠れる
                return State.HIDING;
            }

            return State.FOLLOW;
        }

        // 状態遷移
        public void SetState(State newState)
        {
            // Re-requesting the current state does nothing, so the per-callback re-evaluation
            // never reruns enter handlers.
            if (_state != newState)
            {
                // exit
                switch (_state)
                {
                    case State.NOT_OWNED: ExitNotOwnedState(); break;
                    case State.NO_DRIVER: ExitNoDriverState(); break;
                    case State.MANUAL: ExitManualState(); break;
                    case State.FOLLOW: ExitFollowState(); break;
                    case State.HIDING: ExitHidingState(); break;
                    // BROKEN has no handlers of its own and reuses the NO_DRIVER enter, update and
                    // exit handlers.
                    case State.BROKEN: ExitNoDriverState(); break;
                    case State.DEAD_DRIVER: ExitDeadDriverState(); break;
                    case State.INITIAL: break;
                    default: throw new System.InvalidProgramException();
                }
                _stateTime = 0;

                // enter
                switch (newState)
                {
                    case State.NOT_OWNED: EnterNotOwnedState(); break;
                    case State.NO_DRIVER: EnterNoDriverState(); break;
                    case State.MANUAL: EnterManualState(); break;
                    case State.FOLLOW: EnterFollowState(); break;
                    case State.HIDING: EnterHidingState(); break;
                    case State.BROKEN: EnterNoDriverState(); break;
                    case State.DEAD_DRIVER: EnterDeadDriverState(); break;
                    default: throw new System.InvalidProgramException();
                }
                // _state changes only after the enter handler returns, so during the enter handler
                // _state still holds the previous state.
                _state = newState;
            }
        }

        // ビークル入力ハンドラ
        void AiInput(VehicleBehavior behavior, VehicleBrain brain, bool permitMovement)
        {
            // 状態時間を更新
            _stateTime += TimeManager.InGameTime.DeltaTime;

            // 状態遷移判定
            SetState(GetTransition());

            // 毎フレーム処理
            switch (_state)
            {
                // The update runs on the state just chosen, so a transition and the new state's
                // first update happen in the same callback.
                case State.NOT_OWNED: UpdateNotOwnedState(); break;
                case State.NO_DRIVER: UpdateNoDriverState(); break;
                case State.MANUAL: UpdateManualState(permitMovement); break;
                case State.FOLLOW: UpdateFollowState(); break;
                case State.HIDING: UpdateHidingState(); break;
                case State.BROKEN: UpdateNoDriverState(); break;
                case State.DEAD_DRIVER: UpdateDeadDriverState(); break;
                default: throw new System.InvalidProgramException();
            }
        }

        #region NotOwned

        // デフォルト緊急停止
        protected virtual void EnterNotOwnedState()
        {
            // Leaves the vehicle as a plain physical body, not interactable, with Show(0) on the
            // fade, while the other visible states use Show(1).
            Stop();

            // 本物
            SwitchPhysics(true);
            SwitchAgent(false);

            _actionTarget.Interactable = false;

            _ditherFade.Show(0);

            _behavior.SetNoCheckCameraOverlap(false);
            _behavior.FlashLight = HumanBehavior.FlashLightSwitch.OFF;
        }

        // 放置前提
        protected virtual void UpdateNotOwnedState()
        {
        }

        // 動くようにする
        protected virtual void ExitNotOwnedState()
        {
            // Turning the agent back on also turns the NavMeshObstacle off (see SwitchAgent).
            SwitchAgent(true);
        }

        #endregion

        #region NoDriver

        // デフォルト緊急停止
        protected virtual void EnterNoDriverState()
        {
            Stop();

            // 本物
            SwitchPhysics(true);
            SwitchAgent(false);

            // NO_DRIVER, and so BROKEN, is the only state that makes the vehicle interactable.
            _actionTarget.Interactable = true;

            _ditherFade.Show(1);

            _behavior.SetNoCheckCameraOverlap(false);
            _behavior.FlashLight = HumanBehavior.FlashLightSwitch.OFF;

            _parkingSecond = 0;
            _parkingCount = 0;
        }

        // 放置前提
        protected virtual void UpdateNoDriverState()
        {
            // Counts as parked below 0.1 units per second; any faster movement resets both
            // counters.
            if (_rigidbody.velocity.magnitude < 0.1f)
            {
                // 停車
                _parkingSecond += TimeManager.SystemTime.DeltaTime;
                _parkingCount++;
            }
            else
            {
                // 移動
                _parkingSecond = 0;
                _parkingCount = 0;
            }

            // Freezes the body only after more than 3 seconds of system time and more than 30
            // stationary callbacks; at 60 callbacks a second the time limit decides (about 180
            // calls), while at 5 a second the count decides (31 calls, about 6.2 s).
            _rigidbody.isKinematic = (3 < _parkingSecond && 30 < _parkingCount);
        }

        // 動くようにする
        protected virtual void ExitNoDriverState()
        {
            SwitchAgent(true);
        }

        #endregion

        #region DeadDriver

        // デフォルト緊急停止
        protected virtual void EnterDeadDriverState()
        {
            Stop();

            // 本物
            SwitchPhysics(true);
            SwitchAgent(false);

            _actionTarget.Interactable = false;

            _ditherFade.Show(1);

            _behavior.SetNoCheckCameraOverlap(false);
            // Unlike NO_DRIVER, the flashlight stays on AUTO.
            _behavior.FlashLight = HumanBehavior.FlashLightSwitch.AUTO;
        }

        // 放置前提
        protected virtual void UpdateDeadDriverState()
        {
        }

        // 動くようにする
        protected virtual void ExitDeadDriverState()
        {
            // Runs on any transition out of DEAD_DRIVER; besides restoring the agent, it brings
            // the vehicle back near the player when it is too far away.
            SwitchAgent(true);

            // ドライバーが死んだ場合はPLと離れていたらPLの近くに移動する
            Transform player = GameManager.Instance.GetPlayerTransform(true);
            if (player != null)
            {
                // The distance threshold is read from Const and differs between dungeon and field
                // maps.
                float distanceLimit = FieldController.IsDungeon() ? Const.Get("TOO_FAR_AWAY_DUNGEON_THRESHOLD") : Const.Get("TOO_FAR_AWAY_FIELD_THRESHOLD");
                if (Vector3.Distance(player.transform.position, this.transform.position) > distanceLimit)
                {
                    // PLから20m-25mのあたりの近い位置
                    Library.Utils.FindSafePositionForVehicle(out Vector3 pos, out Quaternion rot, player.transform.position, Random.Range(0.0f, 360.0f), 20, 5, Random.Range(0.0f, 360.0f));

                    // 車を移動
                    _brain.Movement.MoveToImmediate(pos);
                    this.transform.rotation = rot;
                    // Uses the bool overload of Show after the jump.
                    _ditherFade.Show(true);
                }
            }
        }

        #endregion

        #region Manual

        // Man2WolfのmoveEnemyに依存
        protected virtual void EnterManualState()
        {
            // Enables user input, and ExitManualState disables it again.
            _userInput.SetEnable(true);

            // ユーザーからの操作を受け付ける
            //  ユーザーからの操作を受け付けるときは物理挙動するのは鉄板
            SwitchPhysics(true);
            // Physics and the agent are both on, so the rigidbody carries the vehicle while the
            // agent remains available.
            SwitchAgent(true);

            Stop();

            _actionTarget.Interactable = false;

            _ditherFade.Show(1);

            _behavior.SetNoCheckCameraOverlap(false);
            _behavior.FlashLight = HumanBehavior.FlashLightSwitch.AUTO;
        }

        // Man2WolfのmoveEnemyに依存
        //  permit_movement=true
        protected virtual void UpdateManualState(bool permitMovement)
        {
            // Movement in MANUAL comes only from this delegate; with no subscriber the vehicle
            // receives no input.
            if (UserInputActivity != null)
            {
                UserInputActivity(_behavior, _brain, permitMovement);
            }
        }

        // Man2WolfのmoveEnemyに依存
        protected virtual void ExitManualState()
        {
            _userInput.SetEnable(false);
        }

        #endregion

        #region Follow

        // 追従開始
        protected virtual void EnterFollowState()
        {
            _repathTimer = REPATH_INTERVAL;

            // 物理挙動もすることはある
            SwitchPhysics(true);
            SwitchAgent(true);

            _actionTarget.Interactable = false;

            // 移動はNavMeshAgentが計算する
            _agent.updatePosition = false;
            _agent.updateRotation = false;

            // Stop comes after the agent is enabled and set to not move the transform itself, so
            // any auto move left from the previous state is cancelled before following begins.
            Stop();

            _ditherFade.Show(1);

            _behavior.SetNoCheckCameraOverlap(false);
            _behavior.FlashLight = HumanBehavior.FlashLightSwitch.AUTO;
        }

        // 追従中
        protected virtual void UpdateFollowState()
        {
            // The agent only simulates; its offset from the transform becomes the rigidbody
            // velocity in units per second (an offset of 0.5 ahead gives 0.5 per second). This
            // line runs before the early returns below, so it applies even while stopped.
            _rigidbody.velocity = _agent.nextPosition - this.transform.position;

            // A vehicle that cannot move is stopped, but one inside a battle action sequence keeps
            // whatever movement that sequence set.
            if (_battleBrain.IsCannotMoving())
            {
                Stop();
                return;
            }
            if (_battleBrain.IsInBattleActionSequence())
            {
                return;
            }

            CharacterBrainBase playerBrain = GameManager.Instance.GetPlayerBrain(true);
            if (playerBrain == null)
            {
                Stop();
                return;
            }

            // While running away, the vehicle follows the player's battle brain instead of its own
            // target.
            var target = BattleManager.Runaway ? playerBrain.GetBattleBrain() : _battleBrain.GetTarget();
            if (target != null)
            {
                float distance;
                float line;

                if (target is EnemyBattleBrain)
                {
                    EnemyBattleBrain enemyBattleBrain = target as EnemyBattleBrain;
                    distance = Utils.GetCharaToCharaDistance(enemyBattleBrain.GetBrain(), _brain);
                    // Keeps 65% of the enemy's distancing limit; a limit of 10 gives a stop line
                    // of 6.5.
                    line = enemyBattleBrain.GetBrain().GetEntity().MasterData.DistancingLimit * 0.65f;
                }
                else
                {
                    distance = Utils.GetCharaToCharaDistance(target.GetBrain(), _brain);
                    // Any non-enemy target uses a fixed stop line of 3.
                    line = 3.0f;
                }

                // The vehicle stops only when it is both inside the line and has the target in
                // sight; otherwise it keeps closing in.
                if (distance <= line && _brain.IsInsight(target.gameObject))
                {
                    // お己の射程内にいたときは接近しない
                    Stop();
                }
                else
                {
                    _brain.Movement.MoveTo(target.transform.position);
                }
            }
            else
            {
                Stop();
            }

            // 地面の傾きに合わせて向きを補間する
            var mask = LayerMask.GetMask(Const.FIELD_COLLISION);
            // Casts 2 units down from 1 unit above the pivot, so ground is found from 1 unit above
            // the pivot to 1 unit below it.
            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out var hit, 2.0f, mask))
            {
                Quaternion rot;
                // With a pending agent step and a target, the vehicle turns toward the target;
                // otherwise it keeps its own yaw. In both cases it tilts to the ground normal.
                if (_agent.nextPosition != this.transform.position && target != null)
                {
                    rot =
                        Quaternion.FromToRotation(Vector3.up, hit.normal) *
                        Quaternion.AngleAxis(Quaternion.LookRotation(target.transform.position - this.transform.position).eulerAngles.y, Vector3.up);
                }
                else
                {
                    rot =
                        Quaternion.FromToRotation(Vector3.up, hit.normal) *
                        Quaternion.AngleAxis(this.transform.rotation.eulerAngles.y, Vector3.up);
                }

                // Each callback covers 5% of the remaining rotation, so turning eases in over many
                // frames.
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, rot, 0.05f);
            }
        }

        // 追従攻撃終了
        protected virtual void ExitFollowState()
        {
            // Leaves a dynamic body and drops the agent's path so the next state starts without a
            // stale destination.
            _rigidbody.isKinematic = false;

            _agent.updatePosition = false;
            _agent.updateRotation = false;
            _agent.ResetPath();
        }

        #endregion

        #region Hiding

        // 仮想空間へ
        protected virtual void EnterHidingState()
        {
            Stop();

            SwitchPhysics(false);
            // forceObstacleOff turns off the obstacle as well as the agent, so the hidden vehicle
            // carves nothing out of the navmesh.
            SwitchAgent(false, true);

            // The behavior stays disabled until ExitHidingState turns it back on.
            _behavior.enabled = false;

            _actionTarget.Interactable = false;

            _ditherFade.Hide(1);

            _behavior.SetNoCheckCameraOverlap(true);
            _behavior.FlashLight = HumanBehavior.FlashLightSwitch.OFF;
        }

        // 放置
        protected virtual void UpdateHidingState()
        {
            // フェードを置いたままシナリオでテレコする場合を考慮して
            if (_ditherFade.IsHidden)
            {
                // Once fully faded out, the vehicle stays on the player every callback, or on the
                // player's last vehicle while the player is out of it, so the later reappearance
                // happens near the player.
                var playerBrain = GameManager.Instance.GetPlayerBrain(true);
                if (playerBrain is HumanBrain)
                {
                    var entity = ((HumanBrain)playerBrain).GetEntity();
                    if (!entity.IsRiding && entity.GetLastVehicle() != null)
                    {
                        var vehicle = GameManager.Instance.FindVehicleGameObject(entity.GetLastVehicle());
                        if (vehicle != null)
                        {
                            playerBrain = vehicle;
                        }
                    }
                }

                // The check covers a missing player brain and a missing last vehicle, since either
                // leaves no point to follow.
                if (playerBrain != null)
                {
                    this.transform.position = playerBrain.transform.position;
                    this.transform.rotation = playerBrain.transform.rotation;
                }
            }
        }

        // 仮想空間から復帰
        protected virtual void ExitHidingState()
        {
            // The argument is false here, while the other player lookups in this class pass true.
            var playerBrain = GameManager.Instance.GetPlayerBrain(false);

            // PLの近くの安全な位置
            Utils.FindSafePositionForVehicle(out Vector3 pos, out Quaternion rot, playerBrain.transform.position, playerBrain.transform.rotation.eulerAngles.y, 0, 5, Random.Range(0.0f, 360.0f));

            // 車を移動
            SwitchAgent(true);
            // The agent is enabled before ResetTransform places the vehicle.
            _brain.Movement.ResetTransform(pos, rot);
            _brain.GetComponent<Rigidbody>().velocity = Vector3.zero;
            _behavior.enabled = true;
        }

        #endregion

        /// <summary>
        /// Cancels any auto move or auto turn and zeroes the control input; every enter handler
        /// calls this.
        /// </summary>
        void Stop()
        {
            // 自動移動を中止する
            if (_brain.Movement.IsAutoMoving()) _brain.Movement.StopMoving();
            if (_brain.Movement.IsAutoTurning()) _brain.Movement.StopTurning();
            _brain.SetControl(0.0f, 0.0f, false);
        }

        // navmeshagent で目標位置を指定したときに次の移動先を求める
        Vector3 FindNextPoint(Vector3 target)
        {
            var path = new NavMeshPath();
            if (_agent.CalculatePath(target, path) && path.status == NavMeshPathStatus.PathComplete)
            {
                if (path.corners.Length > 1)
                {
                    if ((path.corners[0] - transform.position).magnitude < 5)
                    {
                        return path.corners[1];
                    }
                }
                return path.corners[0];
            }
            return target;
        }

        /// <summary>
        /// When off, colliders become triggers, collisions stop and the body turns kinematic with
        /// zero velocity; when on, all of this is reversed.
        /// </summary>
        void SwitchPhysics(bool active)
        {
            foreach (var collider in _colliders)
            {
                collider.isTrigger = !active;
            }
            _rigidbody.detectCollisions = active;
            _rigidbody.isKinematic = !active;
            if (!active)
            {
                _rigidbody.velocity = Vector3.zero;
            }
        }

        /// <summary>
        /// Keeps the agent and obstacle exclusive: one is on whenever the other is off, unless
        /// forceObstacleOff turns both off.
        /// </summary>
        void SwitchAgent(bool active, bool forceObstacleOff = false)
        {
            _agent.enabled = active;
            _obstacle.enabled = !active && !forceObstacleOff;
        }
    }
}
