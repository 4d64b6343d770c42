/*
 * Base behaviour for a fired projectile. Initialize stores the attack source, launch point and
 * destination, resets per-shot state and lets a subclass configure itself in OnInitialize. Each
 * physics step, FixedUpdate ends the shot once it passes the lifetime or range limit. Otherwise it
 * asks the subclass to Move and, when the bullet has no colliders of its own, sweeps a sphere
 * along that step to collect hits; bullets with colliders get their hits from trigger callbacks
 * instead. Every contact goes through InspectHit, which filters targets and calls the static Hit
 * to apply damage, effects and mods, and Hit's result decides whether StopLoop halts the bullet.
 */
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Map;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.Debugging;
using System;
using System.Collections.Generic;
using UnityEngine;
using Const = Dogs.Core.Const;
using Logger = Garvaren.Debugging.Logger;

namespace Dogs.Fx
{
    public abstract class Bullet : MonoBehaviour
    {
        [Header("Base")]
        [SerializeField]
        private ParticleSystem[] m_particleSystems;

        /// <summary>
        /// Seconds of scaled flight time after which FixedUpdate stops the bullet, checked even
        /// when the range limit is ignored.
        /// </summary>
        private const float LIFETIME_LIMIT = 10.0f;

        /// <summary>
        /// Collision layers used by the sphere queries and the trigger filters. 0 means not yet
        /// set, and GetLayerMask replaces it with the default mask on first use; a melee mask set
        /// in OnInitialize is non-zero, so it is kept.
        /// </summary>
        private LayerMask s_layerMask = 0;

        private BulletSource m_source;
        private Vector3 m_launchPoint;
        private Vector3 m_destination;
        private bool m_ignoreOutOfRange;
        /// <summary>
        /// Colliders a subclass supplies through SetColliders. While this is empty, FixedUpdate
        /// detects hits with sphere queries; otherwise hits arrive only through the trigger
        /// callbacks.
        /// </summary>
        private Collider[] m_bulletColliders = Array.Empty<Collider>();
        // 一度ヒットしたキャラクターを無視する時間
        [Tooltip("一度ヒットしたキャラクターを無視する時間[秒]")]
        [SerializeField]
        private float m_ignoreTime = 0.3f;
        /// <summary>
        /// Last in-game time each character was hit by this bullet, used by InspectHit to ignore
        /// repeat contacts within m_ignoreTime; cleared on every Initialize.
        /// </summary>
        private Dictionary<CharacterBrain, double> m_ignoreInfo = new(10);
        private float m_bulletRaycastRadius = 0.25f;

        private float m_lifetime = 0;
        /// <summary>
        /// Once StopLoop sets this, FixedUpdate stops moving and checking, and InspectHit drops
        /// every contact.
        /// </summary>
        private bool m_disabled = false;  // Enabled無効（Haltの意味）
        private bool m_firstRaycast = false;
        /// <summary>
        /// Non-alloc query buffers, so results beyond 10 overlaps or 20 sweep hits are not
        /// reported. m_buffer merges both, which is why Initialize sizes it 10 + 20 = 30.
        /// </summary>
        private Collider[] m_bufferOverlap = new Collider[10];
        private RaycastHit[] m_bufferRaycast = new RaycastHit[20];
        private HitInfo[] m_buffer;


        /// <summary>
        /// The subclass advances the bullet by one fixed step and reports the segment swept, from
        /// the position before the step to the one after; FixedUpdate passes that segment to
        /// Raycast.
        /// </summary>
        protected abstract void Move(out Vector3 from, out Vector3 to);

        /// <summary>
        /// Fills in the default mask the first time a query runs while the mask is still 0.
        /// </summary>
        private LayerMask GetLayerMask()
        {
            if (s_layerMask == 0)
            {
                SetDefaultLayerMask();
            }
            return s_layerMask;
        }

        /// <summary>
        /// Mask for ordinary bullets: field, bullet, wall and character hit layers, matching what
        /// IsWall and IsCharacter recognise.
        /// </summary>
        protected void SetDefaultLayerMask()
        {
            s_layerMask = LayerMask.GetMask(
                Const.FIELD_COLLISION,
                Const.BULLET_COLLISION,
                Const.WALL_COLLISION,
                Const.HIT_COLLISION);
        }

        /// <summary>
        /// Keeps only the character hit layer, so walls and field no longer pass the trigger filter
        /// or the sphere queries.
        /// </summary>
        protected void SetMeleeLayerMask()
        {
            s_layerMask = LayerMask.GetMask(
                Const.HIT_COLLISION);
        }

        /// <summary>
        /// 攻撃ソース
        /// </summary>
        protected BulletSource Source => m_source;

        protected Vector3 LaunchPoint => m_launchPoint;

        protected Vector3 Destination => m_destination;

        protected float Lifetime => m_lifetime;

        /// <summary>
        /// True from the end of Initialize until the component is disabled.
        /// </summary>
        protected bool IsInitialized { get; private set; }


        protected void SetIgnoreOutOfRange(bool ignore)
        {
            m_ignoreOutOfRange = ignore;
        }
        protected void SetColliders(Collider[] colliders)
        {
            m_bulletColliders = colliders;
        }

        protected void SetRaycastRadius(float radius)
        {
            m_bulletRaycastRadius = radius;
        }


        /// <summary>
        /// Resets every per-shot field first, so an instance that is initialized again starts
        /// clean. It then calls OnInitialize, so the subclass setters override these defaults, and
        /// only afterwards enables the colliders the subclass chose. noHit is only passed on to
        /// OnInitialize.
        /// </summary>
        public void Initialize(BulletSource source, Vector3 dest, bool noHit = false)
        {
            m_source = source;
            m_launchPoint = transform.position;
            m_destination = dest;
            m_ignoreOutOfRange = false;
            m_bulletColliders = Array.Empty<Collider>();
            m_ignoreInfo.Clear();
            m_bulletRaycastRadius = 0.25f;

            m_lifetime = 0;
            m_disabled = false;
            m_firstRaycast = false;
            // HitInfo entries are created once and reused by Raycast on every later step and shot.
            if (m_buffer == null)
            {
                m_buffer = new HitInfo[m_bufferOverlap.Length + m_bufferRaycast.Length];
                for (int i = 0; i < m_buffer.Length; i++)
                {
                    m_buffer[i] = new HitInfo();
                }
            }

            OnInitialize(source, transform.position, dest, noHit);

            foreach (Collider col in m_bulletColliders)
            {
                col.enabled = true;
            }
            IsInitialized = true;
        }

        protected virtual void OnInitialize(BulletSource source, Vector3 from, Vector3 to, bool noHit)
        {
        }

        /// <summary>
        /// Disabling the component marks it uninitialized until Initialize runs again.
        /// </summary>
        private void OnDisable()
        {
            IsInitialized = false;
        }

        /// <summary>
        /// Runs the limit checks first, then movement and hit detection. Lifetime only accumulates
        /// while the bullet is not halted, because IsOutOfLifetime is the only place it grows.
        /// </summary>
        private void FixedUpdate()
        {
            if (!m_disabled)
            {
                if (IsOutOfLifetime())
                {
                    StopLoop();
                    return;
                }
                if (!m_ignoreOutOfRange && IsOutOfRange())
                {
                    StopLoop();
                    return;
                }
            }

            if (!m_disabled)
            {
                // A subclass Move may itself call StopLoop; any hits found in the same step are
                // then dropped by InspectHit.
                Move(out Vector3 from, out Vector3 to);
                // Collider-driven bullets skip the sphere queries here and rely on OnTriggerEnter
                // and OnTriggerStay.
                if (m_bulletColliders.Length == 0)
                {
                    var hitCount = Raycast(ref from, ref to);
                    if (hitCount > 0)
                    {
                        for (int i = 0; i < hitCount; i++)
                        {
                            InspectHit(m_buffer[i].collider, m_buffer[i].point);
                        }
                    }
                }
            }
        }


        /// <returns>
        /// 弾を止めるか
        /// </returns>
        public static bool Hit(BulletSource source, Vector3 centerPoint, CharacterBrain directChara)
        {
            // Applies one impact at centerPoint and returns true when the bullet should stop.
            // Targets are gathered first, then effects play, each target receives the hit and BUFF
            // mods, AOE mods may spawn areas, and finally the stop decision is made.
            List<CharacterBrain> charas = new List<CharacterBrain>();

            // ヒット判定を取る
            if (source.RangeType == RangeType.SINGLE)
            {
                if (directChara != null)
                {
                    charas.Add(directChara);
                }
            }
            else
            {
                bool hitOpponents = source.HitOpponents;
                bool hitFriends = source.HitFriends;

                // Area hits take every character in range whose side matches the source. A
                // character flagged Ignore is skipped unless it is the one struck directly, and a
                // trap is skipped when it is the source owner's own object.
                foreach (CharacterBrain chara in CharacterBrain.GetAll())
                {
                    if (chara.Ignore && chara != directChara)
                    {
                        // スキップ
                        continue;
                    }

                    if (
                          (chara is EnemyBrain && hitOpponents)
                        || (chara is DogBrain && hitFriends)
                        || (chara is TrapBrain && hitOpponents && (source.OwnerObj == null || source.OwnerObj.Object == null || chara.transform != source.OwnerObj.Object.transform))
                        )
                    {
                        // Squared distances avoid a square root. With RangeSize 3 a character
                        // counts when its squared distance is below 9, so one exactly 3 away is
                        // left out.
                        if ((chara.transform.position - centerPoint).sqrMagnitude < source.RangeSize * source.RangeSize)
                        {
                            charas.Add(chara);
                        }
                    }
                }
            }
            // Fx : direct hit charas
            var owner = source.OwnerObj != null ? source.OwnerObj.Object : null;
            FxEmitter.CentralHitFx(source, owner, directChara != null ? directChara.gameObject : null, centerPoint);

            // One buffer of 25 is shared by the BUFF search for each target and the AOE search
            // afterwards; FindModOfType returns how many entries it filled.
            ModEntity[] mods = new ModEntity[25];
            // 接触したキャラクターにヒット処理を行う
            foreach (CharacterBrain chara in charas)
            {
                // Set before each OnBulletHit so the receiver can read where the impact happened.
                source.HitCenterPoint = centerPoint;
                ((IBulletReceiver)chara).OnBulletHit(source);
                // fx
                FxEmitter.EachHitFx(source, owner, chara.gameObject, chara.transform.position + Vector3.up);

                // BUFF
                int num = ModUtils.FindModOfType(MmMod.ProcessType.BUFF, ref mods, source);
                for (int i = 0; i < num; i++)
                {
                    var mod = mods[i];
                    chara.GetEntity().AddBuff(mod.MmMod.StrParam, true);
                }
            }
            if (directChara == null)
            {
                // No hit
                FxEmitter.EachHitFx(source, owner, null, centerPoint);
            }

            // ModProcess - AoE
            int count = ModUtils.FindModOfType(MmMod.ProcessType.AOE, ref mods, source);
            for (int i = 0; i < count; i++)
            {
                var mod = mods[i];
                // Random.Range with integers returns 0 to 99, so a first float parameter of 30
                // spawns the area on 30 of 100 rolls.
                if (mod.MmMod.GetFloatParam(0) > UnityEngine.Random.Range(0, 100))
                {
                    AoE.Create(mod.MmMod.StrParam, centerPoint);
                }
            }

            // No directly struck character means a wall or ground impact, which stops the bullet
            // even for penetrating sources.
            if (directChara == null)
            {
                return true;
            }
            // Penetrating sources continue after every character hit.
            if (source.Penetrate)
            {
                return false;
            }

            // 貫通確率
            float penetration_percent = Mathf.CeilToInt(ModUtils.GetParams_Sum(MmMod.ProcessType.BULLET_PENETRATE_ON_HIT, 0, source));

            // The bullet stops when the roll exceeds the rounded-up penetration sum. With a sum of
            // 25 it continues on rolls 0 through 25 and stops on 26 through 99.
            int judge_value = UnityEngine.Random.Range(0, 100);
            return penetration_percent < judge_value;
        }
        private bool IsOutOfLifetime()
        {
            // Adds the scaled fixed delta, so slowed time extends the shot; called once per step
            // while the bullet is active.
            m_lifetime += Time.fixedDeltaTime * TimeManager.SystemTime.TimeScale;
            return m_lifetime > LIFETIME_LIMIT;
        }

        private bool IsOutOfRange()
        {
            // Only horizontal distance from the launch point counts, so climbing or falling does
            // not use up range. Example: with RangeDistance 10 the bullet stops once it is more
            // than 11 units out.
            float distance = Vector3.ProjectOnPlane(transform.position - m_launchPoint, Vector3.up).magnitude;
            return (m_source.RangeDistance * 1.1f < distance);
        }

        /// <summary>
        /// Fills m_buffer with colliders already overlapping the start of the step, then colliders
        /// met while sweeping to the end, and returns the combined count. The overlap pass is
        /// needed because a sphere cast does not report colliders the sphere already overlaps at
        /// its origin. One collider can appear in both parts; m_ignoreInfo keeps it from being hit
        /// twice within m_ignoreTime.
        /// </summary>
        private int Raycast(ref Vector3 from, ref Vector3 to)
        {
            int overlapCount = 0;
            overlapCount = Physics.OverlapSphereNonAlloc(from, m_bulletRaycastRadius, m_bufferOverlap, GetLayerMask());
            for (int i = 0; i < overlapCount; i++)
            {
                m_buffer[i].collider = m_bufferOverlap[i];
                m_buffer[i].point = from;
            }

            var vec = to - from;
            var count = Physics.SphereCastNonAlloc(new Ray(from, vec.normalized), m_bulletRaycastRadius, m_bufferRaycast, vec.magnitude, GetLayerMask());
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                if (m_bufferRaycast[i].point == Vector3.zero)
                {
                    // unknown bug miss
                    continue;
                }
                m_buffer[overlapCount + j].collider = m_bufferRaycast[i].collider;
                // The point is placed along the step direction at the reported distance rather
                // than at the surface contact, so it lies on the bullet's path; InspectHit
                // compares its height against 2.
                m_buffer[overlapCount + j].point = from + (to - from).normalized * m_bufferRaycast[i].distance;
                j++;
            }
            return overlapCount + j;
        }

        /// <summary>
        /// Trigger contacts are filtered with the mask field read directly, so nothing passes while
        /// it is still 0. The point is left null, so InspectHit uses the bullet's own position.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other == null)
            {
                return;
            }
            if ((1 << other.gameObject.layer & s_layerMask) != 0)
            {
                InspectHit(other, null);
            }
        }
        /// <summary>
        /// Fires every physics step while overlapping, so a character that stays inside can be hit
        /// again once m_ignoreTime has passed.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if ((1 << other.gameObject.layer & s_layerMask) != 0)
            {
                InspectHit(other, null);
            }
        }
        /// <summary>
        /// Shared hit filter for sweep and trigger contacts. A character must not be ignored and
        /// must be on a side the source may hit, and it is accepted at most once per m_ignoreTime.
        /// With 0.3 and a hit at 5.0, a contact at 5.2 is ignored and one at 5.3 is accepted. Walls
        /// and ground always count for trigger contacts, but for sweep contacts only below height
        /// 2.
        /// </summary>
        protected void InspectHit(Collider other, Vector3? point)
        {
            if (m_disabled)
            {
                return;
            }
            bool hit = false;
            var hitPos = point ?? transform.position;
            if (IsCharacter(other.gameObject, out CharacterBrain brain))
            {
                if (brain != null && !brain.Ignore
                       && (
                         (brain is EnemyBrain && m_source.HitOpponents)
                         || (brain is DogBrain && m_source.HitFriends)
                         || (brain is TrapBrain && m_source.HitOpponents)
                           )
                     )
                {
                    var elapsed = TimeManager.InGameTime.Elapsed;
                    if (!m_ignoreInfo.ContainsKey(brain) || elapsed - m_ignoreInfo[brain] >= m_ignoreTime)
                    {
                        // The time is recorded even when Hit lets the bullet pass through, so a
                        // penetrating bullet does not strike the same character every step.
                        m_ignoreInfo[brain] = elapsed;
                        hit = Hit(m_source, hitPos, brain);
                    }
                }
            }
            else if (IsWall(other.gameObject))
            {
                if (!point.HasValue || hitPos.y < 2.0f)
                {
                    hit = Hit(m_source, hitPos, null);
                }
            }
            if (hit)
            {
                // On a stopping hit the bullet is snapped to the impact point before halting.
                transform.position = hitPos;
                StopLoop();
            }
            return;
        }

        /// <summary>
        /// Layer names are resolved on each call; these three layers are the non-character parts of
        /// the default mask.
        /// </summary>
        protected bool IsWall(GameObject hitObj)
        {
            return hitObj.layer == LayerMask.NameToLayer(Dogs.Core.Const.WALL_COLLISION)
                || hitObj.layer == LayerMask.NameToLayer(Dogs.Core.Const.BULLET_COLLISION)
                || hitObj.layer == LayerMask.NameToLayer(Dogs.Core.Const.FIELD_COLLISION);
        }

        /// <summary>
        /// A character is recognised only on the hit layer and only through the HitCollider
        /// component's Brain; otherwise brain is null and the result false.
        /// </summary>
        protected bool IsCharacter(GameObject hitObj, out CharacterBrain brain)
        {
            CharacterBrain chara = null;
            if (hitObj.layer == LayerMask.NameToLayer(Dogs.Core.Const.HIT_COLLISION))
            {
                HitCollider com = hitObj.GetComponent<HitCollider>();
                if (com != null)
                {
                    chara = com.Brain;
                }
            }
            brain = chara;
            return chara != null;
        }

        /// <summary>
        /// 弾エフェクトを止める
        /// </summary>
        protected void StopLoop()
        {
            // Repeated calls do nothing. Turning looping off lets the particle systems finish
            // their current cycle instead of cutting them off, and disabling the colliders stops
            // trigger callbacks. The GameObject itself stays active.
            if (!m_disabled)
            {
                m_disabled = true;
                if (m_particleSystems != null)
                {
                    foreach (var particle in m_particleSystems)
                    {
                        if (particle != null)
                        {
                            var main = particle.main;
                            main.loop = false;
                        }
                    }
                }
                foreach (var col in m_bulletColliders)
                {
                    col.enabled = false;
                }
            }
        }

        /// <summary>
        /// 弾とObjectpoolを親子関係にする
        /// </summary>
        public void SetChild(GameObject child)
        {
            // Takes over the child's particle systems so StopLoop also stops them. A child with a
            // Bullet contributes its configured list; any other child contributes all its particle
            // systems, including inactive ones. The child's Bullet component is then destroyed, so
            // it does not run its own FixedUpdate.
            if (child != null)
            {
                List<ParticleSystem> psList = new List<ParticleSystem>(m_particleSystems);
                var childBullet = child.GetComponent<Bullet>();
                if (childBullet != null)
                {
                    // 弾だった
                    psList.AddRange(childBullet.m_particleSystems);
                    Logger.Important("child count: {0}", childBullet.m_particleSystems.Length);
                }
                else
                {
                    // 弾でなかった
                    psList.AddRange(child.GetComponentsInChildren<ParticleSystem>(true));
                }
                m_particleSystems = psList.ToArray();

                // 親子関係を作る必要がないので破棄
                UnityEngine.Object.Destroy(childBullet);
            }
        }

        /// <summary>
        /// A reference type, so the preallocated entries in m_buffer are updated in place.
        /// </summary>
        private class HitInfo
        {
            public Collider collider;
            public Vector3 point;
        }
    }
}
