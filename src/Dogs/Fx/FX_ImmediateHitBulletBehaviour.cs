/*
 * Disables itself in OnInitialize, so the base FixedUpdate does not run after initialization: no
 * movement, limit checks or sweeps. Move only reports launch point to destination.
 */
using Dogs.Character;
using UnityEngine;

namespace Dogs.Fx
{
    public class FX_ImmediateHitBulletBehaviour : Bullet
    {
        protected override void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
            enabled = false;
        }

        protected override void Move(out Vector3 from, out Vector3 to)
        {
            from = LaunchPoint;
            to = Destination;
        }

        private void Update()
        {
        }
    }
}
