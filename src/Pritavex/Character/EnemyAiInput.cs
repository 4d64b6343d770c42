/*
 * Moves the enemy in response to the AI controller's per-state delegates, which it subscribes to
 * in Start. In NORMAL it waits, follows the spawner's route waypoints, or wanders to random points
 * around the spawner after randomized pauses. In CAUTION and BATTLE it approaches the player or
 * target until within DistancingLimit with line of sight, and then only turns to face them. In
 * GO_HOME it walks back to the spawner. The move type comes from SetMoveType and the starting
 * waypoint from InitCurrentWayPoint, so both should be set before the first NORMAL tick.
 */
using System;
using Pritavex.Battle;
using Pritavex.Core;
using static Pritavex.Core.TimeManager;
using Pritavex.Library;
using Pritavex.Map;
using UnityEngine;

namespace Pritavex.Character
{
    public class EnemyAiInput : MonoBehaviour
    {
        [Header("待機条件フラグ ※無指定時は無効")]
        [Tooltip("条件を満たすならWAIT。1つ以上の条件を設定している場合のみ有効。")]
        [SerializeField] private ConditionFlag.FlagType _forceWaitFlagType;
        /// <summary>
        /// Forced waiting is evaluated only when this array has at least one entry;
        /// _forceWaitFlagType picks how the flags are combined.
        /// </summary>
        [SerializeField] private ConditionFlag[] _forceWaitFlags;

        /// <summary> 巡回ルート </summary>
        private RoutePath _routePaths;
        private GameObject _routePathObject;
        /// <summary>
        /// Mean pause between random moves; each actual pause is drawn from 0.5 to 1.5 times this
        /// value, which is 1 to 3 seconds for 2.
        /// </summary>
        private float _waitTime = 2f;

        /// <summary> 移動タイプい(SpawnerBaseを参照) </summary>
        private SpawnerBase.MoveType _moveType;
        /// <summary>
        /// Seconds of SystemTime spent idle since the last random move.
        /// </summary>
        private float _moveTime;

        /// <summary> 現在の経由地 </summary>
        private int _currentWayPoint;

        /// <summary> 現在の経由地までの距離 </summary>
        private float _distanceSpawner;

        /// <summary> 次の移動開始時刻（待機シーケンスを経て移動に遷移する速度を調節するため） </summary>
        private float _nextWaitTime;

        private EnemyBehavior _behavior;
        private EnemyBrain _brain;
        private EnemyAiController _aiController;
        private BattleBrainBase _battleBrain;
        private CharacterBrainBase _characterBrain;

        // -----------------------------------

        public void InitCurrentWayPoint(int index)
        {
            _currentWayPoint = index;
        }

        private void Start()
        {
            _behavior = GetComponent<EnemyBehavior>();
            _brain = GetComponent<EnemyBrain>();
            _characterBrain = GetComponent<CharacterBrainBase>();
            _battleBrain = _brain.GetComponent<BattleBrainBase>();
            _aiController = GetComponent<EnemyAiController>();
            _aiController.AiInputOnNormal += OnNormalInput;
            _aiController.AiInputOnCaution += OnCautionInput;
            _aiController.AiInputOnBattle += OnBattleInput;
            _aiController.AiInputOnGoHome += OnGoHomeInput;

            // The stopping distance uses the narrow threshold, while AtWayPoint checks against
            // ArrivalThreshold.
            _brain.Movement.StoppingDistance = _brain.NarrowArrivalThreshold;

            _nextWaitTime = UnityEngine.Random.Range(
                _waitTime * 0.5f,
                _waitTime * 1.5f);
        }

        protected virtual void OnNormalInput()
        {
            // 徘徊時のスピードを設定
            _brain.Movement.Speed = _behavior.MoveSpeedInNormalState;

            // 動いていない時の処理を行うかどうか
            var moveType = _moveType;
            // The override applies only to this tick's local copy; _moveType itself is unchanged,
            // so patrolling resumes once the flags no longer hold.
            if (_forceWaitFlags.Length > 0 &&
                ConditionFlag.CheckFlag(_forceWaitFlags, _forceWaitFlagType))
            {
                moveType = SpawnerBase.MoveType.WAIT;
            }

            switch (moveType)
            {
                case SpawnerBase.MoveType.WAIT:
                    _brain.Movement.StopMoving();
                    break;
                case SpawnerBase.MoveType.ONEWAY:
                case SpawnerBase.MoveType.AROUND:
                    // 巡回中で動いていない場合
                    // 一定のルートを巡回するタイプ
                    if (!_brain.Movement.IsAutoMoving())
                    {
                        _routePathObject = _brain.Spawner.GetRouteObject();
                        if (_routePathObject != null)
                        {
                            _routePaths = _routePathObject.GetComponent<RoutePath>();

                            var target = transform.position;
                            // 現在の経由地点に到着しているかどうか
                            if (AtWayPoint())
                            {
                                NextWayPoint(_brain.Spawner);
                            }

                            // 現在の経由地点に移動
                            target = GetCurrentWayPoint();
                            _brain.Movement.MoveTo(target);
                        }
                        else
                        {
                            // ルートが無いので停止する
                            _brain.Movement.StopMoving();
                        }
                    }
                    break;
                case SpawnerBase.MoveType.RANDOM:
                    // 範囲徘徊タイプ
                    if (!_brain.Movement.IsAutoMoving())
                    {
                        // 時間経過に応じた処理
                        _moveTime += TimeManager.SystemTime.DeltaTime;

                        // 定数を超えたら、ランダム値を超えたら次の移動先をランダム
                        if (_moveTime >= _nextWaitTime)
                        {
                            // 目的地に移動
                            _brain.Movement.MoveByRandom(
                                _brain.Spawner.transform.position,
                                _brain.Spawner.HomeRadius);

                            // 次の移動開始時間
                            _moveTime = 0;
                            _nextWaitTime = UnityEngine.Random.Range(
                                _waitTime * 0.5f,
                                _waitTime * 1.5f);
                        }
                    }
                    break;
            }
        }

        protected virtual void OnCautionInput()
        {
            _brain.Movement.Speed = _behavior.MoveSpeedInCautionState;
            var player = GameManager.Instance.GetPlayerBrain(false);

            // 徐々に距離を詰める
            // 接敵していない場合
            var distance = Utils.GetCharaToCharaDistance(player, _brain);
            var limit = _brain.GetEntity().MasterData.DistancingLimit;
            // Inside the limit with line of sight, the enemy holds position and faces the player;
            // otherwise it keeps approaching.
            if (distance <= limit && _brain.IsInsight(player.gameObject))
            {
                _brain.Movement.TurnTo(player.transform.position);
            }
            else
            {
                _brain.Movement.MoveTo(player.transform.position);
            }
        }

        protected virtual void OnBattleInput()
        {
            _brain.Movement.Speed = _behavior.MoveSpeedInBattleState;

            // Movement is left alone during an attack sequence. The battle target takes priority
            // over the player when one is set.
            if (_battleBrain != null && !_battleBrain.IsInBattleActionSequence())
            {
                var player = (_battleBrain.GetTarget() != null)
                    ? _battleBrain.GetTarget().GetComponent<CharacterBrainBase>()
                    : GameManager.Instance.GetPlayerBrain(false);

                // 徐々に距離を詰める
                // 接敵していない場合
                var distance = Utils.GetCharaToCharaDistance(player, _brain);
                var limit = _brain.GetEntity().MasterData.DistancingLimit;
                if (distance <= limit && _brain.IsInsight(player.gameObject))
                {
                    _brain.Movement.TurnTo(player.transform.position);
                }
                else
                {
                    _brain.Movement.MoveTo(player.transform.position);
                }
            }
        }

        protected virtual void OnGoHomeInput()
        {
            _brain.Movement.Speed = _behavior.MoveSpeedInNormalState;
            _brain.Movement.MoveTo(_brain.Spawner.transform.position);
        }

        /// <summary>
        /// 現在の経由地に到着しているか
        /// </summary>
        private bool AtWayPoint()
        {
            // The height difference is dropped, so a waypoint above or below the enemy still
            // counts as reached.
            var dir = transform.position - GetCurrentWayPoint();
            dir.y = 0;
            _distanceSpawner = dir.magnitude;

            return _distanceSpawner <= _characterBrain.ArrivalThreshold;
        }

        private Vector3 GetCurrentWayPoint()
        {
            return _routePaths.GetWayPoint(_currentWayPoint);
        }

        private void NextWayPoint(SpawnerBase spawnerBase)
        {
            // OneWay|AroundかRandomかでモードを分ける
            if (!spawnerBase.IsRouteRandom)
            {
                NextWayPointByOrder(spawnerBase);
            }
            else
            {
                NextWayPointByRandom();
            }
        }

        /// <summary>
        /// Only ONEWAY and AROUND advance here; any other move type leaves the index unchanged.
        /// </summary>
        private void NextWayPointByOrder(SpawnerBase spawnerBase)
        {
            if (_moveType == SpawnerBase.MoveType.ONEWAY)
            {
                // When the current waypoint is the last one (for example index 4 of 5), a one-way
                // walker is destroyed and the spawner is asked to spawn again immediately.
                if (_currentWayPoint + 1 == _routePaths.GetWayPointCount())
                {
                    // 最後の地点に到着したら消滅する
                    _aiController.ForceDestroy();
                    // 消えて次スポーンへ移行
                    spawnerBase.ForceSpawnNow(null);
                }
                _currentWayPoint = _routePaths.GetNextIndex(_currentWayPoint);
                _routePaths.SetRoutePathType(RoutePath.RoutePathType.ONEWAY);
            }
            else if (_moveType == SpawnerBase.MoveType.AROUND)
            {
                _currentWayPoint = _routePaths.GetNextIndex(_currentWayPoint);
                _routePaths.SetRoutePathType(RoutePath.RoutePathType.AROUND);
            }
        }

        private void NextWayPointByRandom()
        {
            // Unity's integer Random.Range excludes its upper bound, so any index from 0 to
            // count−1 can be picked, including the current one.
            _currentWayPoint = UnityEngine.Random.Range(0, _routePaths.GetWayPointCount());
        }

        public void SetMoveType(SpawnerBase.MoveType moveType)
        {
            _moveType = moveType;
        }
    }
}
