/*
 * Trigger-volume form of ContactableBase. Awake makes the collider a trigger, moves the object to
 * the Contactable layer and hides its renderer, and trigger events feed the base contact logic.
 */
using System;
using UnityEngine;


namespace Garvaren.Interact
{
    [RequireComponent(typeof(Renderer))]
    public class ContactableArea : ContactableBase
    {
        #region MonoBehaviour functions

        protected override void Awake()
        {
            base.Awake();

            BaseCollider.isTrigger = true;

            OnScriptCallback.AddListener(ScriptCallbackProcedure);

            // レイヤー名のチェック＆変更
            if (LayerMask.LayerToName(gameObject.layer) != "Contactable") {
                gameObject.layer = LayerMask.NameToLayer("Contactable");
            }

            gameObject.GetComponent<Renderer>().enabled = false;
        }

        protected virtual void Update()
        {
        }

        void OnTriggerEnter(Collider other) {
            OnContact(other.gameObject);
        }

        /// <summary>
        /// Called every frame while overlapping; the base class lets at most one contact per frame
        /// through.
        /// </summary>
        void OnTriggerStay(Collider other) {
            OnContact(other.gameObject);
        }

        void OnTriggerExit(Collider other) {
            OnExit(other.gameObject);
        }

        void ScriptCallbackProcedure(object luaResult) {
            // A negative script result locks the area until the other collider leaves it.
            if (Convert.ToInt32(luaResult) < 0) {
                LockToExit();
            }
        }

        #endregion // MonoBehaviour functions
    }
}
