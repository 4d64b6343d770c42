/*
 * Solid-collider variant of ContactableBase. Awake makes the collider non-trigger, and collision
 * enter and exit feed the base checks, so contact is attempted once per collision start rather
 * than every frame.
 */
using Pritavex.Core;
using Pritavex.ScriptEngine;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    public class ContactableObject : ContactableBase
    {
        protected override void Awake()
        {
            base.Awake();

            BaseCollider.isTrigger = false;
        }

        void OnCollisionEnter(Collision collision)
        {
            OnContact(collision.gameObject);
        }
        void OnCollisionExit(Collision collision)
        {
            OnExit(collision.gameObject);
        }
    }
}
