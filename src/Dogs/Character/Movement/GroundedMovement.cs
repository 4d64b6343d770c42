using UnityEngine;
using UnityEngine.AI;
using Pritavex.Character.Movement;

namespace Dogs.Character.Movement
{
    /// <summary>
    /// 캐릭터의 지상 이동을 담당하는 컴포넌트. MovementBase를 상속받아 캐릭터의 이동, 회전, 목표 위치로의 이동 등을 처리합니다.
    /// NavMeshAgent를 활용해 자동 경로 탐색 및 장애물 회피 기능 제공
    /// 쿼터부 뷰 + 지상 전용 캐릭터 이동 제어 로직 포함
    /// </summary>
    public class GroundedMovement : MovementBase
    {
        /// <summary>
        /// NavMeshAgent (Used for physical movement)
        /// </summary>
        protected NavMeshAgent _navMeshAgent = null;
        // Getter
        public NavMeshAgent Nav { get { return _navMeshAgent; } }
        /// <summary>
        /// Means applying animation's movements to character
        /// </summary>
        public bool RootMotion { get; set; }

        protected override void OnInitialize()
        {
        }

        /// <summary>
        /// 다음 우회해야 할 지점
        /// </summary>
        public override Vector3 PositionMoveTo
        {
            get
            {
                // This is the next corner on the path, not the final destination.
                return _navMeshAgent.steeringTarget;
            }
        }

        protected override void Update()
        {
        }

        /// <summary>
        /// 캐릭터 위치/회전 초기화 + NavMeshAgent 재배치
        /// </summary>
        public override void ResetTransform(Vector3 pos, Quaternion rot)
        {
            Brain.transform.position = pos;
            // Warp keeps an enabled agent from pulling the character back to its old spot.
            // ResetPath drops the route it was following.
            if (_navMeshAgent.enabled)
            {
                _navMeshAgent.Warp(pos);
                _navMeshAgent.ResetPath();
            }
            StopTurning();
            Brain.transform.rotation = rot;
        }

        /// <summary>
        /// NavMeshAgent를 이용한 이동 (즉시 / 점진적 이동 선택 가능)
        /// </summary>
        protected override void MoveToProcedure(Vector3 pos, bool immediately)
        {
            {
                // A gradual move needs an enabled agent. An immediate move still sets the
                // transform.
                if (!_navMeshAgent.enabled && !immediately)
                    return;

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
                    // This compares horizontal distance only, and 0.04 is 0.2 squared. For
                    // example, a destination at (1,0,0) and a new target at (1.1,5,1.1) differ by
                    // 0.02 squared, so no new path is requested.
                    if (Vector3.ProjectOnPlane(Nav.destination - pos, Vector3.up).sqrMagnitude > 0.04f)
                        _navMeshAgent.SetDestination(pos);
                }
            }
        }

        /// <summary>
        /// 이동 중지
        /// </summary>
        protected override void StopMovingProcedure()
        {
            if (_navMeshAgent.enabled)
            {
                _navMeshAgent.ResetPath();
            }
        }

        /// <summary>
        /// 자동 이동 중인지 여부
        /// </summary>
        public override bool IsAutoMoving()
        {
            return _navMeshAgent.hasPath;
        }

        /// <summary>
        /// 남은 이동 거리 구하기
        /// </summary>
        public override float GetRemainingDistance()
        {
            if (_navMeshAgent.hasPath)
            {
                // This is the straight-line distance to the destination, not the length along the
                // path's corners. Height is ignored.
                Vector3 delta = _navMeshAgent.destination - Brain.transform.position;
                delta.y = 0f;
                return delta.magnitude;
            }
            return 0f;
        }

        /// <summary>
        /// This is the squared version, for comparisons without a square root.
        /// </summary>
        public override float GetRemainingSqrDistance()
        {
            if (_navMeshAgent.hasPath)
            {
                Vector3 delta = _navMeshAgent.destination - Brain.transform.position;
                delta.y = 0f;
                return delta.sqrMagnitude;
            }
            return 0f;
        }

        /// <summary>
        /// 이동 유닛 반지름 (NavMesh 에이전트 사용 중임). Transform 스케일 값을 보정해줌
        /// </summary>
        public override float Radius
        {
            get
            {
                // The agent radius is local and scaled by x only. A radius of 0.5 at x scale 2
                // gives 1.
                return _navMeshAgent.radius * Brain.transform.lossyScale.x;
            }
            set
            {
                _navMeshAgent.radius = value / Brain.transform.lossyScale.x;
            }
        }

        /// <summary>
        /// 이동 속도
        /// </summary>
        private float _speed;
        /// <summary>
        /// This value is only stored. The agent's own speed is never changed here.
        /// </summary>
        public override float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        /// <summary>
        /// 회전 속도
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
        /// NavMesh 원하는 속도
        /// </summary>
        public override Vector3 GetDesiredVelocity()
        {
            return _navMeshAgent.desiredVelocity;
        }

        /// <summary>
        /// 도달 판정 거리
        /// </summary>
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
        /// 랜덤하게 움직이기
        /// </summary>
        public override void MoveByRandom(Vector3 center, float radius)
        {
            StopTurning();

            MoveTo(RandomNavmeshLocation(radius, center));
        }

        /// <summary>
        ///  네비메시 위치의 랜덤한값
        /// </summary>
        public Vector3 RandomNavmeshLocation(float radius, Vector3 pos)
        {
            // 반지름 안쪽의 랜덤한 값
            Vector3 randomDirection = Random.insideUnitSphere * radius + pos;
            // The random point can lie above or below the mesh, so it is snapped to the nearest
            // mesh point within radius.
            NavMeshHit hit;    // 네비메시 위치 
            Vector3 finalPosition = pos;
            // Area mask 1 samples the first navigation area only.
            if (UnityEngine.AI.NavMesh.SamplePosition(randomDirection, out hit, radius, 1))
            {
                finalPosition = hit.position;
            }
            // This returns the center when no mesh point lies within radius.
            return finalPosition;
        }
    }
}
