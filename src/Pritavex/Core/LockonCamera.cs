/*
 * Places and turns this object each frame so it follows one transform while aiming at another.
 * Each Update puts the camera at an offset turned to face from the follow target toward the
 * look-at target. A sphere cast against the field controller's layer mask pulls the camera in if
 * something blocks the way. The camera then turns toward the look-at target with extra pitch and
 * yaw added. If either target is missing, it asks the field controller to go back to its default
 * camera. SetFollow and SetLookAt change the targets at runtime.
 */
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.Assertions;
using Pritavex.Map;

namespace Pritavex.Core
{
    /// <summary>
    /// ロックオンカメラ
    /// </summary>
    [RequireComponent(typeof(CinemachineVirtualCamera))]
    public class LockonCamera : MonoBehaviour
    {
        /// <summary>
        /// Yオフセット
        /// </summary>
        [SerializeField]
        private float _offsetY = -0.2f;

        /// <summary>
        /// Xオフセット
        /// </summary>
        [SerializeField]
        private float _offsetX = 1f;

        /// <summary>
        /// Zオフセット
        /// </summary>
        [SerializeField]
        private float _offsetZ = -3.0f;

        /// <summary>
        /// Y軸角度のギャップ補充
        /// </summary>
        [SerializeField]
        private float _gapY = -5f;

        /// <summary>
        /// X軸角度のギャップ補充
        /// </summary>
        [SerializeField]
        private float _gapX = 5f;

        /// <summary>
        /// 球面カメラとの接触を判定する半径
        /// </summary>
        [SerializeField]
        private float _colliderRadius = 0.6f;

        /// <summary>
        /// 自分自身のCinemachineVirtualCamera
        /// </summary>
        [NonSerialized]
        private CinemachineVirtualCamera _vc;

        /// <summary>
        /// 追従対象
        /// </summary>
        [SerializeField]
        private Transform _follow;

        /// <summary>
        /// 注視対象
        /// </summary>
        [SerializeField]
        private Transform _lookAt;

        /// <summary>
        /// オフセット
        /// </summary>
        private Vector3 offset;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            _vc = GetComponent<CinemachineVirtualCamera>();
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            UpdateTransform();
        }

        /// <summary>
        /// カメラ位置決定
        /// </summary>
        public void UpdateTransform()
        {
            // With no target there is nothing to aim at, and the reset only runs once the field
            // controller reports that it is initialized.
            if(_follow == null || _lookAt == null)
            {
                if (FieldController.IsInitialized)
                {
                    FieldController.Instance.ResetToDefaultCamera(CinemachineVirtualCameraBase.BlendHint.CylindricalPosition);
                }
                return;
            }

            try
            {
                Quaternion lookR = Quaternion.LookRotation(_lookAt.position - _follow.position);
                
                offset.Set(_offsetX, _offsetY, _offsetZ);
                // The offset is measured in a frame that faces from the follow point toward the
                // look-at point. For example, the defaults (1, -0.2, -3) put the camera 3 units
                // behind the follow point, 1 unit to its right and 0.2 units below it.
                Vector3 target = _follow.position + lookR * offset;

                LayerMask mask = FieldController.Instance.BlindEnemySightLayerMask;
                
                Vector3 direction = target - _follow.position;
                // A sphere cast does not report colliders it already overlaps at its start, so if
                // the sphere touches the mask at the follow point, the full offset is used.
                // Otherwise, a hit shortens the distance.
                if (Physics.CheckSphere(_follow.position, _colliderRadius, mask) ||
                    !Physics.SphereCast(_follow.position, _colliderRadius, direction.normalized, out RaycastHit hit, direction.magnitude, mask)
                )
                {
                    transform.position = target;
                }
                else
                {
                    // Moving only hit.distance along the same direction keeps the camera on the
                    // line from the follow point, just short of whatever was hit.
                    transform.position = _follow.position + direction.normalized * hit.distance;
                }

                // The rotation aims from the unshortened target point, not from the final
                // position, and then adds _gapX degrees of pitch and _gapY degrees of yaw.
                transform.rotation = Quaternion.LookRotation(_lookAt.position - target, Vector3.up) * Quaternion.Euler(_gapX, 0, 0) * Quaternion.Euler(0, _gapY, 0);
            }
            catch(Exception)
            {
                // nop
            }
        }

        /// <summary>
        /// Followを設定
        /// </summary>
        public void SetFollow(Transform target)
        {
            _follow = target;
        }

        /// <summary>
        /// Lookを設定
        /// </summary>
        public void SetLookAt(Transform target)
        {
            _lookAt = target;
        }
    }
}
