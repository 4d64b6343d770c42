/*
 * When an animator state is entered during an enemy's battle action sequence, this makes sure the
 * charge, muzzle and bullet effects on its EnemyFxController still fire if the upcoming clip has
 * no animation event that would call them.
 */
using Pritavex.Character;
using UnityEngine;


namespace Pritavex.Character {
    public class EnemyAnimActSmb : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var fxController = animator.GetComponent<EnemyFxController>();
            if (fxController == null) return;
            if (!fxController.IsReadyForAnimEvent()) return;

            var brain = fxController.BattleBrain;
            if (!brain.IsInBattleActionSequence()) return;

            var nextClipInfo = animator.GetNextAnimatorClipInfo(0);
            // With no next clip on layer 0, or a next clip whose name starts with "_", the events
            // are not read and all three effects fire at once.
            if (nextClipInfo.Length == 0 || nextClipInfo[0].clip.name.StartsWith("_")) {
                fxController.FX_Charge();
                fxController.FX_Muzzle();
                fxController.FX_Bullet();
                return;
            }

            var chargeEvent = false;
            var muzzleEvent = false;
            var bulletEvent = false;
            var clipInfo = animator.GetNextAnimatorClipInfo(0)[0];
            // Events are matched by method name, so a renamed FX method must still match the name
            // the clip's events use.
            foreach (var evt in clipInfo.clip.events) {
                chargeEvent |= evt.functionName == nameof(EnemyFxController.FX_Charge);
                muzzleEvent |= evt.functionName == nameof(EnemyFxController.FX_Muzzle);
                bulletEvent |= evt.functionName == nameof(EnemyFxController.FX_Bullet);
            }
            if (!chargeEvent) {
                fxController.FX_Charge();
            }
            if (!muzzleEvent) {
                fxController.FX_Muzzle();
            }
            if (!bulletEvent) {
                fxController.FX_Bullet();
            }
        }
    }
}
