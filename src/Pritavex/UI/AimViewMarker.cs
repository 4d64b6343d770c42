/*
 * Each marker follows one target on screen during aiming, is cloned from an inactive template, and
 * is refreshed in LateUpdate. UpdatePosition classifies the target as in weapon range, visible but
 * out of range up to 300, or not captured; it places the marker, shows the distance and colours it
 * by state. A marker destroys itself once its target is no longer alive. AimView reads
 * GetDistanceFromReticle to find the nearest marker and calls Activate to highlight it.
 */
using System.Text;
using TMPro;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Battle;
using Pritavex.UI;
using Pritavex.Library;
using UnityEngine;
using UnityEngine.UI;
using CharacterBrain = Pritavex.Character.CharacterBrainBase;

namespace Pritavex.UI
{
	/// @file AimViewMarker.cs
	/// @brief 照準を合わせている間に表示する各ターゲットのマーカーを管理するクラス
	public class AimViewMarker : MonoBehaviour
	{
		// ポイント捕捉状態
		const int CAPTURED_IN_RANGE = 2;
		/// <summary>
		/// UpdatePosition relies on the ordering NOT_CAPTURED &lt; CAPTURED_OUT_RANGE &lt;
		/// CAPTURED_IN_RANGE when it tests captured &gt; NOT_CAPTURED.
		/// </summary>
		const int CAPTURED_OUT_RANGE = 1;
		const int NOT_CAPTURED = 0;

		[SerializeField] private CanvasGroup _canvasGroup = null;
		[SerializeField] private Animator _animator = null;
		[SerializeField] private TextMeshProUGUI _distanceText = null;
		[SerializeField] private Image[] _images = null;

		private ReferenceHelper _target;
		private CharacterBrain _vehicle;
		private float _rangeDistance;
		/// <summary>
		/// Computed once in CreateFrom from the screen size at creation.
		/// </summary>
		private Vector2 _centerOfScreen;

		/// <summary>
		/// The previous state, used to recolour only on change and by GetDistanceFromReticle.
		/// </summary>
		private int _captured = NOT_CAPTURED;
		/// <summary>
		/// Screen position of the target, updated only while the target is captured.
		/// </summary>
		private Vector2 _pos;

		public static AimViewMarker CreateFrom(GameObject copyFrom, ReferenceHelper target, CharacterBrain vehicle, float rangeDistance)
		{
			// The clone is placed under the same parent as the template.
			var obj = Instantiate(copyFrom, copyFrom.transform.parent);
			var marker = obj.GetComponent<AimViewMarker>();
			marker._target = target;
			marker._vehicle = vehicle;
			marker._rangeDistance = rangeDistance;
			marker._centerOfScreen = new Vector2(Screen.width / 2f, Screen.height / 2f);
			// Runs before activation, so the marker has its position and state on its first
			// visible frame.
			marker.UpdatePosition();
			obj.SetActive(true);
			return marker;
		}

		public ReferenceHelper Target => _target;

		void LateUpdate()
		{
			// When the target is no longer alive the marker destroys itself, which is why AimView
			// skips null entries.
			if (null != _target) {
				if (_target.IsAlive) {
					UpdatePosition();
				}
				else {
					Destroy(this.gameObject);
				}
			}
		}

		private void UpdatePosition()
		{
			// ターゲットの方向を向いていているかどうか
			int captured = IsCaptured();

			if (captured > NOT_CAPTURED) {
				// UI 座標系で位置を取得する
				_pos = RectTransformUtility.WorldToScreenPoint(CamController.Instance.Camera, _target.HitLocatorPosition);
				var cameraOfUi = PerspectiveCanvas.Instance.UiCameraController.GetComponent<Camera>();
				RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)PerspectiveCanvas.Instance.transform, _pos, cameraOfUi, out var pos);

				transform.localPosition = pos;

				// プレイヤーとターゲットの距離を更新する
				var distance = Utils.GetCharaToCharaDistance(_vehicle, _target.CharacterBrain);
				// The text is assigned only when the two-decimal string changes.
				var distanceString = distance.ToString("F2");
				if (Battle.BattleManager.IsInWar) {
					_distanceText.gameObject.SetActive(false);
				} else {
					_distanceText.gameObject.SetActive(true);
					if (_distanceText.text != distanceString) {
						_distanceText.text = distanceString;
					}
				}

				// 表示
				if (_canvasGroup.alpha != 1f) {
					_canvasGroup.alpha = 1f;
				}

				// 更新が有れば色を変更する
				if (_captured != captured) {
					// White when in range, grey when out of range; applied only when the state
					// changes.
					var color = (captured == CAPTURED_IN_RANGE) ? Color.white : Color.gray;
					for (int i=0; i<_images.Length; i++) {
						_images[i].color = color;
						_distanceText.color = color;
					}
				}
			}
			else {
				// 非表示
				if (_canvasGroup.alpha != 0f) {
					_canvasGroup.alpha = 0f;
				}
			}

			_captured = captured;
		}

		/// <summary>
		/// リティクル上にターゲットが居るかを返す
		/// </summary>
		/// <returns>ターゲットの捕捉状態</returns>
		private int IsCaptured()
		{
			int result = NOT_CAPTURED;

			// A positive local z means the target is in front of the camera.
			if (CamController.Instance.Camera.transform.InverseTransformPoint(_target.HitLocatorPosition).z > 0f)
			{
				// カメラの視野角の個所にいるかを判断する
				var vec1 = CamController.Instance.Camera.transform.forward;
				var vec2 = _target.HitLocatorPosition - CamController.Instance.Camera.transform.position;
				// The angle from the camera's forward direction must be less than fieldOfView plus
				// 5 degrees.
				if (Vector3.Angle(vec1, vec2) < CamController.Instance.Camera.fieldOfView + 5f)
				{
					// 壁越しにあるかを判断する
					if (_vehicle.IsInsight(_target.Object))
					{
						// 武器の射程に入っているかを判断する
						var distance = Pritavex.Library.Utils.GetCharaToCharaDistance(_vehicle, _target.CharacterBrain);
						// Example with range 120: a distance of 150 gives CAPTURED_OUT_RANGE, and
						// 350 gives NOT_CAPTURED because it exceeds 300.
						if (distance <= _rangeDistance) {
							result = CAPTURED_IN_RANGE;
						}
						else if (distance <= 300f) {
							result = CAPTURED_OUT_RANGE;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// レティクルとマーカーの距離を取得する
		/// </summary>
		/// <returns>レティクルとマーカーの距離</returns>
		public float GetDistanceFromReticle()
		{
			// Markers that are not in range return float.MaxValue, so AimView never selects them.
			var distance = float.MaxValue;
			if (_captured == CAPTURED_IN_RANGE) {
				distance = (_pos - _centerOfScreen).magnitude;
			}
			return distance;
		}

		StringBuilder _sb = new StringBuilder();

		public void Activate(bool activate)
		{
			// The animator parameter is written only when the value changes.
			if (activate != _animator.GetBool("Activated")) {
				_animator.SetBool("Activated", activate);
			}
		}
	}
}
