/*
 * Holds the squared distance to the player that PcDistanceJobSystem writes, and works out the
 * plain distance only when it is read.
 */
using Garvaren.Core;
using UnityEngine;

namespace Dogs.Character
{
    public class PcDistance : GetableAllEnabled<PcDistance>
    {
        [SerializeField] private float m_sqrDistance;
        [SerializeField] private float m_distance;

        public float SqrDistance => m_sqrDistance;
        public float Distance
        {
            get
            {
                // NaN marks the stored root as stale, so the square root is taken once per new
                // value. For example, 25 gives 5 on the first read, and that result is kept after
                // that.
                if(float.IsNaN(m_distance))
                {
                    m_distance = Mathf.Sqrt(m_sqrDistance);
                }
                return m_distance;
            }
        }

        public void SetSqrtDistance(float sqrtDistance)
        {
            m_sqrDistance = sqrtDistance;
            m_distance = float.NaN;
        }
    }
}
