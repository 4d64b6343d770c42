/*
 * Brain for trap characters. It adds a minimap marker when created and takes regular and attribute
 * damage from bullets. On death it fires the act set in its enemy master entry, if any, and counts
 * "TRAP_10_" traps as unexploded bombs. It then removes its effect, fades out and destroys itself.
 * SelfDestruction runs the same death sequence.
 */
using UnityEngine;
using System.Collections;
using Dogs.Item;
using Dogs.Core;
using Dogs.Master;
using Dogs.Fx;
using Dogs.UI;

namespace Dogs.Character
{
    // 罠

    public class TrapBrain : CharacterBrain
    {
        protected override void InitializeOnInstantiated(CharacterEntity entity)
        {
            MiniMapController.AddTrapMarker(this.gameObject);
        }

        public MmEnemy.Param GetMmEnemy()
        {
            return MasterManager.Enemies.Find(GetEntity().CharacterId);
        }

        protected override void OnBulletHitImpl(BulletSource ds)
        {
            this.ProcRegularDamage(ds);
            this.ProcAttributeDamage(ds);
        }

        protected override IEnumerator OnKilled(bool selfDestruction)
        {
            var mm = MasterManager.Enemies.Find(GetEntity().CharacterId);

            // Master data is looked up by the entity's CharacterId. An empty ActOnKilled means no
            // act is fired.
            if (!string.IsNullOrEmpty(mm.ActOnKilled))
            {
                var uvex = new EnemyActEntity(mm.ActOnKilled);
                if (uvex != null)
                {
                    BulletSource.Fire(uvex, GetEntity(), transform, transform, transform, 0, false);
                }
            }

            if (GetEntity().CharacterId.Contains("TRAP_10_"))
            {
                Map.DungeonManager.AddUnexplodedBombCount();
            }

            FxEmitter.DestroyEffect(GetMmEnemy().FxId, this.transform);

            m_ditherFade.Hide();
            // Destruction waits until the dither fade reports hidden, so the trap does not vanish
            // halfway through the fade.
            yield return new WaitUntil(() => m_ditherFade.IsHidden);

            Destroy(gameObject);
        }

        public void SelfDestruction()
        {
            StartCoroutine(OnKilled(true));
        }
    }
}
