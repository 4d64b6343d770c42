/*
 * Declares the effect-handling contract a character's effect listener component must fulfil:
 * preparing effect info for an attack, tracking emitted bullets by access key, playing hit, part
 * and visual effects, and loading or destroying effects by id. It holds no state or logic of its
 * own.
 */
using System.Collections;
using Pritavex.Battle;
using Pritavex.Master;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    public abstract class FxListenerBase : MonoBehaviour
    {
        public abstract string PrepareFxInfo(MmBattleEffect.Param effectDefine, IAttackRangeParam attackRangeParam, GameObject source, SelectionInfo actionInfo, System.Collections.Generic.IReadOnlyList<ReferenceHelper> decidedTargets, bool forAnimationEvent, bool interceptableBullet, bool ignoreNeutralizeAttackThreshold);

        public abstract void ClearFxInfoForAnimationEvent();

        /// <summary>
        /// Returns an IEnumerator so callers can run the wait as a Unity coroutine; LoadEffect
        /// follows the same pattern.
        /// </summary>
        public abstract IEnumerator ObserveAllBulletsCompleted(string accessKey);

        public abstract bool IsAllBulletReleased(string key);

        public abstract bool IsAllBulletEmitted(string key);

        public abstract bool IsReadyForAnimEvent();

        public abstract void FX_VisualEffect(int param);

        /// <summary>
        /// The out array hands back the objects the call emitted.
        /// </summary>
        public abstract void FX_BreakableVehicleParts(GameObject part, string fxId, MmBattleEffect.FrameType type, out GameObject[] emitted);

        public abstract void EmitIntercepter(string key, ReferenceHelper target);

        /// <summary>
        /// Hit position and direction are nullable, so a hit can be reported without either;
        /// CentralHitEffect takes the same arguments.
        /// </summary>
        public abstract void EachHitEffect(MmBattleEffect.Param define, ReferenceHelper target, Vector3? hitPosition, Vector3? hitDirection, UnityAction<GameObject> eachDone);

        public abstract void CentralHitEffect(MmBattleEffect.Param define, ReferenceHelper target, Vector3? hitPosition, Vector3? hitDirection, UnityAction<GameObject> eachDone);

        public abstract float DestroyEffect(string fxId);

        public abstract void EffectPlay(ReferenceHelper target, string fxId, Transform parent = null, UnityAction<GameObject[]> callback = null);

        public abstract IEnumerator LoadEffect(string fxId);
    }
}
