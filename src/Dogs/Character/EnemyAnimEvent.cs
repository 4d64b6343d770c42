/*
 * Turns animation events on an enemy's animator into effects and bullet fire. Attach adds the
 * component to the Animator's GameObject, where Unity animation events can call its public
 * methods, and records the brain. Test stores the shooter, the target and the bullet sources for
 * the next motion, and resets their locator counters. FX_Charge, FX_Muzzle and FX_Bullet then pick
 * a source by index and emit effects or fire. NoMotionAction runs the same sequence at once for an
 * act that has no motion.
 */
using UnityEngine;
using Garvaren.Core;
using Dogs.Item;
using Dogs.Core;

namespace Dogs.Character
{
    public class EnemyAnimEvent : MonoBehaviour
    {
        private EnemyBrain m_brain;

        private ReferenceHelper m_rhMyself;
        private ReferenceHelper m_rhTarget;
        private IBulletSource[] m_bulletSources;
        private Transform m_myself;
        private Transform m_target;

        public static EnemyAnimEvent Attach(Animator animator, EnemyBrain brain)
        {
            EnemyAnimEvent animEvent = animator.gameObject.AddComponent<EnemyAnimEvent>();
            animEvent.m_brain = brain;
            return animEvent;
        }

        /// <summary>
        /// Ignored while dead. Every non-null source must be an EnemyActEntity, because it is cast
        /// in order to reset LocatorOrder to 0.
        /// </summary>
        public void Test(Transform myself, Transform target, params IBulletSource[] bulletSources)
        {
            if (m_brain.GetEntity().IsDead()) return;

            m_rhMyself = ReferenceHelper.Get(myself);
            m_rhTarget = ReferenceHelper.Get(target);
            m_bulletSources = bulletSources;
            m_myself = myself;
            m_target = target;

            foreach (IBulletSource ds in m_bulletSources)
            {
                if (ds != null)
                {
                    ((EnemyActEntity)ds).LocatorOrder = 0;
                }
            }
        }

        public void FX_Charge(int param)
        {
            if (m_brain.GetEntity().IsDead()) return;
            if (m_bulletSources == null || m_bulletSources.Length == 0) return;

            // param indexes the sources passed to Test; a null entry falls back to the first
            // source, and an index past the end throws.
            EnemyActEntity ds = (EnemyActEntity)(m_bulletSources[param] ?? m_bulletSources[0]);
            if (false == string.IsNullOrEmpty(ds.FxId))
            {
                Master.MmFx.Param mmFx = MasterManager.Fx.Find(ds.FxId);

                Fx.FxEmitter.Emit(Master.MmFx.FrameType.CHARGE, mmFx, m_rhMyself, m_rhTarget, m_rhMyself, 0, ds.LocatorOrder);
            }
        }

        public void FX_Muzzle(int param)
        {
            if (m_brain.GetEntity().IsDead()) return;
            if (m_bulletSources == null || m_bulletSources.Length == 0) return;

            EnemyActEntity ds = (EnemyActEntity)(m_bulletSources[param] ?? m_bulletSources[0]);
            if (false == string.IsNullOrEmpty(ds.FxId))
            {
                Master.MmFx.Param mmFx = MasterManager.Fx.Find(ds.FxId);

                Fx.FxEmitter.Emit(Master.MmFx.FrameType.MUZZLE, mmFx, m_rhMyself, m_rhTarget, m_rhMyself, 0, ds.LocatorOrder);
            }
            else
            {
                // Without an effect id, the muzzle event fires the bullet itself.
                BulletSource.Fire(ds, m_brain.GetEntity(), m_myself, m_target, m_myself, ds.LocatorOrder, false);
            }
        }

        public void FX_Bullet(int param)
        {
            if (m_brain.GetEntity().IsDead()) return;
            if (m_bulletSources == null || m_bulletSources.Length == 0) return;

            EnemyActEntity ds = (EnemyActEntity)(m_bulletSources[param] ?? m_bulletSources[0]);

            BulletSource.Fire(ds, m_brain.GetEntity(), m_myself, m_target, m_myself, ds.LocatorOrder, false);

            // Each bullet moves on to the next locator; for example, three bullet events after
            // Test use orders 0, 1 and 2.
            ds.LocatorOrder++;
        }

        public void NoMotionAction(IBulletSource act)
        {
            // Makes the single act source 0, then runs charge, muzzle and fire in one call.
            Test(m_brain.transform, GameManager.GetPlayerGameObject().transform.transform, act);
            FX_Charge(0);
            FX_Muzzle(0);

            EnemyActEntity ds = (EnemyActEntity)m_bulletSources[0];
            BulletSource.Fire(ds, m_brain.GetEntity(), m_myself, m_target, m_myself, ds.LocatorOrder, false);
        }

        public void FX_VisualEffect(int param)
        {

        }
    }
}
