/*
 * Spins its object every frame by the configured per-axis angles, read through the public
 * properties.
 */
using UnityEngine;

// 振り撒くような動きを実現するためのスク
namespace Garvaren.Effect {
    public class FX_EffectRotate : MonoBehaviour {

        // x方向に進む距離
        [SerializeField]
        float _moveX;
        public float MoveX { get { return _moveX; } }

        // y方向に進む距離
        [SerializeField]
        float _moveY;
        public float MoveY { get { return _moveY; } }

        // z方向に進む距離
        [SerializeField]
        float _moveZ;
        public float MoveZ { get { return _moveZ; } }

        // Update is called once per frame
        void Update() {
            // The angles are in degrees per frame, not per second, so the spin speed follows the
            // frame rate.
            transform.Rotate(new Vector3(MoveX, MoveY, MoveZ));
        }
    }
}
