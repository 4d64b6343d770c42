/*
 * Runs a per-enemy state machine that decides when the enemy idles, grows suspicious, fights,
 * returns to its spawner, flees or dies. Each brain tick, AiActivity calls the current state's
 * Update method. A state change goes through SetState, which runs the old state's Exit method and
 * then the new state's Enter method. The caution level builds while the player is seen and fades
 * while not, and it gates NORMAL → CAUTION → BATTLE. Each per-state AiInputOn* delegate is invoked
 * from its Update method so that another component can drive movement. GET_AWAY, DEAD and DESTROY
 * end by destroying the GameObject once CanDestroy allows it.
 */
using System;
using System.Linq;
using Pritavex.Battle;
using Pritavex.Character.Movement;
using Pritavex.Core;
using static Pritavex.Core.TimeManager;
using Pritavex.Library;
using Pritavex.Map;
using UnityEngine;

namespace Pritavex.Character
{
    public class EnemyAiController : MonoBehaviour
    {
        /// <summary>
        /// Upper bound of _cautionLevel; states compare against it with exact equality, which works
        /// because every path that reaches the top clamps or assigns to exactly this value.
        /// </summary>
        public static readonly float MAX_CAUTION_LEVEL = 100f;

        public enum State
        {
            INITIAL, // 初期値
            NORMAL, // 通常
            CAUTION, // 警戒
            BATTLE, // 戦闘
            GO_HOME, // 縄張りへ戻る
            GET_AWAY, // 逃走
            DEAD, // 死亡
            DESTROY // 強制消滅
        }

        public State AiState
        {
            get { return _state; }
        }

        /// <summary>
        /// 選択されたPlayerCharacterを発見できないようにする
        /// </summary>
        public bool CloseEyes
        {
            get { return _closeEyes; }
            set { _closeEyes = value; }
        }

        public float CautionLevel
        {
            get { return _cautionLevel; }
        }

        // -----------------------------------

        private State _state; // Enemyの状態
        /// <summary>
        /// Accumulated from SystemTime in AiActivity and zeroed on every real state change; only
        /// the GET_AWAY timing reads it.
        /// </summary>
        private float _stateTime; // Enemyの状態になってからの経過時間（秒）
        private float _cautionLevel; // 戦闘への切り替えまでに使用
        private bool _closeEyes;

        /// <summary>
        /// Invoked once per tick by the matching Update method before any transition checks; all
        /// four are cleared in OnDisable.
        /// </summary>
        public UnityEngine.Events.UnityAction AiInputOnNormal;
        public UnityEngine.Events.UnityAction AiInputOnCaution;
        public UnityEngine.Events.UnityAction AiInputOnBattle;
        public UnityEngine.Events.UnityAction AiInputOnGoHome;

        private EnemyEntity _entity;
        private EnemyBrain _brain;
        private EnemyBattleBrain _battleBrain;
        private EnemyBehavior _behavior;
        private CharacterDitherFade _ditherFade;
        private PlayMakerFSM _fsm;

        /// <summary>
        /// Both values are supplied through SetDeadEffect and passed to the fade when entering
        /// DEAD; they stay 0 if SetDeadEffect is never called.
        /// </summary>
        private float _deadDestroyDelay;
        private float _deadFadeDuration;

        /// <summary>
        /// Refreshed every tick in AiActivity, so the Update methods can dereference it without
        /// null checks.
        /// </summary>
        private CharacterBrainBase _player;
        /// <summary>
        /// Seconds of in-game time the battle target has gone unseen; compared against
        /// SightlessKeepTime.
        /// </summary>
        private float _blinded;
        /// <summary>
        /// Sub-step of the GET_AWAY sequence: 0 waits before fading, 1 waits for the fade to
        /// finish.
        /// </summary>
        private int _stageGetAway;

        public void SetDeadEffect(float deadDestroyDelay, float deadFadeDuration)
        {
            _deadDestroyDelay = deadDestroyDelay;
            _deadFadeDuration = deadFadeDuration;
        }

        private void Awake()
        {
            _brain = GetComponent<EnemyBrain>();
            _battleBrain = GetComponent<EnemyBattleBrain>();
            _behavior = GetComponent<EnemyBehavior>();
            _ditherFade = GetComponent<CharacterDitherFade>();
            _fsm = GetComponent<PlayMakerFSM>();
            // Kept disabled so that CanDestroy treats the FSM as ready unless something else
            // enables it.
            _fsm.enabled = false;
        }

        private void Start()
        {
            _entity = _brain.GetEntity();
            _battleBrain.AddBeHitListener(OnBeHit);

            // _state starts as INITIAL (the enum's first value), so this exits INITIAL, which
            // shows the dither fade, and enters NORMAL with caution zeroed.
            SetState(State.NORMAL);
        }

        private void OnEnable()
        {
            _brain.EnemyBrainActivity += AiActivity;
        }

        private void OnDisable()
        {
            _brain.EnemyBrainActivity -= AiActivity;
            AiInputOnNormal = null;
            AiInputOnCaution = null;
            AiInputOnBattle = null;
            AiInputOnGoHome = null;
        }

        /// <summary>
        /// Only INITIAL, NORMAL, CAUTION and BATTLE have exit handlers, and every state except
        /// INITIAL has an enter handler; leaving GET_AWAY, DEAD or DESTROY, or entering INITIAL,
        /// throws InvalidProgramException. Setting the current state again does nothing at all, so
        /// callers that need a reset must do it themselves, as OnForceClearCaution does.
        /// </summary>
        private void SetState(State newState)
        {
            var oldState = _state;
            _state = newState;

            if (oldState != newState)
            {
                // Exit previous state
                switch (oldState)
                {
                    case State.INITIAL: _ditherFade.Show(true); break;
                    case State.NORMAL: ExitNormalState(); break;
                    case State.CAUTION: ExitCautionState(); break;
                    case State.BATTLE: ExitBattleState(); break;
                    case State.GO_HOME: ExitGoHomeState(); break;
                    default: throw new InvalidProgramException();
                }

                // State changed. Reset StateTime.
                _stateTime = 0;

                // Enter new state
                switch (newState)
                {
                    case State.NORMAL: EnterNormalState(); break;
                    case State.CAUTION: EnterCautionState(); break;
                    case State.BATTLE: EnterBattleState(); break;
                    case State.GO_HOME: EnterGoHomeState(); break;
                    case State.GET_AWAY: EnterGetAwayState(); break;
                    case State.DEAD: EnterDeadState(); break;
                    case State.DESTROY: EnterDestroyState(); break;
                    default: throw new InvalidProgramException();
                }
            }
        }

        private void AiActivity(EnemyBehavior enemyBehavior, EnemyBrain enemyBrain)
        {
            // When no player brain is available, the whole tick is skipped, including the
            // _stateTime increment.
            _player = GameManager.Instance.GetPlayerBrain(true);
            if (_player == null)
            {
                return;
            }

            _stateTime += TimeManager.SystemTime.DeltaTime;

            switch (_state)
            {
                case State.NORMAL: UpdateNormalState(); break;
                case State.CAUTION: UpdateCautionState(); break;
                case State.BATTLE: UpdateBattleState(); break;
                case State.GO_HOME: UpdateGoHomeState(); break;
                case State.GET_AWAY: UpdateGetAwayState(); break;
                case State.DEAD: UpdateDeadState(); break;
                case State.DESTROY: UpdateDestroyState(); break;
                default: throw new InvalidProgramException();
            }
        }

        private bool CheckGoHome()
        {
            // True when the player, as measured by the spawner, has left its territory, not when
            // the enemy has.
            return !_brain.Spawner.IsPlayerInTerritory();
        }

        private bool CheckGetAway()
        {
            // True when the enemy itself is farther than TerritoryRadius from its spawner; squared
            // lengths avoid a square root.
            return (_brain.Spawner.transform.position - transform.position).sqrMagnitude >
                _brain.Spawner.TerritoryRadius * _brain.Spawner.TerritoryRadius;
        }

        /// <summary>
        /// Searches for a replacement battle target once the current one has been lost. PCs are
        /// scanned nearest first. The first one that passes the distance, territory and
        /// line-of-sight tests decides the result: it is returned if it is a living human or a
        /// vehicle with a living driver, and otherwise the method returns null without examining
        /// farther PCs.
        /// </summary>
        private CharacterBrainBase FindOtherPc()
        {
            CharacterBrainBase pc = null;

            // 最も近い PlayerCharacter から順に走査
            var pcs = GameManager.Instance.GetPcBrains();
            var sortedPcs = pcs
                .OrderBy(x => (x.transform.position - transform.position).sqrMagnitude)
                .ToList();

            foreach (var _pc in sortedPcs)
            {
                if (IsInEyesightDistance(_pc) && IsInTerritoryZone() && _brain.IsInsight(_pc.gameObject))
                {
                    if (_pc is HumanBrain)
                    {
                        if ((_pc as HumanBrain).GetEntity().Hp <= 0)
                        {
                            break;
                        }
                        else
                        {
                            pc = _pc;
                            break;
                        }
                    }
                    else if (_pc is VehicleBrain)
                    {
                        var vehicle = _pc as VehicleBrain;
                        if (vehicle.GetEntity().GetDriver() == null ||
                            vehicle.GetEntity().GetDriver().Hp <= 0)
                        {
                            break;
                        }
                        else
                        {
                            pc = _pc;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return pc;
        }

        /// <summary>
        /// 警戒レベルの更新
        /// </summary>
        /// <returns>Playerを視認しているならTrue</returns>
        private bool UpdateCausionLevel()
        {
            // The player counts as seen only if all of these hold and the eyes are not closed and
            // the brain reports line of sight.
            bool isInAngle = IsInEyesightAngle(_player.transform) &&
                             IsInEyesightDistance(_player) &&
                             IsInTerritoryZone();

            var isInsight = !_closeEyes && isInAngle && _brain.IsInsight(_player.gameObject);

            if (isInsight)
            {
                // 発見したら警戒レベルを上昇させる
                if (_entity.MasterData.CautionTimeBySecond == 0)
                {
                    _cautionLevel = MAX_CAUTION_LEVEL;
                }
                else
                {
                    // The rate fills the full range in CautionTimeBySecond seconds, scaled by
                    // ChaffCoefficient. Example: with 4 s, a coefficient of 1 and a DeltaTime of
                    // 0.02, the level rises by 0.5 per frame and reaches 100 after 4 s; the decay
                    // below uses the same rate.
                    _cautionLevel = Mathf.Clamp(
                        _cautionLevel + (TimeManager.InGameTime.DeltaTime * MAX_CAUTION_LEVEL / _entity.MasterData.CautionTimeBySecond * GameManager.Instance.ChaffCoefficient),
                        0,
                        MAX_CAUTION_LEVEL);
                }
            }
            else
            {
                // 発見できなかったら警戒レベルを下降させる
                if (_entity.MasterData.CautionTimeBySecond == 0)
                {
                    _cautionLevel = 0;
                }
                else
                {
                    _cautionLevel = Mathf.Clamp(
                        _cautionLevel - (TimeManager.InGameTime.DeltaTime * MAX_CAUTION_LEVEL / _entity.MasterData.CautionTimeBySecond * GameManager.Instance.ChaffCoefficient),
                        0,
                        MAX_CAUTION_LEVEL);
                }
            }

            return isInsight;
        }

        protected virtual void EnterNormalState()
        {
            _cautionLevel = 0;
        }

        protected virtual void UpdateNormalState()
        {
            AiInputOnNormal?.Invoke();

            // Enemies flagged NeverBattle never leave NORMAL on their own, and their caution level
            // is not updated here.
            if (_brain.GetEntity().MasterData.NeverBattle)
            {
                return;
            }

            // A level left above zero moves the enemy on at once, straight to BATTLE when it is
            // already full. Otherwise the first sighting raises the level and switches to CAUTION
            // in the same tick.
            if (_cautionLevel > 0)
            {
                var newState = (_cautionLevel == MAX_CAUTION_LEVEL) ? State.BATTLE : State.CAUTION;
                SetState(newState);
            }
            else if (UpdateCausionLevel())
            {
                SetState(State.CAUTION);
            }
        }

        protected virtual void ExitNormalState()
        {
        }

        protected virtual void EnterCautionState()
        {
            _battleBrain.SetForceDrawTargetingLine(GameManager.Instance.GetPlayerTransform());
            _battleBrain.SetCausionLineMaterial();
        }

        protected virtual void UpdateCautionState()
        {
            AiInputOnCaution?.Invoke();

            // Re-aimed every tick so the line keeps following the player while cautious.
            _battleBrain.SetForceDrawTargetingLine(GameManager.Instance.GetPlayerTransform());

            // 警戒レベルMAX、または縄張り外まで追いかけてきた
            if (_cautionLevel == MAX_CAUTION_LEVEL)
            {
                SetState(State.BATTLE);
            }
            else if (CheckGoHome())
            {
                // The player has left the territory: the enemy goes back to NORMAL if it is still
                // inside TerritoryRadius of its spawner, and otherwise walks home.
                var sqrDist = (_brain.Spawner.transform.position - transform.position).sqrMagnitude;
                var sqrRange = _brain.Spawner.TerritoryRadius * _brain.Spawner.TerritoryRadius;
                if (sqrDist <= sqrRange)
                {
                    SetState(State.NORMAL);
                }
                else
                {
                    SetState(State.GO_HOME);
                }
            }
            // 継続して警戒レベルが上がる状態
            else if (UpdateCausionLevel())
            {
                // The line is restored to full width while the player stays visible and shrunk to
                // 0 in the else branch when they are not.
                _battleBrain.ResetLineWidth();

                // 警戒レベルが最大となった、または、瞬間的に認知した場合
                if (_cautionLevel == MAX_CAUTION_LEVEL)
                {
                    _brain.Spawner.EmergencyCall(this);
                    SetState(State.BATTLE);
                }
            }
            // 継続的に発見できないので、カチャをサーチできなくなる
            else
            {
                _battleBrain.SetLineWidth(0);

                // 警戒レベルが無くなったら通常に戻る
                if (_cautionLevel == 0)
                {
                    SetState(State.NORMAL);
                }
            }
        }

        protected virtual void ExitCautionState()
        {
            // Clears the forced line, its width and material, and stops any approach started by
            // the caution input.
            _battleBrain.SetForceDrawTargetingLine(null);
            _battleBrain.ResetLineWidth();
            _battleBrain.ResetLineMaterial();
            _brain.Movement.StopMoving();
        }

        protected virtual void EnterBattleState()
        {
            // The target is the closest PC to this enemy, not necessarily _player.
            var player = GameManager.Instance.FindClosestPc(transform.position);
            _battleBrain.SetTarget(player.GetBattleBrain());

            // 見失い解除
            _blinded = 0f;

            // 戦闘状態へ移行
            _cautionLevel = MAX_CAUTION_LEVEL;

            // 戦闘状態では必ず行動するようにする
            _behavior.GetAnimator().cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }

        protected virtual void UpdateBattleState()
        {
            AiInputOnBattle?.Invoke();

            // No transitions are evaluated while an attack sequence is running, so a state change
            // never interrupts one.
            if (_battleBrain.IsInBattleActionSequence())
            {
                return;
            }

            // 警戒レベルがMAXじゃない場合
            if (_cautionLevel < MAX_CAUTION_LEVEL)
            {
                // Reached only if the level was lowered from outside, for example by
                // OnForceClearCaution; the enemy falls back to NORMAL at 0 and to CAUTION
                // otherwise.
                SetState(_cautionLevel == 0 ? State.NORMAL : State.CAUTION);
            }
            // 縄張りの外まで追いかけてきた場合
            else if (CheckGetAway())
            {
                SetState(State.GET_AWAY);
            }
            // 警戒レベルがMAX かつ、自分から行動する場合の処理
            // 継続して発見できない状態が続き、失われた視覚の経過時間が最大値以下なら継続追跡
            else if (_closeEyes || !IsInEyesightDistance(_player) || !_brain.IsInsight(_player.gameObject))
            {
                // Losing sight builds _blinded, and regaining it resets it to 0 in the else
                // branch. Example: with a SightlessKeepTime of 3, about 3 s unseen triggers the
                // retarget. If FindOtherPc finds someone, _blinded is not reset, so the search
                // repeats every tick until a target is seen again.
                _blinded += TimeManager.InGameTime.DeltaTime;
                if (_blinded >= _brain.GetEntity().MasterData.SightlessKeepTime)
                {
                    var otherPc = FindOtherPc();

                    if (otherPc != null)
                    {
                        _battleBrain.SetTarget(otherPc.GetBattleBrain());
                    }
                    else
                    {
                        SetState(State.NORMAL);
                    }
                }
            }
            else
            {
                _blinded = 0f;
            }
        }

        public float GetRemainningTimeToLost()
        {
            // Equals the full keep time while the target is visible and becomes negative after the
            // keep time has run out.
            return _brain.GetEntity().MasterData.SightlessKeepTime - _blinded;
        }

        protected virtual void ExitBattleState()
        {
            // Resetting caution here means any state left after battle starts from 0 unless its
            // own logic raises it.
            _blinded = 0f;
            _cautionLevel = 0;
            _battleBrain.SetTarget(null);
            _brain.Movement.StopMoving();

            // 戦闘状態でカリング対象とする設定に戻す
            _behavior.GetAnimator().cullingMode = AnimatorCullingMode.CullCompletely;
        }

        protected virtual void EnterGoHomeState()
        {
            _cautionLevel = 0;
        }

        protected virtual void UpdateGoHomeState()
        {
            AiInputOnGoHome?.Invoke();

            // 警戒レベルがMAX かつ、自分から行動する場合の処理
            if (_cautionLevel > 0)
            {
                var newState = (_cautionLevel == MAX_CAUTION_LEVEL) ? State.BATTLE : State.CAUTION;
                SetState(newState);
            }
            else if (UpdateCausionLevel())
            {
                SetState(State.CAUTION);
            }

            var sqrDist = (_brain.Spawner.transform.position - transform.position).sqrMagnitude;
            // Arrival uses HomeRadius, which is separate from the TerritoryRadius used to decide
            // whether to go home.
            var sqrRange = _brain.Spawner.HomeRadius * _brain.Spawner.HomeRadius;
            if (sqrDist <= sqrRange)
            {
                SetState(State.NORMAL);
                return;
            }
        }

        protected virtual void ExitGoHomeState()
        {
        }

        protected virtual void EnterGetAwayState()
        {
            _battleBrain.ReadyToDestroyObject();

            // The escape direction points from the camera through the enemy, flattened onto the
            // horizontal plane, so the enemy moves away from the viewer.
            var targetDir = transform.position - CamController.Instance.Camera.transform.position;
            targetDir.y = 0;

            if (_brain.Movement is GroundedMovement)
            {
                // Candidate point 30 units away. A ray cast from 7 units above it, reaching 20
                // units down against field collision, finds the ground, and the NavMesh is then
                // sampled within 2 units of the hit. If either step fails, the enemy only turns
                // toward the point.
                var target = transform.position + (targetDir.normalized * 30.0f);
                var onGround = false;
                if (Physics.Raycast(target + (Vector3.up * 7f), Vector3.down, out var hit, 20.0f,
                    LayerMask.GetMask(Const.FIELD_COLLISION)))
                {
                    if (UnityEngine.AI.NavMesh.SamplePosition(hit.point, out var navHit, 2f, UnityEngine.AI.NavMesh.AllAreas))
                    {
                        onGround = true;
                        target = navHit.position;
                    }
                }

                if (onGround)
                {
                    _brain.Movement.MoveTo(target);
                }
                else
                {
                    _brain.Movement.TurnTo(target);
                }
            }
            else if (_brain.Movement is FloatedMovement)
            {
                // Floating movers need no ground check and head 100 units along the same
                // direction.
                var target = transform.position + (targetDir.normalized * 100.0f);
                _brain.Movement.MoveTo(target);
            }

            _stageGetAway = 0;
        }

        protected virtual void UpdateGetAwayState()
        {
            switch (_stageGetAway)
            {
                case 0:
                    // Waits 1.5 s after entering GET_AWAY, counted by _stateTime, so the escape
                    // movement is visible before the 3-unit Hide fade begins.
                    if (_stateTime > 1.5f)
                    {
                        _stageGetAway = 1;
                        _ditherFade.Hide(3);

                        // もしパーティルがあったら、予定時間になったら止める
                        StopParticle();
                    }
                    break;
                case 1:
                    // Stays in stage 1 until the fade and the FSM both allow destruction.
                    if (CanDestroy())
                    {
                        Destroy(gameObject);
                    }
                    break;
                default:
                    break;
            }
        }

        protected virtual void EnterDeadState()
        {
            _brain.Movement.ResetMovement();
            _battleBrain.ReadyToDestroyObject();
            // Uses the values given to SetDeadEffect.
            _ditherFade.Hide(_deadFadeDuration, false, _deadDestroyDelay);

            // もしパーティルがあったら、予定時間になったら止める
            StopParticle();

            try
            {
                // For NeverBattle enemies, every child collider except those on the "Hit" layer
                // becomes a trigger. Any exception is swallowed so that the rest of the death
                // sequence is not aborted.
                if (_entity.MasterData.NeverBattle)
                {
                    var cols = GetComponentsInChildren<Collider>();
                    foreach (var col in cols)
                    {
                        if (col.gameObject.layer != LayerMask.NameToLayer("Hit"))
                        {
                            col.isTrigger = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual void UpdateDeadState()
        {
            if (CanDestroy())
            {
                Destroy(gameObject);
            }
        }

        protected virtual void EnterDestroyState()
        {
            _battleBrain.ReadyToDestroyObject();
            _ditherFade.Hide(1);

            // もしパーティルがあったら、予定時間になったら止める
            StopParticle();
        }

        protected virtual void UpdateDestroyState()
        {
            if (CanDestroy())
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Destruction waits until the dither fade, if there is one, has finished hiding the enemy,
        /// and the PlayMaker FSM is absent, disabled or in its "Ready" state.
        /// </summary>
        protected bool CanDestroy()
        {
            return (_ditherFade == null || _ditherFade.IsHidden)
                && (_fsm == null || _fsm.enabled == false || _fsm.ActiveStateName == "Ready");
        }

        protected virtual bool IsInEyesightAngle(Transform player)
        {
            // EyesightAngle is the full cone width, so each side gets half; for example, 120
            // allows up to 60° either way from forward.
            return Utils.GetAngleOnPlane(transform.forward, player.position - transform.position) <= _entity.EyesightAngle / 2;
        }

        private bool IsInEyesightDistance(CharacterBrainBase player)
        {
            return Utils.GetCharaToCharaDistance(_brain, player) <= _entity.EyesightDistance;
        }

        private bool IsInTerritoryZone()
        {
            // The spawner's squared distance to the player can be NaN, which counts as outside.
            // Being exactly at the radius also counts as outside because the comparison is strict.
            var sqrDist = _brain.Spawner.SqrDistanceFromPlayer;
            if (float.IsNaN(sqrDist))
            {
                return false;
            }

            var range = _brain.Spawner.TerritoryRadius;
            return sqrDist < range * range;
        }

        private void OnBeHit(DamageStatement statement)
        {
            var defender = statement.Defender as BattleBrainBase;
            // Damage events for other battle brains are ignored.
            if (defender != null && defender == _battleBrain)
            {
                if (!statement.Defender.IsDead)
                {
                    // Terminal states are excluded, both because SetState cannot leave them and
                    // because a fleeing or dying enemy should not re-engage.
                    if (_state != State.GET_AWAY && _state != State.DEAD && _state != State.DESTROY)
                    {
                        // 警戒レベルがMAXになってない場合、仲間を呼ぶ
                        if (_entity.MasterData.SeekHelp && _cautionLevel < MAX_CAUTION_LEVEL)
                        {
                            _brain.Spawner.EmergencyCall(this);
                        }

                        if (!_brain.GetEntity().MasterData.NeverBattle)
                        {
                            // 攻撃を受けたら、戦闘に入る
                            SetState(State.BATTLE);
                        }
                    }
                }
                else
                {
                    // 通常時に殺すと、フラグ管理FSMを呼ぶ
                    if (_state == State.NORMAL)
                    {
                        GameManager.Instance.IncrementFlag("SF_RECORD_SURPRISE_KILL");
                        if (GameManager.Instance.GetIntegerFlag("SF_RECORD_SURPRISE_KILL") >= 100)
                        {
                            GameManager.Instance.UnlockTrophy("MMXR_5L96QTCD");
                        }
                        if (GameManager.Instance.GetIntegerFlag("SF_RECORD_SURPRISE_KILL") >= 1000)
                        {
                            GameManager.Instance.UnlockTrophy("MMXR_QCX3OIQZ");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the alive-hit path of OnBeHit but does not check NeverBattle, so it forces
        /// battle even for those enemies.
        /// </summary>
        public void SetStateBattle()
        {
            var isNotTargeted =
                _state != State.GET_AWAY &&
                _state != State.DEAD &&
                _state != State.DESTROY;

            if (isNotTargeted)
            {
                // 警戒レベルがMAXになってない場合、仲間を呼ぶ
                if (_entity.MasterData.SeekHelp && _cautionLevel < MAX_CAUTION_LEVEL)
                {
                    _brain.Spawner.EmergencyCall(this);
                }

                // 攻撃を受けたら、戦闘に入る
                SetState(State.BATTLE);
            }
        }

        public void OnEmergencyCall()
        {
            // Noncooperative enemies ignore allies' calls. This path does not call EmergencyCall
            // itself.
            var isNotTargeted =
                !_entity.MasterData.Noncooperative &&
                _state != State.GET_AWAY &&
                _state != State.DEAD &&
                _state != State.DESTROY;

            if (isNotTargeted)
            {
                SetState(State.BATTLE);
            }
        }

        public void OnForceClearCaution()
        {
            // Zeroed explicitly because SetState(NORMAL) from NORMAL would not run
            // EnterNormalState.
            _cautionLevel = 0;
            SetState(State.NORMAL);
        }

        public void ForceGetAway()
        {
            var isNotTargeted =
                _state != State.GET_AWAY &&
                _state != State.DEAD &&
                _state != State.DESTROY;

            if (isNotTargeted)
            {
                SetState(State.GET_AWAY);
            }
        }

        /// <summary>
        /// Unlike the other public entry points, this does not check the current state first.
        /// </summary>
        public void ForceDestroy()
        {
            SetState(State.DESTROY);
        }

        public void Dead()
        {
            var isNotTargeted =
                _state != State.GET_AWAY &&
                _state != State.DEAD &&
                _state != State.DESTROY;

            if (isNotTargeted)
            {
                SetState(State.DEAD);
            }
        }

        private void StopParticle()
        {
            var particles = GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                if (particle != null)
                {
                    // もしパーティルがあったら、予定時間になったら止める
                    particle.loop = false;
                }
            }
        }
    }
}
