/*
 * Trigger-volume variant of ContactableBase. Awake forces the collider into trigger mode, moves
 * the object onto the Contactable layer and hides its renderer. It also subscribes to script
 * results, so a negative result locks the area until the player exits.
 */
using Pritavex.Core;
using Pritavex.ScriptEngine;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    [RequireComponent(typeof(Renderer))]
    public class ContactableArea : ContactableBase
    {
        protected override void Awake()
        {
            base.Awake();

            BaseCollider.isTrigger = true;
            OnScriptCallback.AddListener(ScriptCallbackProcedure);

            if (LayerMask.LayerToName(gameObject.layer) != "Contactable")
            {
                gameObject.layer = LayerMask.NameToLayer("Contactable");
            }

            //Waitingインジケータを消す
            GetComponent<Renderer>().enabled = false;
        }

        protected virtual void Update() { }

        void OnTriggerEnter(Collider other)
        {
            OnContact(other.gameObject);
        }
        /// <summary>
        /// Stay keeps retrying contact while the player remains inside, so the area fires once any
        /// blocking condition in the base checks clears.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            OnContact(other.gameObject);
        }
        void OnTriggerExit(Collider other)
        {
            OnExit(other.gameObject);
        }

        void ScriptCallbackProcedure(object luaResult)
        {
            // The script result arrives as an object and is converted to an int. A negative value
            // ignores further contact until the next OnTriggerExit.
            if (Convert.ToInt32(luaResult) < 0)
            {
                LockToExit();
            }
        }
    }
}
