/*
 * Flies a homing projectile. Once Initialize has run, each frame it turns toward the target's hit
 * locator plus offset at an eased rate, speeds up along an eased curve, and raycasts ahead for the
 * target's hit collider. On reaching or overshooting the target, or on passing it after being
 * marked lost, it records _lostControlTime; from then on it flies straight and only tests scene
 * collisions. Release raises OnReleased once, Hit settles the impact effect, the damage and the
 * removal, and StopLoop lets the particles finish.
 */
using EasingLerps;
using Pritavex.Battle;
using static Pritavex.Core.TimeManager;
using UnityEngine;

namespace Pritavex.Effect.Bullet
{
    public class FX_GuidedBulletBehaviour : FX_BulletBehaviourBase
    {
        [Header("Heading")]
        [SerializeField, Range(0, 1)] private float _initialHeading = 0f;
        [SerializeField] private float _timeHeading = 1f;
        [SerializeField] private Easing.EaseFunc _headingEaseFunc = Easing.EaseFunc.None;
        [SerializeField] private Easing.EaseType _headingEaseType = Easing.EaseType.InOut;
        [Header("Velocity")]
        [SerializeField] private float _initialVelocity = 100f;
        [SerializeField] private float _maxVelocity = 100f;
        [SerializeField] private float _timeVelocity = 1f;
        [SerializeField] private Easing.EaseFunc _velocityEaseFunc = Easing.EaseFunc.None;
        [SerializeField] private Easing.EaseType _velocityEaseType = Easing.EaseType.InOut;
        [Header("Release")]
        [SerializeField] private bool _release = false;
        [SerializeField] private float _timeToRelease = 2f;

        [Header("Miss")]
        [SerializeField] private float _hitThreshold = 0f;
        [Header("Lost")]
        [SerializeField] private float _lifetimeLimit = 30f;
        ParticleSystem[] _particles;
        private float _velocity = 0f;
        private float _lifetime = 0f;
        /// <summary>
        /// A negative value means the bullet is still steering; it is set to the lifetime at
        /// contact, which moves Update over to LostControlling.
        /// </summary>
        private float _lostControlTime = -1f;
        private bool _isCalledOnReleaseEvent = false;
        /// <summary>
        /// Starts at the maximum so the moving-away test cannot fire on the first frame.
        /// </summary>
        private float _lastDistance = float.MaxValue;
        private float _lastMoveDistance = 0f;
        private bool _hit = false;
        private bool _lost = false;
        private bool _particleLoopStopped = false;
        void Start()
        {
            _velocity = _initialVelocity;
            _particles = GetComponentsInChildren<ParticleSystem>();
        }
        void Update()
        {
            if (!IsInitialized) return;
            if (_lostControlTime < 0f)
            {
                InControlling();
            }
            else
            {
                LostControlling();
            }
        }
        private void InControlling()
        {
            var hit = new RaycastHit?();
            _lifetime += SystemTime.DeltaTime;
            if (_lifetime >= _lifetimeLimit)
            {
                if (!_isCalledOnReleaseEvent)
                {
                    Release();
                }
                StopLoop();
                return;
            }
            var diff = Target.HitLocatorPosition + TargetOffset - transform.position;
            var distance = diff.magnitude;
            // Once set, _lost stays set. When every statement is a miss, the bullet stops turning
            // within 80% of the starting distance, e.g. a bullet launched 50 units away stops
            // turning at 40 or less, so it sails past the target.
            _lost = _lost || IsAllMiss() && distance <= InitialDistance * 0.8f;
            if (!_lost)
            {
                var timeParameter = Mathf.Clamp(_lifetime, 0f, _timeHeading);
                // The turn factor eases from _initialHeading to 1 over _timeHeading seconds and is
                // then scaled by TimeScale, so at a factor of 1 the bullet faces the target at
                // once.
                var t = Mathf.Clamp01(Easing.EasingLerp(_headingEaseFunc, _headingEaseType, timeParameter, _initialHeading, 1f - _initialHeading, _timeHeading));
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(diff.normalized), t * SystemTime.TimeScale);
            }
            {
                var timeParameter = Mathf.Clamp(_lifetime, 0f, _timeVelocity);
                // Speed eases from _initialVelocity to _maxVelocity over _timeVelocity seconds and
                // then holds.
                _velocity = Easing.EasingLerp(_velocityEaseFunc, _velocityEaseType, timeParameter, _initialVelocity, _maxVelocity - _initialVelocity, _timeVelocity);
            }
            _lastMoveDistance = _velocity * SystemTime.DeltaTime;
            // The ray reaches one unit past this frame's step, and only colliders whose Brain is
            // the target's brain count.
            var hits = Physics.RaycastAll(transform.position, diff.normalized, _lastMoveDistance + 1f, 1 << LayerMask.NameToLayer("Hit"));
            for (int i = 0; i < hits.Length; ++i)
            {
                var collider = hits[i].collider.GetComponent<Character.HitCollider>();
                if (collider != null && collider.Brain == Target.BattleBrain)
                {
                    hit = hits[i];
                    break;
                }
            }
            // Contact is a ray hit, a distance shorter than one step (e.g. speed 100 at 0.02 s
            // gives a 2 unit step), or a lost bullet that is farther away than on the last frame;
            // Hit runs only if the target is still alive.
            if (hit != null || distance < _lastMoveDistance || _lost && _lastDistance < distance)
            {
                Vector3 normal;
                _lostControlTime = _lifetime;
                normal = diff.normalized;
                if (!_isCalledOnReleaseEvent)
                {
                    Release();
                }
                if (Target.IsAlive)
                {
                    Hit(hit, normal);
                }
            }
            else if (_release && !_isCalledOnReleaseEvent)
            {
                if (_lifetime >= _timeToRelease)
                {
                    Release();
                }
            }
            // A Destroy called from Hit takes effect after this Update, so the move still runs on
            // the contact frame.
            transform.position += transform.forward * _lastMoveDistance;
            _lastDistance = distance;
        }
        private void LostControlling()
        {
            _lifetime += SystemTime.DeltaTime;
            if (_lifetime >= _lifetimeLimit)
            {
                if (!_isCalledOnReleaseEvent)
                {
                    Release();
                }
                StopLoop();
                return;
            }
            // Keeps the last step length and heading and looks slightly ahead on the field and
            // bullet collision layers.
            if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, _lastMoveDistance + 1f, SceneCollisions))
            {
                Hit(hit, transform.forward);
            }
            else
            {
                // If nothing has been struck three seconds after contact, the particles stop
                // looping.
                if (_lifetime > _lostControlTime + 3f)
                {
                    StopLoop();
                }
            }
            transform.position += transform.forward * _lastMoveDistance;
        }
        /// <summary>
        /// The flag is set first, so OnReleased is raised at most once, and only when hit
        /// processing is on and the owner is alive and not dead.
        /// </summary>
        private void Release()
        {
            _isCalledOnReleaseEvent = true;
            if (!NoHitProcess)
            {
                if (Owner.IsAlive)
                {
                    if (!Owner.BattleBrain.IsDead)
                    {
                        OnReleased?.Invoke(this);
                    }
                }
            }
        }
        private void Hit(RaycastHit? hit, Vector3 normal, bool intercepted = false)
        {
            // With hit processing on, an all-miss bullet's first call from InControlling applies
            // the miss statements and sets _hit, but shows and removes nothing. The later scene
            // collision call then finds _hit set, raises OnHit at that point and removes the
            // bullet.
            var isApply = intercepted || (!IsAllMiss() || _hit);
            var point = hit.HasValue ? hit.Value.point : transform.position;
            if (!NoHitProcess)
            {
                if (isApply)
                {
                    OnHit?.Invoke(this, point, normal, false);
                }
                if (!intercepted && !_hit)
                {
                    if (Target.IsAlive)
                    {
                        ApplyDamageStatements();
                    }
                }
                _hit = true;
            }
            if (isApply)
            {
                transform.position = point;
                StopLoop();
                // When there are particles, only this component is removed, so the non-looping
                // particles can finish.
                if (_particles.Length == 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    Destroy(this);
                }
            }
        }
        private void StopLoop()
        {
            if (!_particleLoopStopped)
            {
                _particleLoopStopped = true;
                foreach (var p in _particles)
                {
                    if (p != null)
                    {
                        p.loop = false;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the impact and removes the bullet without applying its queued damage.
        /// </summary>
        public override void Intercepted()
        {
            if (!_isCalledOnReleaseEvent)
            {
                Release();
            }
            Hit(null, transform.forward, true);
        }
    }
}
