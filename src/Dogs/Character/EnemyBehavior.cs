/*
 * Drives an enemy's animator and rigidbody on top of CharacterBehavior. Each update sets the
 * animator speed from the entity's speed ratio, and each physics step turns the NavMeshAgent's
 * proposed next position into a clamped rigidbody velocity, so physics moves the body. The
 * animator hook sets the walk-speed multiplier and the battle flag. Dead and Revive fire animator
 * triggers, with m_dead keeping either from firing twice in a row. Colliders are gathered once in
 * OnAwake, so RequestActivateHitCollider needs OnAwake to have run first.
 */
using Garvaren.Character;
using UnityEngine;
using UnityEngine.AI;

namespace Dogs.Character
{
    public class EnemyBehavior:CharacterBehavior
    {
        #region 他所参照

        /// <summary>
        /// Scales the walk animation in CustomUpdateAnimator, but only while walk adjustment is on
        /// and a NavMeshAgent was found.
        /// </summary>
        [SerializeField] private float m_animationSpeedMultipilier = 1.0f;
        [SerializeField] private GameObject m_footStepPrefab;
        [SerializeField] private Material m_footPrintMaterial;
        [SerializeField] private float m_footPrintSize;
        [SerializeField] private float m_trail_offset = 0.01f;
        [SerializeField] private float m_trail_width = 0.3f;
        [SerializeField] private float m_trail_time = 1.0f;
        private Transform[] m_trail_locator = new Transform[4];
        [SerializeField] private bool m_isColliderAlwaysEffective;

        #endregion

        public float AnimationSpeedMultipilier
        {
            get { return m_animationSpeedMultipilier; }
            set { m_animationSpeedMultipilier = value; }
        }

        private NavMeshAgent m_agent;

        public enum TrailType
        {
            Trail_A = 0,
            Trail_B,
            Trail_C,
        };

        [Header("Trail Setup")]
        [SerializeField]
        TrailType m_trailType;

        [SerializeField]
        private Material m_trail_material;

        bool m_enable_smoke;
        bool m_enable_trail;
        Vector3 m_prev_pos;

        #region 操作コントロールのセットアップ

        [Header("Control Setup")]

        [Tooltip("SE")]
        [SerializeField]
        private float m_seEffectiveRange = 100.0f;
        private float m_sqrSeEffectiveRange;

        [Tooltip("通常時の移動速度")]
        [SerializeField]
        private float m_moveSpeedInNormalState = 8.0f;

        [Tooltip("警戒時の移動速度")]
        [SerializeField]
        private float m_moveSpeedInCautionState = 4.0f;

        [Tooltip("戦闘時の移動速度")]
        [SerializeField]
        private float m_moveSpeedInBattleState = 8.0f;

        [Tooltip("移動速度に応じてWalkアニメーションの再生速度を調整する")]
        [SerializeField]
        private bool m_ajustWalkingAnimation = true;

        /// <summary>
        /// Divides the larger of the forward and turn amounts in CustomUpdateAnimator, so it must
        /// be nonzero. At 2.0, an amount of 3 gives a magnification of 1.5.
        /// </summary>
        [Tooltip("Walkアニメーションの再生速度がちょうど1倍速になる移動速度")]
        [SerializeField]
        private float m_ostensibleWalkingSpeed = 1.0f;

        /// <summary>
        /// ノーマルアニメーションの待機時間の下限
        /// </summary>
        [Header("Neutral Motion")]
        [SerializeField] private float m_minNeutralInterval = 10.0f;

        /// <summary>
        /// ノーマルアニメーションの待機時間の上限
        /// </summary>
        [SerializeField] private float m_maxNeutralInterval = 20.0f;

        [Tooltip("地面の法線を無視してワールド座標系の垂直を保つ")]
        [SerializeField] private bool m_ignoreGroundNormal;

        /// <summary>
        /// 発動スパンに応じて実行するトリガーの名前リスト
        /// </summary>
        [SerializeField] private string[] m_neutralTriggerNames;

        /// <summary>
        /// 次回ニュートラルアニメーションの開始までの待機時間
        /// </summary>
        private float m_nextNeutralInterval;

        /// <summary>
        /// 直前のニュートラルアニメーションから経過した時間
        /// </summary>
        private float m_neutralElapsedTime;

        public float MoveSpeedInNormalState => m_moveSpeedInNormalState;
        public float MoveSpeedInCautionState => m_moveSpeedInCautionState;
        public float MoveSpeedInBattleState => m_moveSpeedInBattleState;
        public float OstensibleWalkingSpeed => m_ostensibleWalkingSpeed;

        #endregion

        #region 行動状態

        [Header("Act Status")]
        [SerializeField]
        private bool m_dead = false;
        [SerializeField] private bool m_inBattle;

        /// <summary>
        /// m_requiredActivateHitCollider latches after the first activation request, and nothing
        /// shown resets it. m_allColliders holds every child collider, including the capsule.
        /// </summary>
        private float m_sqrRootColliderEffectiveRange;
        private bool m_requiredActivateHitCollider;
        private Collider[] m_allColliders;

        #endregion

        /// <summary>
        /// Only the first call does any work. It enables every child collider except the capsule
        /// and those on layers whose name starts with "Collision_", which keep their current state.
        /// It then enables the capsule and rigidbody collision detection.
        /// </summary>
        public void RequestActivateHitCollider()
        {
            if (!m_requiredActivateHitCollider)
            {
                m_requiredActivateHitCollider = true;
                //Capsule以外を有効化する
                for (int i = 0; i < m_allColliders.Length; i++)
                {
                    if (m_allColliders[i] != CapsuleCollider)
                    {
                        if (!LayerMask.LayerToName(m_allColliders[i].gameObject.layer).StartsWith("Collision_"))
                            m_allColliders[i].enabled = true;
                    }
                }
                CapsuleCollider.enabled = true;
                Rigidbody.detectCollisions = true;
            }
        }

        /// <summary>
        /// Walking states count as idling here too. Only the current state of layer 0 is checked,
        /// so a state being blended into during a transition is not considered.
        /// </summary>
        public override bool IsIdling()
        {
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                return true;
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle InBattle"))
                return true;
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle Diving"))
                return true;

            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
                return true;
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Walk InBattle"))
                return true;
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Walk Diving"))
                return true;
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Neutral"))
                return true;
            return false;
        }

        public bool IsInBattle
        {
            get => m_inBattle;
            set => m_inBattle = value;
        }

        protected override void OnAwake()
        {
            m_agent = GetComponent<NavMeshAgent>();
            m_allColliders = GetComponentsInChildren<Collider>();
        }

        private void OnDestroy()
        {
        }

        private void Start()
        {
        }

        private void UpdateTrail()
        {
        }

        protected override void OnUpdate()
        {
            // The entity's speed ratio scales every animation each frame; for example, 0.5 plays
            // them all at half speed.
            Animator.speed = this.Brain.GetEntity().GetSpeedRatio();
        }

        private void FixedUpdate()
        {
            // When system time has a zero delta, as when paused, the rigidbody keeps whatever
            // velocity it last had.
            if( m_agent != null && Garvaren.Core.TimeManager.SystemTime.DeltaTime > 0.0f )
            {
                var next_velocity = m_agent.nextPosition - this.transform.position;

                // Limits the step to 3 units and pulls the agent's nextPosition back to match, so
                // the agent cannot run ahead of the body. A 5-unit offset becomes 3 along the same
                // direction.
                if( next_velocity.magnitude > 3.0f )
                {
                    next_velocity = next_velocity.normalized * 3.0f;
                    m_agent.nextPosition = this.transform.position + next_velocity;
                }

                // Dividing by fixedDeltaTime makes the body cover the offset in one physics step;
                // 3 units at 0.02 s gives 150 units per second.
                Rigidbody.velocity = next_velocity / Time.fixedDeltaTime;
            }
        }

        private void LateUpdate()
        {
            if (m_trail_material != null)
            {
                UpdateTrail();
            }
        }

        public void Dead()
        {
            // The trigger fires only on the alive-to-dead change, so repeated calls do not restart
            // the death animation.
            if(m_dead == false)
                Animator.SetTrigger("Dead");
            m_dead = true;
        }

        public void Revive()
        {
            if(m_dead == true)
                Animator.SetTrigger("Revive");
            m_dead = false;
        }

        public void IntoDiving()
        {
            Animator.SetBool("Dive", true);
        }

        public void ExitDiving()
        {
            Animator.SetBool("Dive", false);
        }

        protected override void CustomUpdateAnimator()
        {
            if (m_ajustWalkingAnimation == true && m_agent != null)
            {
                // Takes the larger of the forward and turn amounts so that turning in place also
                // speeds up the walk. The result never drops below 1 times the multiplier. With
                // forward 0.6 and m_ostensibleWalkingSpeed 0.5, the magnification is 1.2; with
                // forward 0.3, it is 0.6, which is raised to 1.
                float normalizedSpeed = m_forwardAmount > m_turnAmount ? m_forwardAmount : m_turnAmount;
                normalizedSpeed /= m_ostensibleWalkingSpeed;

                float magnification = normalizedSpeed >= 1.0f ? normalizedSpeed : 1.0f;
                Animator.SetFloat("WalkAnimationSpeedMultiplier", m_animationSpeedMultipilier * magnification);
            }
            else
            {
                // Without adjustment, or without an agent, the multiplier is reset to exactly 1
                // and m_animationSpeedMultipilier is ignored.
                Animator.SetFloat("WalkAnimationSpeedMultiplier", 1.0f);
            }
            Animator.SetBool("InBattle",IsInBattle);
        }

        public Animator GetAnimator()
        {
            return Animator;
        }
    }
}
