/*
 * Bullet that hits only through its own trigger colliders. OnInitialize switches to the
 * character-only mask, turns off the range limit and hands over m_colliders, so the base class
 * never runs sphere queries for it. Each physics step, Move applies the configured per-second
 * translation, rotation and scale growth in local space. After m_lifespan seconds of lifetime it
 * halts through StopLoop.
 */
using Dogs.Character;
using Garvaren.Core;
using UnityEngine;

namespace Dogs.Fx
{
    /// <summary>
    /// 当たり判定を発生させるだけの弾
    /// </summary>
    public class FX_ColliderBulletBehaviour : Bullet
    {
        [SerializeField]
        private Collider[] m_colliders;
        [HeaderAttribute("Collider")]
        [SerializeField]
        private float m_lifespan = 0.5f;

        [SpaceAttribute]
        [SerializeField]
        private float m_translateX;
        [SerializeField]
        private float m_translateY;
        [SerializeField]
        private float m_translateZ;
        [SpaceAttribute]
        [SerializeField]
        private float m_rotateX;
        [SerializeField]
        private float m_rotateY;
        [SerializeField]
        private float m_rotateZ;
        [SpaceAttribute]
        [SerializeField]
        private float m_scaleX;
        [SerializeField]
        private float m_scaleY;
        [SerializeField]
        private float m_scaleZ;

        private Vector3 m_translate;
        private Vector3 m_rotate;
        private Vector3 m_scale;
        private Vector3? m_initialScale;


        protected float Lifespan => m_lifespan;

        protected override void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
            SetMeleeLayerMask();
            SetIgnoreOutOfRange(true);
            SetColliders(m_colliders);

            // The prefab scale is captured on the first Initialize and restored on later ones,
            // because Move keeps growing localScale during each shot.
            if (!m_initialScale.HasValue)
            {
                m_initialScale = transform.localScale;
            }
            else
            {
                transform.localScale = m_initialScale.Value;
            }
            m_translate = new Vector3(m_translateX, m_translateY, m_translateZ);
            m_rotate = new Vector3(m_rotateX, m_rotateY, m_rotateZ);
            m_scale = new Vector3(m_scaleX, m_scaleY, m_scaleZ);
        }

        protected override void Move(out Vector3 from, out Vector3 to)
        {
            from = transform.position;
            // Rates are per second: with m_scaleX 2 and a 0.02 s step at time scale 1, the x scale
            // grows by 0.04.
            float value = Time.fixedDeltaTime * TimeManager.SystemTime.TimeScale;
            transform.Translate(m_translate * value, Space.Self);
            transform.Rotate(m_rotate * value, Space.Self);
            transform.localScale += m_scale * value;
            to = transform.position;

            // FixedUpdate has already advanced Lifetime before Move, so this halts within the step
            // in which it reaches m_lifespan.
            if (Lifetime >= m_lifespan)
            {
                StopLoop();
            }
        }
    }
}
