/*
 * Shows floating battle text over a world position. Create clones a template onto the popup canvas
 * and gives it a random drift, and SetChild stacks further popups beneath a root one. Start fades
 * and scales the root in on unscaled time, passes its progress to the children, then waits and
 * destroys the clone. LateUpdate projects the root onto the screen each frame, hides it when it is
 * behind the camera, and keeps children at fixed offsets from it.
 */
using System.Collections;
using System.Collections.Generic;
using EasingLerps;
using UnityEngine;
using Pritavex.Core;
using TMPro;

namespace Pritavex.Battle
{
	public class DamagePopup : MonoBehaviour
	{
		static readonly float LINE_SPACING   = 4.0f;
		static readonly float POPUP_DURATION = 0.9f;
		static readonly float STAY_DURATION  = 0.3f;

		static float s_lastAngle    = 180.0f;
		static GameObject _dataRoot = null;
		/// <summary>
		/// Indexed by (int)TextType, so the enum order has to match this array.
		/// </summary>
		static string[] TextObjectName = new string[]
		{
			"DamagePopUp_Normal",
			"DamagePopUp_Critical",
			"DamagePopUp_Locatiion",
			"DamagePopUp_State",
		};

		public enum TextType
		{
			NORMAL,
			CRITICAL,
			LOCATIONL,
			STATE,
		}
		[SerializeField]
		public TextMeshProUGUI _textMesh;
		Vector3 _pos;
		RectTransform _rt;

		Vector2 _popupVector;
		float _popupMagnitude;
		public float _time;
		public DamagePopup _parent;
		public List<DamagePopup> _child;
		[SerializeField]
		Behaviour[] _images;
		float _t;

		public static DamagePopup Create(TextType type, Vector3 position, string damage, Color colorTop, Color colorBottom, DamagePopup parent = null)
		{
			// Kept in a static after the first search; if the object is later destroyed, Unity's
			// null comparison makes the next call search again.
			if(_dataRoot == null)
				_dataRoot = GameObject.Find("Canvas - ScreenOverlay/DamagePopupCanvas");
			GameObject popupObject = Object.Instantiate(_dataRoot.transform.Find(TextObjectName[(int)type]).gameObject);
			popupObject.transform.SetParent(Singleton<DamagePopupCanvas>.Instance.transform, false);
			popupObject.transform.gameObject.SetActive(true);
			DamagePopup damagePopup = popupObject.GetComponentInChildren<DamagePopup>();
			damagePopup._textMesh.text = damage;
			damagePopup._textMesh.colorGradient = new VertexGradient(colorTop, colorTop, colorBottom, colorBottom);
			damagePopup._textMesh.alpha = 0f;
			damagePopup._textMesh.enabled = false;
			damagePopup._pos = position;
			damagePopup._parent = null;
			damagePopup._child = null;
			damagePopup._time = 0f;

			damagePopup._rt = (RectTransform)popupObject.transform;
			// Drift is aimed roughly opposite the previous popup's: 180° plus a value within 100°
			// of the last angle. Example: a last angle of 180 gives 260..460, stored wrapped into
			// 0..360.
			float rad = 180f + Random.Range(s_lastAngle - 100f, s_lastAngle + 100f);
			damagePopup._popupVector = new Vector2(Mathf.Sin(rad * Mathf.Deg2Rad), Mathf.Cos(rad * Mathf.Deg2Rad));
			damagePopup._popupMagnitude = Random.Range(30f, 100f);
			s_lastAngle = Mathf.Repeat(rad, 360f);
			return damagePopup;
		}

		public void SetChild(DamagePopup child)
		{
			if(_child == null)
				_child = new List<DamagePopup>();
			_child.Add(child);
			child._parent = this;
			// A child's _pos is a screen offset from the root, not a world point. Each new child
			// starts at the previous child's offset and moves down by half of both heights plus
			// LINE_SPACING, scaled against a 1080-pixel height; heights 40 and 30 at 1080 give
			// -39.
			child._pos = _child.Count == 1 ? Vector3.zero : _child[_child.Count - 2]._pos;
			DamagePopup parent = _child.Count == 1 ? this : _child[_child.Count - 2];
			child._pos.y -= (parent._textMesh.preferredHeight / 2f + child._textMesh.preferredHeight / 2f + LINE_SPACING) * (Screen.height / 1080f);
		}

		IEnumerator Start()
		{
			while(_time < POPUP_DURATION)
			{
				yield return new WaitForEndOfFrame();
				// 親に合わせて表示するときは途中で止める
				if(_parent == null)
				{
					// Only roots advance time; children take the _time the root copies into them,
					// which also ends their loop.
					_time = Mathf.Clamp(_time + Time.unscaledDeltaTime, 0f, POPUP_DURATION);
					float rate = Easing.EasingLerp(Easing.EaseFunc.Expo, Easing.EaseType.EaseOut, _time, 0f, 1f, POPUP_DURATION);
					_textMesh.transform.localScale = Vector3.one * rate;
					_textMesh.alpha = rate;
					if(_child != null)
					{
						foreach(DamagePopup child in _child)
						{
							child._time = _time;
							child._textMesh.alpha = rate;
						}
					}
				}
			}
			yield return new WaitForSecondsRealtime(POPUP_DURATION);

			yield return new WaitForSecondsRealtime(STAY_DURATION);
			// Removes the object above this component's, together with everything beneath it.
			Destroy(gameObject.transform.parent.gameObject);
		}

		void LateUpdate()
		{
			_t += TimeManager.SystemTime.DeltaTime;
			float rate = Easing.EasingLerp(Easing.EaseFunc.Expo, Easing.EaseType.EaseOut, Mathf.Clamp(_t, 0f, POPUP_DURATION) / POPUP_DURATION, 0f, 1f, 1f);
			Vector2 popupVector = _popupVector * _popupMagnitude * rate;

			if(_parent == null)
			{
				bool isActive = false;
				// Placed only when the point is in front of the camera; otherwise the text and
				// images are just disabled.
				if(Singleton<CamController>.Instance.Camera.transform.InverseTransformPoint(_pos).z > 0)
				{
					Vector3 v = (_pos - Singleton<CamController>.Instance.Camera.transform.position).normalized;
					if(Mathf.Abs(Vector3.Angle(Singleton<CamController>.Instance.Camera.transform.forward, v)) < 90)
					{
                        _rt.position =
							RectTransformUtility.WorldToScreenPoint
								(Singleton<CamController>.Instance.Camera, _pos) + popupVector;
                        isActive = true;
					}
				}
				_textMesh.enabled = isActive;
				for(int i = 0;i < _images.Length;i++)
				{
					_images[i].enabled = isActive;
				}
			}
			if(_child != null)
			{
				foreach(DamagePopup child in _child)
				{
					child._rt.position = _rt.position + child._pos;
					child._textMesh.enabled = _textMesh.enabled;
				}
			}
		}
	}
}
