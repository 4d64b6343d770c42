/*
 * Draws a beam with a LineRenderer from the bullet toward the target and makes it longer each
 * frame until it reaches the aim point. If any statement lands, reaching the target calls Hit,
 * which applies damage, shows the impact and starts fading the beam's width to zero before
 * destroying the object. If all statements miss, the beam passes the target: LostAndRelease
 * freezes the aim point, and the beam keeps extending until a scene collision or the end of a
 * one-second window stops it.
 */
using static Pritavex.Core.TimeManager;
using Pritavex.Battle;
using UnityEngine;
using EasingLerps;

namespace Pritavex.Effect.Bullet
{
    public class FX_LaserBulletBehaviour : FX_BulletBehaviourBase
    {
        [Header("Required Component")]
        [SerializeField] private LineRenderer _lineRenderer;
        [Header("Velocity")]
        [SerializeField] private float _velocity = 100f;
        [Header("Vanish")]
        [SerializeField] private float _vanishDuration = 0.5f;
        [SerializeField] private Easing.EaseFunc _vanishEaseFunc = Easing.EaseFunc.None;
        [SerializeField] private Easing.EaseType _vanishEaseType = Easing.EaseType.InOut;
        /*
         * Option
         */

        [Header("Option")]
        [SerializeField] private bool _penetration = false;

        /*
         * Internal
         */

        private float _lifetime = 0f;
        /// <summary>
        /// Stays negative until LostAndRelease runs; after that it holds the lifetime at which a
        /// missed beam starts to vanish.
        /// </summary>
        private float _lostLifetime = -1f;
        private Vector3? _lostPosition = null;
        private bool _vanish = false;
        private float _laserLength = 0f;
        private float _vanishingTime = 0f;
        private float _startWidth = 0f;
        private float _endWidth = 0f;
        private bool _isCalledOnReleaseEvent = false;
        /*
         * MonoBehaviour Event
         */
        void Awake()
        {
            // Both ends start at the muzzle, and the line stays hidden until Growing first draws
            // it.
            _lineRenderer.SetPosition(0, transform.position);
            _lineRenderer.SetPosition(1, transform.position);
            _lineRenderer.enabled = false;
        }
        void Update()
        {
            _lifetime += SystemTime.DeltaTime;
            if (!_vanish)
            {
                if (!_lostPosition.HasValue)
                {
                    Growing(Target.HitLocatorPosition + TargetOffset);
                }
                else
                {
                    // A missed beam keeps growing toward the frozen point for one second and then
                    // fades.
                    if (_lifetime >= _lostLifetime)
                    {
                        _vanish = true;
                    }
                    else
                    {
                        Growing(_lostPosition.Value);
                    }
                }
            }
            else
            {
                // The clamp lets the equality check below be reached. The widths ease from the
                // values saved by Hit down to zero, e.g. with a 0.5 s duration they reach zero
                // after half a second and the object is destroyed.
                _vanishingTime = Mathf.Clamp(_vanishingTime + SystemTime.DeltaTime, 0f, _vanishDuration);
                var currentStartWidth = Easing.EasingLerp(_vanishEaseFunc, _vanishEaseType, _vanishingTime, _startWidth, -_startWidth, _vanishDuration);
                var currentEndWidth = Easing.EasingLerp(_vanishEaseFunc, _vanishEaseType, _vanishingTime, _endWidth, -_endWidth, _vanishDuration);
                _lineRenderer.startWidth = currentStartWidth;
                _lineRenderer.endWidth = currentEndWidth;
                if (_vanishingTime == _vanishDuration)
                {
                    Destroy(gameObject); // こいつだけはキャッシングしたくないねぇ～
                }
            }
        }
        private void Growing(Vector3 targetPosition)
        {
            var diff = targetPosition - transform.position;
            var distance = diff.magnitude;
            var maxLength = 0f;
            RaycastHit? hit = null;
            // The beam looks for the target's own collider only while it is still aiming at a live
            // target, so it ends at the surface point and not at the locator.
            if (_lostLifetime < 0f)
            {
                if (Target.IsAlive)
                {
                    var hits = Physics.RaycastAll(transform.position, diff.normalized, distance, LayerMask.GetMask("Hit"));
                    for (var i = 0; i < hits.Length; ++i)
                    {
                        var go = hits[i].rigidbody != null ? hits[i].rigidbody.gameObject : hits[i].collider.gameObject;
                        if (go == Target.Object)
                        {
                            hit = hits[i];
                            break;
                        }
                    }
                }
                diff = (hit.HasValue ? hit.Value.point : targetPosition) - transform.position;
                distance = diff.magnitude;
                // Penetration leaves the length uncapped, so the beam can run through the target
                // and past it.
                if (_penetration)
                {
                    maxLength = float.MaxValue;
                }
                else
                {
                    maxLength = distance;
                }
            }
            else
            {
                maxLength = float.MaxValue;
            }
            // Growth uses in-game time, e.g. a velocity of 100 at 0.05 s adds 5 units. A target 20
            // units away is then reached on the fourth frame, where the cap holds the length at 20
            // so the check below succeeds.
            _laserLength = Mathf.Clamp(_laserLength + _velocity * InGameTime.DeltaTime, 0f, maxLength);
            // Facing the aim point makes transform.forward match the beam, which the scene ray
            // below relies on.
            transform.LookAt(targetPosition);
            _lineRenderer.SetPosition(0, transform.position);
            _lineRenderer.SetPosition(1, transform.position + diff.normalized * _laserLength);
            _lineRenderer.enabled = true;
            if (!IsAllMiss())
            {
                // A landing beam hits as soon as its length covers the distance, with both an
                // impact effect and damage.
                if (_laserLength >= diff.magnitude)
                {
                    Hit(hit.HasValue ? hit.Value.point : targetPosition, diff.normalized, false, true);
                }
            }
            else
            {
                // A missing beam releases when it reaches the target and keeps going; a scene
                // collision just beyond its tip ends it as a miss with an impact.
                if (_laserLength >= diff.magnitude)
                {
                    LostAndRelease();
                }
                if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit2, _laserLength + .5f, SceneCollisions))
                {
                    Hit(hit2.point, diff.normalized, true, true);
                }
                else if (_lostPosition.HasValue && _lifetime > _lostLifetime)
                {
                    Hit(hit.HasValue ? hit.Value.point : targetPosition, diff.normalized, true, false);
                }
            }
        }
        /// <summary>
        /// This runs once: it freezes the aim point and, unless NoHitProcess, fires the release
        /// callback and applies damage, so queued damage is applied even on a miss.
        /// </summary>
        private void LostAndRelease()
        {
            if (!_lostPosition.HasValue)
            {
                // Freezing the aim here keeps the beam on a fixed line once the target has been
                // passed, even if the target moves.
                _lostPosition = Target.HitLocatorPosition + TargetOffset;
                _lostLifetime = _lifetime + 1f;
                _isCalledOnReleaseEvent = true;
                if (!NoHitProcess)
                {
                    OnReleased?.Invoke(this);
                    ApplyDamageStatements();
                }
            }
        }
        private void Hit(Vector3 point, Vector3 normal, bool miss, bool explosion)
        {
            // Switches Update to the vanish branch and saves the current widths as the starting
            // values of the fade.
            _vanish = true;
            _vanishingTime = 0f;
            _startWidth = _lineRenderer.startWidth;
            _endWidth = _lineRenderer.endWidth;
            LostAndRelease();
            if (!NoHitProcess)
            {
                if (explosion)
                {
                    OnHit?.Invoke(this, point, normal, false);
                }
                if (!miss)
                {
                    // Repeated calls are harmless because ApplyDamageStatements runs only once,
                    // and LostAndRelease above may already have applied the statements.
                    ApplyDamageStatements();
                }
                // When the target is itself a bullet, that bullet is told it was intercepted.
                if (Target.Object != null)
                {
                    var t = Target.Object.GetComponent<FX_BulletBehaviourBase>();
                    if (t != null)
                    {
                        t.Intercepted();
                    }
                }
            }
        }
    }
}
