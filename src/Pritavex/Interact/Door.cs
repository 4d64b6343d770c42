/*
 * ReactDoor reads a script result. If the result converts to zero or more, it hides the effects
 * object, disables the collider and turns off interaction on the ContactableObject, so the contact
 * script cannot run again. A negative result leaves the door unchanged.
 */
using Pritavex.ScriptEngine;
using System;
using UnityEngine;

namespace Pritavex.Interact
{
    [RequireComponent(typeof(ContactableObject))]
    [RequireComponent(typeof(Collider))]
    public class Door : MonoBehaviour
    {
        [SerializeField] GameObject _effects;

        ContactableObject _contactableObject;

        void Awake()
        {
            _contactableObject =  GetComponent<ContactableObject>();
        }

        void ReactDoor(object luaResult)
        {
            if (Convert.ToInt32(luaResult) >= 0)
            {
                _effects.SetActive(false);
                _contactableObject.BaseCollider.enabled = false;
                _contactableObject.Interactable = false;
            }
        }
    }
}
