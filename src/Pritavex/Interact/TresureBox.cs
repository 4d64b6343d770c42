/*
 * Opens a chest-like object once. ActionProcedure turns off interaction on its ActionTarget, marks
 * it opened and starts a coroutine. The coroutine rotates the lid joint from its current local
 * rotation to 60 degrees about local X with an exponential ease-in-out.
 */
using Pritavex.Core;
using Pritavex.ScriptEngine;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    [RequireComponent(typeof(IdentifiedObject))]
    [RequireComponent(typeof(ActionTarget))]
    public class TresureBox : MonoBehaviour
    {
        [SerializeField]
        Transform _joint;

        ActionTarget _actionTarget;
        
        bool _opened;

        void Awake()
        {
            _actionTarget = GetComponent<ActionTarget>();
        }
        

        public void ActionProcedure(GameObject caller)
        {
            _actionTarget.Interactable = false;
            _opened = true;

            StartCoroutine(OpenEffect());
        }
        IEnumerator OpenEffect()
        {
            //とりあえず蓋っぽいのを開きます
            yield return EasingLerps.Easing.Rotation(_joint, EasingLerps.Easing.EaseFunc.Expo, EasingLerps.Easing.EaseType.EaseInOut, _joint.localRotation, Quaternion.Euler(60, 0, 0), 1, Space.Self);
        }
    }
}
