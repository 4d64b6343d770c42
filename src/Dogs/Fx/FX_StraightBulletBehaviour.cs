/*
 * Bullet that moves along its forward direction, flattened onto the horizontal plane, at
 * m_velocity units per second of scaled time. It detects hits with base sphere sweeps of m_radius,
 * and the base range limit applies.
 */
using Dogs.Character;
using Garvaren.Core;
using UnityEngine;

namespace Dogs.Fx
{
    public class FX_StraightBulletBehaviour : Bullet
    {
        [SerializeField]
        private float m_radius = 0.25f;
        [SerializeField]
        private float m_velocity = 20f;

        protected override void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
            SetRaycastRadius(m_radius);
        }

        protected override void Move(out Vector3 from, out Vector3 to)
        {
            from = transform.position;
            var forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
            // Example: velocity 20 with a 0.02 s step at time scale 1 moves 0.4 units.
            var vector = forward * m_velocity * Time.fixedDeltaTime * TimeManager.SystemTime.TimeScale;
            to = transform.position + vector;
            transform.position = to;
        }
    }
}
