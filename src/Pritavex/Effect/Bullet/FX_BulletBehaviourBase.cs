/*
 * Holds the state that bullet effects share. Initialize stores the target, owner, aim offset and
 * flags, measures the starting distance, builds the scene collision mask, and tells the target's
 * brain, when it has one, that it is being fired at. Damage statements are queued with
 * AddDamageStatement and applied at most once by ApplyDamageStatements, which subclasses call when
 * their flight resolves. Subclasses read IsAllMiss to choose between a hit path and a miss path,
 * and they raise OnHit and OnReleased themselves.
 */
using Pritavex.Battle;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Effect.Bullet
{
    public abstract class FX_BulletBehaviourBase : MonoBehaviour
    {
        public UnityAction<FX_BulletBehaviourBase, Vector3?, Vector3?, bool> OnHit { get; set; }
        public UnityAction<FX_BulletBehaviourBase> OnReleased { get; set; }
        private List<DamageStatement> _damageStatements = new List<DamageStatement>();
        protected IReadOnlyList<DamageStatement> DamageStatements => _damageStatements;

        private bool? _isAllMiss = null;
        /// <summary>
        /// The answer is computed on the first call and then cached, so statements added afterwards
        /// do not change it; an empty list counts as all miss.
        /// </summary>
        protected bool IsAllMiss()
        {
            if (!_isAllMiss.HasValue)
            {
                _isAllMiss = true;
                for (int i = 0; i < _damageStatements.Count; ++i)
                {
                    if (!_damageStatements[i].isMiss)
                    {
                        _isAllMiss = false;
                        break;
                    }
                }
            }
            return _isAllMiss.Value;
        }

        private ReferenceHelper _target = null;
        public ReferenceHelper Target => _target;
        private ReferenceHelper _owner = null;
        public ReferenceHelper Owner => _owner;
        private Vector3 _targetOffset;
        public Vector3 TargetOffset => _targetOffset;
        protected bool NoHitProcess { get; private set; } = false;
        protected bool AimEach { get; private set; } = false;
        protected bool IsInitialized { get; private set; } = false;
        protected int _sceneCollisions = 0;
        protected int SceneCollisions => _sceneCollisions;
        private float _initialDistance = 0f;
        protected float InitialDistance => _initialDistance;
        private bool _interceptable = false;
        public bool Interceptable => _interceptable;
        /// <summary>
        /// The guided and immediate bullets wait on IsInitialized, so they do nothing before this
        /// runs. The starting distance runs from owner to target, e.g. an owner at the origin and a
        /// target at (0, 0, 10) gives 10.
        /// </summary>
        public virtual void Initialize(ReferenceHelper target, ReferenceHelper owner, Vector3 offset, bool noHit, bool aimEach, bool interceptable)
        {
            _target = target;
            _owner = owner;
            _targetOffset = offset;
            NoHitProcess = noHit;
            AimEach = aimEach;
            _interceptable = interceptable;
            _initialDistance = (target.Position - owner.Position).magnitude;
            _sceneCollisions = LayerMask.GetMask(Core.Const.FIELD_COLLISION, Core.Const.BULLET_COLLISION);
            IsInitialized = true;
            if (target.BattleBrain != null)
            {
                target.BattleBrain.OnFired(this);
            }
        }
        /// <summary>
        /// The statement is queued first, so it stays queued even if the hit collider request
        /// throws; any exception is swallowed. Only a defender that is a live EnemyBattleBrain with
        /// an EnemyBehavior on the same object gets the request.
        /// </summary>
        public void AddDamageStatement(DamageStatement damageStatement)
        {
            _damageStatements.Add(damageStatement);
            try
            {
                if (damageStatement.Defender as MonoBehaviour != null)
                {
                    if (damageStatement.Defender is Character.EnemyBattleBrain)
                    {
                        if ((damageStatement.Defender as MonoBehaviour).GetComponent<Character.EnemyBehavior>() is Character.EnemyBehavior be)
                        {
                            be.RequestActivateHitCollider();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        private bool _appliedDamageStatements = false;
        /// <summary>
        /// The flag is set before the loop, so a second call from any path does nothing; defenders
        /// whose object is gone are skipped.
        /// </summary>
        protected void ApplyDamageStatements()
        {
            if (!_appliedDamageStatements)
            {
                _appliedDamageStatements = true;
                foreach (var damageStatement in _damageStatements)
                {
                    var mb = (MonoBehaviour)damageStatement.Defender;
                    if (mb != null && mb.gameObject != null)
                    {
                        damageStatement.Apply();
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing by default; the laser bullet calls this on a bullet that it strikes.
        /// </summary>
        public virtual void Intercepted()
        {
        }
        /// <summary>
        /// Builds a new list on each call from the defenders whose object still exists.
        /// </summary>
        public IReadOnlyList<ReferenceHelper> GetHitTargets()
        {
            var result = new List<ReferenceHelper>();
            foreach (var damageStatement in _damageStatements)
            {
                var mb = (MonoBehaviour)damageStatement.Defender;
                if (mb != null && mb.gameObject != null)
                {
                    result.Add(ReferenceHelper.Get(mb.gameObject, true, true));
                }
            }
            return result;
        }
    }
}
