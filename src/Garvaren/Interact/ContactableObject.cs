/*
 * Solid-collider form of ContactableBase. Awake turns the trigger off, and collision enter and
 * exit feed OnContact and OnExit, so each touch makes at most one attempt.
 */
using UnityEngine;
using UnityEngine.Events;
using Garvaren.ScriptEngine;
using Garvaren.Core;

namespace Garvaren.Interact
{
    public class ContactableObject : ContactableBase {
       

        #region MonoBehaviour functions

        protected override void Awake() {
            base.Awake();

            BaseCollider.isTrigger = false;
        }

        void OnCollisionEnter(Collision collision) {
            OnContact(collision.gameObject);
        }

        void OnCollisionExit(Collision collision) {
            OnExit(collision.gameObject);
        }

        #endregion // MonoBehaviour functions
    }

    
}
