/*
 * Resolves a bullet in one step. The coroutine waits for Initialize, then casts a ray on the Hit
 * layer from the bullet to the target's hit locator plus offset and takes the first entry whose
 * rigidbody or collider object is the target. Unless hit processing is off, it shows OnHit only
 * when no statement misses, then raises OnReleased and applies the damage, and one frame later it
 * destroys itself.
 */
using System.Linq;
using Pritavex.Battle;
using static Pritavex.Core.TimeManager;
using UnityEngine;

namespace Pritavex.Effect.Bullet
{
    public class FX_ImmediateHitBulletBehaviour : FX_BulletBehaviourBase
    {
        System.Collections.IEnumerator Start()
        {
            yield return new WaitUntil(() => IsInitialized);
            try
            {
                var diff = Target.HitLocatorPosition + TargetOffset - transform.position;
                var distance = diff.magnitude;
                RaycastHit? hit = null;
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
                diff = (hit.HasValue ? hit.Value.point : Target.HitLocatorPosition + TargetOffset) - transform.position;
                if (!NoHitProcess)
                {
                    // Unlike IsAllMiss, a single miss statement here is enough to suppress the
                    // impact effect.
                    if (!DamageStatements.Any(x => x.isMiss))
                    {
                        OnHit?.Invoke(this, hit.HasValue ? hit.Value.point : Target.HitLocatorPosition + TargetOffset, diff.normalized, false);
                    }
                    OnReleased?.Invoke(this);
                    ApplyDamageStatements();
                }
            }
            catch (System.Exception)
            {
                // Any exception marks the object's name so the object can be found in the
                // hierarchy; it is still destroyed below.
                gameObject.name = "#### ERROR #### " + gameObject.name;
            }
            yield return null;
            Destroy(gameObject);
        }
    }
}
