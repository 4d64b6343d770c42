/*
 * Collider bullet that also drives a LineRenderer's width over its lifespan. The width grows from
 * zero over m_showDuration, holds at the prefab widths, then shrinks to zero during the last
 * m_hideDuration seconds. Movement, collision and the lifespan stop come from the collider base;
 * m_horizontal also flattens the facing onto the horizontal plane each step.
 */
using Dogs.Character;
using UnityEngine;

namespace Dogs.Fx
{
    public class FX_LaserBulletBehaviour : FX_ColliderBulletBehaviour
    {
        [Header("Laser")]
        [SerializeField]
        private LineRenderer m_lineRenderer;
        [SerializeField]
        private bool m_horizontal = false;
        [SerializeField]
        private float m_showDuration = 0.3f;
        [SerializeField]
        private float m_hideDuration = 0.5f;

        /// <summary>
        /// The prefab widths are read only on the first Initialize, because later shots start with
        /// the widths the previous fade left behind.
        /// </summary>
        private bool m_firstInitialize = true;
        private float m_initialStartWidth = 1.0f;
        private float m_initialEndWidth = 1.0f;
        private float m_startWidth;
        private float m_endWidth;


        protected override void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
            base.OnInitialize(source, from, to, noHit);
            if (m_firstInitialize)
            {
                m_firstInitialize = false;
                m_initialStartWidth = m_lineRenderer.startWidth;
                m_initialEndWidth = m_lineRenderer.endWidth;
            }
        }


        protected override void Move(out Vector3 from, out Vector3 to)
        {
            base.Move(out from, out to);
            if (m_horizontal)
            {
                var forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
                transform.LookAt(transform.position + forward, Vector3.up);
            }

            float startWidth = 0f;
            float endWidth = 0f;
            // The widening branch wins when the two windows overlap. With the defaults (lifespan
            // 0.5, show 0.3, hide 0.5), a lifetime of 0.15 gives half width, and 0.4 falls to the
            // narrowing branch with 1 - 0.4 / 0.5 = 0.2 of full width.
            if (Lifetime <= m_showDuration)
            {
                float value = Lifetime;
                startWidth = m_initialStartWidth * value / m_showDuration;
                endWidth = m_initialEndWidth * value / m_showDuration;
            }
            else if (Lifetime >= Lifespan - m_hideDuration)
            {
                var value = Mathf.Clamp(Lifetime - (Lifespan - m_hideDuration), 0, m_hideDuration);
                startWidth = m_initialStartWidth * (1.0f - value / m_hideDuration);
                endWidth = m_initialEndWidth * (1.0f - value / m_hideDuration);
            }
            else
            {
                startWidth = m_initialStartWidth;
                endWidth = m_initialEndWidth;
            }
            m_lineRenderer.startWidth = startWidth;
            m_lineRenderer.endWidth = endWidth;
        }
    }
}
