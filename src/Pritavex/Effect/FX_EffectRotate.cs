/*
 * Spins its object every frame by fixed per-axis Euler angles in degrees, which are set in the
 * inspector and exposed as read-only properties.
 */
using UnityEngine;

namespace Pritavex.Effect
{
    public class FX_EffectRotate : MonoBehaviour
    {
        [SerializeField] float _moveX = default;
        [SerializeField] float _moveY = default;
        [SerializeField] float _moveZ = default;

        public float MoveX { get { return _moveX; } }
        public float MoveY { get { return _moveY; } }
        public float MoveZ { get { return _moveZ; } }

        void Update()
        {
            // The step is not scaled by Time.deltaTime, so speed follows frame rate: a MoveY of 2
            // at 60 fps turns 120 degrees per second.
            transform.Rotate(new Vector3(MoveX, MoveY, MoveZ));
        }
    }
}
