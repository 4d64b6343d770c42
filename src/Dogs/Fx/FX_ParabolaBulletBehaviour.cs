/*
 * Lobbed bullet that travels from its launch position to the destination dropped to height 0. It
 * covers m_speed units per second of lifetime along the straight ground line while a height curve
 * lifts it. The peak sits at m_topDistanceRatio of the way and is m_magnitude * m_topHeightRatio
 * high. On reaching the end it calls Hit at its position and halts whatever Hit returns; sweeps
 * during flight can stop it earlier.
 */
using Dogs.Character;
using UnityEngine;

namespace Dogs.Fx
{
    public class FX_ParabolaBulletBehaviour : Bullet
    {
        [HeaderAttribute("Parabola")]
        [SerializeField]
        private float m_topDistanceRatio = 0.6f;
        [SerializeField]
        private float m_topHeightRatio = 0.3f;
        [SerializeField]
        private float m_speed = 10;
        [SerializeField]
        private bool m_updateRotation = true;

        private Vector3 m_start;
        private Vector3 m_end;
        private Vector3 m_vector;
        private Vector3 m_anchor;
        private float m_magnitude;
        private float m_magnitude1half;
        private float m_magnitude2half;

        protected override void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
            m_start = from;
            m_end = to;
            m_end.y = 0;
            m_vector = m_end - m_start;
            // The anchor lies on the line, so the two part lengths add up to m_magnitude. Example:
            // length 10 and ratio 0.6 give parts 6 and 4, with a 3-unit peak at 6.
            m_anchor = m_start + m_vector * m_topDistanceRatio;
            m_magnitude = m_vector.magnitude;
            m_magnitude1half = (m_anchor - m_start).magnitude;
            m_magnitude2half = (m_anchor - m_end).magnitude;
        }

        protected override void Move(out Vector3 from, out Vector3 to)
        {
            float distance = Mathf.Clamp(m_speed * Lifetime, 0, m_magnitude);
            // Clamp returns m_magnitude exactly at the end, so this equality test holds there; a
            // zero-length shot lands on the first step.
            if (distance == m_magnitude)
            {
                from = transform.position;
                to = transform.position;
                Hit(Source, transform.position, null);
                StopLoop();
                return;
            }

            float radian;
            // Both branches give sin(radian) of 0 at the ends and 1 at the anchor, so the two
            // halves meet at the peak.
            if (distance <= m_magnitude1half)
            {
                radian = Mathf.Acos(1.0f - (distance / m_magnitude1half));
            }
            else
            {
                radian = Mathf.Acos((distance - m_magnitude1half) / m_magnitude2half);
            }

            float height = m_magnitude * m_topHeightRatio * Mathf.Sin(radian);

            var flatPoint = m_start + m_vector * (distance / m_magnitude);
            to = flatPoint + (height * Vector3.up);
            from = transform.position;
            transform.position = to;

            if (m_updateRotation)
            {
                transform.rotation = Quaternion.LookRotation(to - from, Vector3.up);
            }
        }
    }
}
