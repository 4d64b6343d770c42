/*
 * Walks a character over the ground through the NavMeshAgent on its brain's object. OnInitialize
 * fetches the agent and keeps its starting speed as the full-speed reference. Each Update, unless
 * system time is stopped, lowers the agent's speed the further the facing is from the point being
 * headed for, and turns in place when it is 90 degrees or more off. It ends the path inside the
 * brain's arrival threshold and otherwise damps leftover velocity. Moves either set a path or warp
 * at once, and the other members pass through to the agent, with the radius scaled by the object's
 * x scale.
 */
using System;
using UnityEngine;
using Pritavex.Core;
using UnityEngine.AI;
using Pritavex.Library;

namespace Pritavex.Character.Movement
{
    /// <summary>
    /// 歩行による移動を担当するもの
    /// </summary>
    public class GroundedMovement : MovementBase
    {
        /// <summary>
        /// NavMeshAgent
        /// </summary>
        protected NavMeshAgent _navMeshAgent;
        /// <summary>
        /// 移動速度
        /// </summary>
        private float _speed;
        /// <summary>
        /// NavMeshAgentにアクセスするプロパティ
        /// </summary>
        public NavMeshAgent Nav => _navMeshAgent;
        /// <summary>
        /// 外部からroot motionを切り替えられるようにする
        /// </summary>
        public bool RootMotion { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnInitialize()
        {
            // Every other member reads _navMeshAgent, so OnInitialize must run first. With
            // updateRotation off the agent never rotates the transform, which leaves facing to
            // TurnTo. Warp is only called while the agent is enabled.
            _navMeshAgent = Brain.gameObject.GetComponent<NavMeshAgent>();
            _navMeshAgent.updateRotation = false;
            _navMeshAgent.updateUpAxis = false;
            if (_navMeshAgent.enabled)
                _navMeshAgent.Warp(Brain.transform.position);
            _speed = _navMeshAgent.speed;
        }

        /// <summary>
        /// 移動先を取得するプロパティ
        /// </summary>
        public override Vector3 PositionMoveTo
        {
            get { return _navMeshAgent.steeringTarget; }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void Update()
        {
            // While system time is stopped, nothing runs, including the base update.
            if (TimeManager.SystemTime.IsStopped)
                return;

            base.Update();

            float k = 1.0f;
            if (IsAutoControlling() && !RootMotion)
            {
                // While auto-controlled without root motion, the facing error is measured toward
                // the steering point when a path exists, or toward PositionTurnTo otherwise. k = 1
                // - clamp(a/90): at 45 degrees k is 0.5 and the agent gets half of _speed; at 90
                // or more k is 0, so the agent stops and TurnTo is called. Outside this branch
                // Nav.speed keeps its last value.
                Vector3 pos = IsAutoMoving() ? PositionMoveTo : PositionTurnTo;
                float a = Utils.GetAngleOnPlane(Brain.transform.forward, pos - Brain.transform.position);
                k = 1.0f - Mathf.Clamp01(a / 90);
                if (k == 0) TurnTo(pos);
                Nav.speed = _speed * k;
            }

            if (IsAutoMoving())
            {
                // Arrival uses the flat distance from GetRemainingDistance against
                // Brain.ArrivalThreshold, not the agent's stopping distance.
                if (GetRemainingDistance() <= Brain.ArrivalThreshold)
                {
                    StopMoving();
                }
            }
            else
            {
                // Without a path, velocity shrinks by a tenth each frame, e.g. 2.0, 1.8, 1.62, so
                // the decay rate depends on frame rate.
                _navMeshAgent.velocity *= 0.9f;
            }
        }

        /// <summary>
        /// 強制瞬間移動
        /// </summary>
        /// <param name="pos">移動先</param>
        /// <param name="rot">方向</param>
        public override void ResetTransform(Vector3 pos, Quaternion rot)
        {
            // The transform and the agent are both placed, and the path is cleared so the agent
            // does not resume the old route. Pending turning is stopped before the new rotation is
            // applied.
            Brain.transform.position = pos;
            if (_navMeshAgent.enabled)
            {
                _navMeshAgent.Warp(pos);
                _navMeshAgent.ResetPath();
            }
            StopTurning();
            Brain.transform.rotation = rot;
        }

        /// <summary>
        /// 移動処理
        /// </summary>
        /// <param name="pos">移動先</param>
        /// <param name="immediately">一瞬で移動するか</param>
        protected override void MoveToProcedure(Vector3 pos, bool immediately)
        {
            // 無効のまま速度移動ならキャンセル
            if (!_navMeshAgent.enabled && !immediately) return;

            // A non-immediate move with a disabled agent has already returned above; an immediate
            // one still sets the transform.
            if (immediately)
            {
                Brain.transform.position = pos;
                if (_navMeshAgent.enabled)
                {
                    _navMeshAgent.Warp(pos);
                    _navMeshAgent.ResetPath();
                }
            }
            else
            {
                // A new path is requested only when the destination moves more than 0.2 units
                // horizontally, since 0.04 is 0.2 squared; smaller changes keep the current path.
                if (Vector3.ProjectOnPlane(_navMeshAgent.destination - pos, Vector3.up).sqrMagnitude > 0.04f)
                    _navMeshAgent.SetDestination(pos);
            }
        }

        /// <summary>
        /// 移動停止処理
        /// </summary>
        protected override void StopMovingProcedure()
        {
            if (_navMeshAgent.enabled)
                _navMeshAgent.ResetPath();
        }

        /// <summary>
        /// 自動移動中かの判定
        /// </summary>
        public override bool IsAutoMoving()
        {
            return _navMeshAgent.hasPath;
        }

        /// <summary>
        /// 目的地までの残り距離を取得
        /// </summary>
        /// <returns>距離</returns>
        public override float GetRemainingDistance()
        {
            // Returns the flat distance to the destination, and 0 when there is no path.
            if (_navMeshAgent.hasPath)
            {
                Vector3 dist = _navMeshAgent.destination - Brain.transform.position;
                dist.y = 0.0f;
                return dist.magnitude;
            }
            else
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// 目的地までの残り距離を取得
        /// </summary>
        /// <returns>距離</returns>
        public override float GetRemainingSqrDistance()
        {
            if (_navMeshAgent.hasPath)
            {
                Vector3 dist = _navMeshAgent.destination - Brain.transform.position;
                dist.y = 0.0f;
                return dist.sqrMagnitude;
            }
            else
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// 移動半径
        /// </summary>
        public override float Radius
        {
            get
            {
                // The agent's radius is in local units; multiplying by lossyScale.x gives world
                // units. For example, with scale 2, radius 0.5 reads as 1.0, and setting 1.5
                // stores 0.75.
                return _navMeshAgent.radius * Brain.transform.lossyScale.x;
            }
            set
            {
                _navMeshAgent.radius = value / Brain.transform.lossyScale.x;
            }
        }

        /// <summary>
        /// 移動速度を取得するプロパティ
        /// </summary>
        public override float Speed
        {
            get
            {
                // This is the base speed that Update multiplies by k. Setting it does not touch
                // the agent directly, so the change only reaches Nav.speed on the next
                // auto-controlled frame.
                return _speed;
            }
            set
            {
                _speed = value;
            }
        }

        /// <summary>
        /// 角速度を取得やプロパティ
        /// </summary>
        public override float AngularSpeed
        {
            get
            {
                return _navMeshAgent.angularSpeed;
            }
            set
            {
                _navMeshAgent.angularSpeed = value;
            }
        }

        /// <summary>
        /// NavMeshAgentの速度を取得
        /// </summary>
        public override Vector3 GetDesiredVelocity()
        {
            return _navMeshAgent.desiredVelocity;
        }

        /// <summary>
        /// 目的地に到着したかを判定する距離
        /// </summary>
        /// <value>距離</value>
        public override float StoppingDistance
        {
            get
            {
                return _navMeshAgent.stoppingDistance;
            }
            set
            {
                _navMeshAgent.stoppingDistance = value;
            }
        }

        /// <summary>
        /// ランダム移動
        /// </summary>
        /// <param name="center">基準位置</param>
        /// <param name="radius">基準周りの移動できる半径</param>
        public override void MoveByRandom(Vector3 center, float radius)
        {
            StopTurning();
            // Pending turning is stopped before the move so the character does not keep turning
            // toward an old point.
            MoveTo(RandomNavmeshLocation(radius, center));
        }

        /// <summary>
        /// ランダムな座標を取得
        /// </summary>
        /// <param name="radius">基準周りの移動できる半径</param>
        /// <param name="pos">基準位置</param>
        /// <returns>ランダムな座標</returns>
        public Vector3 RandomNavmeshLocation(float radius, Vector3 pos)
        {
            // The random offset lies inside a sphere, so it can also move up or down before being
            // snapped to the mesh.
            Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * radius + pos;

            NavMeshHit hit;
            Vector3 finalPosition = pos;
            // Samples within the same radius as the random offset, on area mask 1. If nothing is
            // found the result is the center.
            if (NavMesh.SamplePosition(randomDirection, out hit, radius, 1))
            {
                finalPosition = hit.position;
            }
            return finalPosition;
        }
    }
}
