/*
 * Moves the main camera's field of view toward targetFov at moveSpeed degrees per second of
 * unscaled time. It then sets the value exactly to targetFov and finishes.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute("zaldaTra Game Framework")]
    [TooltipAttribute("SEを再生する")]
    public class MoveCameraFieldOfView : FsmStateAction
    {
        [RequiredFieldAttribute]
        public float targetFov = 20;
        [RequiredFieldAttribute]
        public float moveSpeed = 1.0f;

        float defaultFov = 20;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            StartCoroutine(ChangeFov());
        }

        private IEnumerator ChangeFov()
        {
            var cameraComponent = Camera.main;
            var changedFov = cameraComponent.fieldOfView;
            // The direction is chosen once from the starting value; a value already equal to
            // targetFov takes the else branch, whose loop does not run.
            if(changedFov > targetFov)
            {
                while (changedFov > targetFov)
                {
                    // moveSpeed must be positive for the loop to reach targetFov.
                    changedFov -= Time.unscaledDeltaTime * moveSpeed;
                    yield return null;
                    // The value is written after the yield, so the last step can pass targetFov;
                    // the assignment after the loop sets it exactly.
                    cameraComponent.fieldOfView = changedFov;
                }
                cameraComponent.fieldOfView = targetFov;
            }
            else
            {
                while (changedFov < targetFov)
                {
                    changedFov += Time.unscaledDeltaTime * moveSpeed;
                    yield return null;
                    cameraComponent.fieldOfView = changedFov;
                }
                cameraComponent.fieldOfView = targetFov;
            }

            Finish();
        }
    }
}
