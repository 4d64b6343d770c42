/*
 * Lifts a joint transform to a height chosen at random between the min and max settings when the
 * component wakes.
 */
using UnityEngine;

namespace Pritavex.Character
{
    [DisallowMultipleComponent]
    public class FloatedBehavior : MonoBehaviour
    {
        [SerializeField]
        protected Transform m_joint;
        [Header("Height")]
        [SerializeField]
        private float m_maxHeight = 10f;
        [SerializeField]
        private float m_minHeight = 5f;
        protected float m_height;

        public Transform Joint => m_joint;

        public float MaxHeight => m_maxHeight;

        public float MinHeight => m_minHeight;

        protected virtual void Awake()
        {
            // Stored in the protected m_height, which FlyingEnemySuddenDescent builds its motion
            // on.
            m_height = Random.Range(m_minHeight, m_maxHeight);
            m_joint.transform.localPosition = Vector3.up * m_height;
        }
    }
}
