/*
 * Flies the joint in a horizontal circle around the object, with random radius, speed, start angle
 * and direction. While m_isDiving is true, each frame also adds a timed rise, a drop toward
 * m_bottomHeight and a sweep across to the opposite side of the circle, with phase times taken
 * from the animation frame settings and the animator sped up to match. At the end of a dive the
 * offsets reset and the orbit angle jumps 180 degrees, so the model continues from where it
 * landed.
 */
using EasingLerps;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.AI;

namespace Pritavex.Character
{
    public class FlyingEnemySuddenDescent : FloatedBehavior
    {
        [SerializeField]
        private float m_bottomHeight;
        [SerializeField]
        private float m_riseHeight;
        [Header("Radius")]
        [SerializeField]
        private float m_maxRadius;
        [SerializeField]
        private float m_minRadius;
        [Header("Speed")]
        [SerializeField]
        private float m_maxMps;
        [SerializeField]
        private float m_minMps;
        [Header("Animation")]
        [Tooltip("急降下の準備でふわっと上がりきるフレーム")]
        [SerializeField]
        private int m_topFrame = 6;
        [Tooltip("急降下し始めて元の高さを通過するフレーム")]
        [SerializeField]
        private int m_flatFrame = 11;
        [Tooltip("急降下しきって底に到達するフレーム")]
        [SerializeField]
        private int m_bottomFrame = 16;
        [Tooltip("急降下を終えて元の高さに戻りきるフレーム")]
        [SerializeField]
        private int m_returnFrame = 25;
        [Tooltip("急降下アニメーションのフレーム数")]
        [SerializeField]
        private int m_frames = 25;
        [Tooltip("急降下アニメーションのFPS")]
        [SerializeField]
        private int m_animationFps = 30;
        private Animator m_animator;
        private float m_radius;
        private float m_speed;
        private float m_rotate;
        private float m_totalTime;
        private bool m_isClockwise;
        private float m_animSpeed;
        private float m_topSec;
        private float m_flatSec;
        private float m_bottomSec;
        private float m_returnSec;
        private float m_jointAngle;
        private float m_modelAngle;
        private float m_rps;
        private bool m_isDiving;
        private float m_divingTime;
        private float m_divingHeight;
        private float m_divingRadius;

        protected override void Awake()
        {
            base.Awake();
            m_animator = GetComponent<Animator>();
            NavMeshAgent navMeshAgent = GetComponent<NavMeshAgent>();
            if (navMeshAgent != null)
            {
                // Orientation is set on the joint here, so the agent must not rotate the object.
                navMeshAgent.updateRotation = false;
            }
            m_radius = Random.Range(m_minRadius, m_maxRadius);
            m_speed = Random.Range(m_minMps, m_maxMps);
            float circumference = m_radius * 2f * 3.1415927f;
            // Degrees per second: radius 5 gives a circumference of about 31.4, and a speed of
            // 15.7 completes it in 2 s, so 180 degrees per second.
            m_rotate = 360f / (circumference / m_speed);
            m_rps = m_rotate;
            // A quarter of the circumference of a circle whose radius is the orbit radius plus the
            // drop from the current height to m_bottomHeight; the dive is timed to cover it at
            // orbit speed.
            float diveArc = 3.1415927f * (m_radius + (m_height - m_bottomHeight)) / 2f;
            m_totalTime = diveArc / m_speed;
            // Animator speed that fits the clip into the dive time; with m_returnFrame 25 the
            // numerator is 2.5, so a 1.25 s dive plays at speed 2.
            m_animSpeed = m_returnFrame / 30f * 3f / m_totalTime;
            // Frame marks converted to seconds at that speed: at 30 fps and speed 2, frames 6, 11,
            // 16 and 25 fall at 0.1, about 0.18, about 0.27 and about 0.42 s.
            m_topSec = (float)m_topFrame / m_animationFps / m_animSpeed;
            m_flatSec = (float)m_flatFrame / m_animationFps / m_animSpeed;
            m_bottomSec = (float)m_bottomFrame / m_animationFps / m_animSpeed;
            m_returnSec = (float)m_returnFrame / m_animationFps / m_animSpeed;
            m_jointAngle = Random.Range(0f, 360f);
            m_isClockwise = Random.value < 0.5f;
            // Places the joint at once so it does not keep the parent's start offset for the first
            // frame.
            UpdateTransform(0f);
        }

        private void Update()
        {
            UpdateTransform(TimeManager.SystemTime.DeltaTime);
        }

        private void UpdateTransform(float deltaTime)
        {
            // Advances the orbit angle in the chosen direction and wraps it into 0 to 360.
            m_jointAngle = Mathf.Repeat(m_jointAngle + m_rps * (m_isClockwise ? 1 : -1) * deltaTime, 360f);
            float f = m_jointAngle * 3.1415927f / 180f;
            float x = (m_radius + m_divingRadius) * Mathf.Cos(f);
            float y = m_height + m_divingHeight;
            float z = (m_radius + m_divingRadius) * Mathf.Sin(f);
            m_joint.transform.localPosition = new Vector3(x, y, z);
            // Yaw follows the orbit, turned 180 degrees for anticlockwise flight, with the dive's
            // model angle added in the flight direction.
            m_joint.transform.localRotation = Quaternion.Euler(0f, 0f - m_jointAngle + (m_isClockwise ? 0f : 180f) + m_modelAngle * (m_isClockwise ? -1 : 1), 0f);
            if (!m_isDiving)
                return;
            m_animator.speed = m_animSpeed;
            // Clamped to m_returnSec so the equality test below is exactly met on the last frame
            // of the dive.
            m_divingTime = Mathf.Clamp(m_divingTime + TimeManager.SystemTime.DeltaTime, 0f, m_returnSec);
            // Before the top mark only the rise and the start of the pitch-over run; the radius
            // offset stays zero.
            if (m_divingTime < m_topSec)
            {
                m_divingRadius = 0f;
                m_divingHeight = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, 0f, m_topSec), 0f, m_riseHeight, 1f);
                m_modelAngle = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, 0f, m_flatSec), 0f, 90f, 1f);
            }
            else if (m_divingTime < m_flatSec)
            {
                // The radius offset runs from 0 toward -2 times the radius over topSec to
                // returnSec, carrying the joint through the centre to the opposite side of the
                // circle.
                m_divingRadius = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_topSec, m_returnSec), 0f, -2f * m_radius, 1f);
                m_divingHeight = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_topSec, m_bottomSec), m_riseHeight, -m_riseHeight - (m_height - m_bottomHeight), 1f);
                m_modelAngle = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, 0f, m_flatSec), 0f, 90f, 1f);
            }
            else if (m_divingTime < m_bottomSec)
            {
                m_divingRadius = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_topSec, m_returnSec), 0f, -2f * m_radius, 1f);
                m_divingHeight = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_topSec, m_bottomSec), m_riseHeight, -m_riseHeight - (m_height - m_bottomHeight), 1f);
                m_modelAngle = 90f;
            }
            else
            {
                if (!(m_divingTime <= m_returnSec))
                    return;
                m_divingRadius = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_topSec, m_returnSec), 0f, -2f * m_radius, 1f);
                // The height offset eases up from the bottom over bottomSec to returnSec.
                m_divingHeight = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_bottomSec, m_returnSec), -(m_height - m_bottomHeight), (m_height - m_bottomHeight), 1f);
                m_modelAngle = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseInOut, Normal(m_divingTime, m_bottomSec, m_returnSec), 90f, 90f, 1f);
                if (m_divingTime == m_returnSec)
                {
                    m_animator.speed = 1f;
                    m_isDiving = false;
                    m_divingRadius = 0f;
                    m_divingHeight = 0f;
                    m_modelAngle = 0f;
                    // The joint sat at radius minus twice the radius, on the far side; flipping
                    // the angle by 180 degrees with zeroed offsets puts it at the same point, so
                    // the orbit resumes without a jump.
                    m_jointAngle = Mathf.Repeat(m_jointAngle + 180f * (m_isClockwise ? 1 : -1), 360f);
                }
            }
        }

        /// <summary>
        /// Fraction of the way from s to e, unclamped: t 0.15 between 0.1 and 0.2 gives 0.5.
        /// </summary>
        private float Normal(float t, float s, float e)
        {
            return (t - s) / (e - s);
        }
    }
}
