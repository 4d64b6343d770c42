/*
 * Exposes the serialized CharacterBrain, so a collider's object can be traced back to its owning
 * brain.
 */
using UnityEngine;

namespace Dogs.Character
{
    public class HitCollider : MonoBehaviour
    {
        [SerializeField] private CharacterBrain m_me;

        public CharacterBrain Brain => m_me;
    }
}
