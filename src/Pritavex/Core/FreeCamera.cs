/*
 * Orbits a camera around a follow point and repositions it every Update from a pitch and a yaw,
 * pulling it in when geometry blocks the line from that point. SetFollow finds the point as a
 * "__CAMERA" locator on a character. SetAngle, SetDeltaAngle and Recenter only change the stored
 * angles; UpdateTransform turns them into a position and rotation. Pitch is clamped to the minimum
 * and maximum limits, while yaw is never wrapped or clamped. Obstacles are detected with the
 * field's BlindEnemySightLayerMask.
 */
using System;
using Cinemachine;
using UnityEngine;
using Pritavex;
using Pritavex.Character;
using Pritavex.Map;

namespace Pritavex.Core
{
    [RequireComponent(typeof(CinemachineVirtualCamera))]
    public class FreeCamera : MonoBehaviour
    {
        [NonSerialized]
        private CinemachineVirtualCamera _vc;

        [SerializeField]
        private float _offsetY;

        /// <summary>
        /// The offset along the view direction. A negative value places the camera behind the
        /// follow point, opposite to where it looks.
        /// </summary>
        [SerializeField]
        private float _offsetZ = -8f;

        /// <summary>
        /// A fixed extra tilt in degrees, added to the pitch so the camera sits slightly above the
        /// follow point even at pitch 0.
        /// </summary>
        [SerializeField]
        private float _gapX = 5f;

        /// <summary>
        /// Radius of the sphere used both for the inside-geometry check and for the obstacle sweep.
        /// </summary>
        [SerializeField]
        private float _colliderRadius = 0.6f;

        /// <summary>
        /// The pitch limits are in degrees and apply to both SetAngle and SetDeltaAngle.
        /// </summary>
        [SerializeField]
        private float _minX = -60f;

        [SerializeField]
        private float _maxX = 60f;

        /// <summary>
        /// X軸回りの角度（上下方向を向く角度）。
        /// </summary>
        private float _angleX = 0f;

        /// <summary>
        /// Y軸回りの角度（左右方向を向く角度）。
        /// </summary>
        private float _angleY = 0f;

        private Transform _pivot;

        /// <summary>
        /// 対象となるキャライン。
        /// </summary>
        private CharacterBrainBase _target;

        /// <summary>
        /// カメラの追従対象を取得。
        /// </summary>
        public Transform Follow { get { return _follow; } }

        /// <summary>
        /// カメラの注目対象を取得。
        /// </summary>
        public CharacterBrainBase Target { get { return _target; } }

        [SerializeField]
        private Transform _follow;

        private void Start() {
            _vc = GetComponent<CinemachineVirtualCamera>();
        }

        private void OnEnable() {
        }

        private void Update() {
            UpdateTransform();
        }

        /// <summary>
        /// カメラ操作と障害物をもとにカメラのTransformを更新する。
        /// </summary>
        public void UpdateTransform() {
            // Without a follow transform the camera keeps its last pose.
            if (_follow == null) {
                return;
            }

            // 自機（※いまは未定義）の注視対象から位置を取得。

            var followPosition = _follow.position + Vector3.up * _offsetY;

            // 角度による回転量からカメラの移動先の方向ベクトルを取得。

            var cameraDirection = (followPosition + new Vector3(
                    Mathf.Sin(_angleY * Mathf.Deg2Rad),
                    -Mathf.Sin((_gapX + _angleX) * Mathf.Deg2Rad),
                    Mathf.Cos(_angleY * Mathf.Deg2Rad))
                - followPosition);
            // Trace with yaw 0, pitch 0, a gap of 5 and an offset of -8: the direction is (0,
            // -0.087, 1), and after normalising and scaling by -8 the camera ends up at about (0,
            // +0.70, -7.97) from the follow point, behind it and a little above.
            var cameraPosition = followPosition + cameraDirection.normalized * _offsetZ;
            var cameraOffset = cameraPosition - followPosition;

            // 注目対象とカメラの間に障害物があったら、障害物に当たる位置で止まる。

            var blindEnemySightLayerMask = FieldController.Instance.BlindEnemySightLayerMask;

            // hack:
            // 注目対象の内部にカメラがあるとき見えないことの対策
            var isInHole = Physics.CheckSphere(followPosition, _colliderRadius, (int)blindEnemySightLayerMask);
            // SphereCast does not report colliders that already overlap its starting sphere, so
            // when the follow point is inside geometry the cast is skipped and the camera keeps
            // its full distance. On a hit, the camera moves in along the same direction to the hit
            // distance: a hit at 3 on an 8-unit offset leaves it 3 units from the follow point.
            if (isInHole == false &&
                Physics.SphereCast(
                followPosition,
                _colliderRadius,
                cameraOffset.normalized,
                out RaycastHit hit,
                cameraOffset.magnitude,
                (int)blindEnemySightLayerMask)) {
                // 何かが中途にあるとき
                cameraPosition = followPosition + cameraOffset.normalized * hit.distance;
            }

            // 最後にカメラの位置と回転を決定したい
            transform.position = cameraPosition;
            // The camera is aimed at the follow point with world up, so it never rolls.
            transform.LookAt(followPosition, Vector3.up);
        }

        /// <summary>
        /// Lets Recenter be run from the component's context menu in the editor.
        /// </summary>
        [ContextMenu("Recenter")]
        /// <summary>
        /// カメラ回転を初期化して、注目対象の正面に向ける。
        /// </summary>
        public void Recenter() {
            // X軸回りの角度（上下方向を向く角度）。
            _angleX = 0f;

            // Y軸回りの角度（左右方向を向く角度）は、注目対象の方向に合わせる。
            if (_follow != null) {
                // With yaw equal to the follow's heading, the direction vector points where the
                // follow faces, and the negative offset puts the camera behind it.
                _angleY = _follow.rotation.eulerAngles.y;
            }
        }

        /// <summary>
        /// このカメラの注目対象を設定します。
        /// </summary>
        /// <param name="target"></param>
        public void SetFollow(CharacterBrainBase target) {
            // _follow becomes the "__CAMERA" locator found on the character rather than the
            // character's own transform, and the character is stored as Target.
            var follow = LocatorFinder.Find(target.gameObject, "__CAMERA", false, 0);
            _follow = follow;
            _target = target;
        }

        /// <summary>
        /// 絶対値回転設定
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetAngle(float x, float y) {
            // Euler-style angles become signed before clamping: 350 becomes -10, and 200 becomes
            // -160, which the default limits then clamp to -60.
            x = x < 180 ? x : x - 360;

            // X軸回りの角度（上下方向を向く角度）。
            _angleX = Mathf.Clamp(x, _minX, _maxX);

            // Y軸回りの角度（左右方向を向く角度）。
            _angleY = y;
        }

        /// <summary>
        /// 差分値回転設定
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void SetDeltaAngle(float dx, float dy) {

            // X軸回りの角度（上下方向を向く角度）。
            _angleX = Mathf.Clamp(_angleX + dx, _minX, _maxX);

            // Y軸回りの角度（左右方向を向く角度）。
            _angleY = _angleY + dy;
        }
    }
}
