/*
 * Homing bullet that steers toward Destination each physics step. Its turning strength and its
 * speed each ease from an initial to a final value over their own durations, and hits come from
 * the base sphere queries with m_radius. Once a single step would reach or pass the destination,
 * steering stops for good and the bullet keeps its last heading. With the range limit off, only a
 * hit or the base lifetime ends it.
 */
using Dogs.Character;
using Garvaren.Core;
using UnityEngine;
using static EasingLerps.Easing;

namespace Dogs.Fx
{
    public class FX_GuidedBulletBehaviour : Bullet
    {
        [SerializeField]
        private float m_radius = 0.25f;

        [HeaderAttribute("Heading")]
        [SerializeField]
        private float _initialHeading;
        [SerializeField]
        private float _finallyHeading = 180;
        [SerializeField]
        private float _timeHeading = 1f;
        [SerializeField]
        private EaseFunc _headingEaseFunc;
        [SerializeField]
        private EaseType _headingEaseType;

        [HeaderAttribute("Velocity")]
        [SerializeField]
        private bool _constantVelocity = true;
        [SerializeField]
        private float _initialVelocity = 5;
        [SerializeField]
        private float _finallyVelocity = 5;
        [SerializeField]
        private float _timeVelocity = 1f;
        [SerializeField]
        private EaseFunc _velocityEaseFunc;
        [SerializeField]
        private EaseType _velocityEaseType;

        /// <summary>
        /// Scaled time since Initialize, driving both easing curves.
        /// </summary>
        private float m_elapsedTime;
        private float m_lastMoveDistance;
        private bool m_lostControl;

        protected override void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
            SetRaycastRadius(m_radius);
            SetIgnoreOutOfRange(true);

            m_elapsedTime = 0.0f;
            m_lastMoveDistance = 0.0f;
            m_lostControl = false;
        }

        protected override void Move(out Vector3 from, out Vector3 to)
        {
            m_elapsedTime += Time.fixedDeltaTime * TimeManager.SystemTime.TimeScale;
            var vec = Destination - transform.position;
            float distance = vec.magnitude;
            // distance > 0 keeps LookRotation from receiving a zero vector.
            if (!m_lostControl && distance > 0)
            {
                // 方向の制御
                float elapsedTime = Mathf.Clamp(m_elapsedTime, 0, _timeHeading);
                // Clamping the time holds the eased value at its final setting after _timeHeading.
                float heading = EasingLerp(_headingEaseFunc, _headingEaseType, elapsedTime, _initialHeading, _finallyHeading - _initialHeading, _timeHeading);

                float diffAngle = Vector3.Angle(transform.forward, vec);
                if (diffAngle > 0)
                {
                    // 正面方向になる処理。中のLerpのmax値は補完の良い数値を調べて出した適当が値。
                    float amount = Mathf.Clamp01((heading * Time.fixedDeltaTime * TimeManager.SystemTime.TimeScale * Mathf.Clamp(diffAngle / 30, 0.1f, 12f)) / diffAngle) * diffAngle;
                    var rotation = Quaternion.LookRotation(vec.normalized);
                    transform.rotation = Quaternion.Lerp(transform.rotation, rotation, amount / diffAngle);
                }
            }

            // 速度の制御
            float eT = Mathf.Clamp(m_elapsedTime, 0, _timeVelocity);
            float velocity = EasingLerp(_velocityEaseFunc, _velocityEaseType, eT, _initialVelocity, _finallyVelocity - _initialVelocity, _timeVelocity);

            m_lastMoveDistance = velocity * Time.fixedDeltaTime * TimeManager.SystemTime.TimeScale;
            // Reaching the destination in one step sets m_lostControl, after which the heading is
            // no longer adjusted.
            if (m_lastMoveDistance >= distance)
            {
                m_lostControl = true;
            }

            from = transform.position;
            to = from + transform.forward * m_lastMoveDistance;

            // The move is committed before the base class sweeps from to to, so hits are checked
            // along the path just taken.
            transform.position = to;
        }
    }
}
