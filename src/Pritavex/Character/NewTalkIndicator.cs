/*
 * Each frame, places a screen-space marker over one character given by _pcId. It does so only when
 * save data is initialized, the character exists in the hierarchy, and the current scene is
 * Const.IRONBASE_SCENE; otherwise it clears the cached entity and target and hides the marker. The
 * target transform is looked up lazily and cached.
 */
using System;
using Pritavex;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Character
{
	/// <summary>
	/// IRONBASE限定表示マーカー
	/// </summary>
	[DisallowMultipleComponent]
	public class NewTalkIndicator : MonoBehaviour
	{
		[SerializeField]
		private string _pcId = null;

		[SerializeField]
		private GameObject _indicator = null;

		[SerializeField]
		private float _offsetY = 0;

		private Transform _target = null;

		private HumanEntity _entity = null;

		private void LateUpdate()
		{
			if (!GameManager.IsSaveDataInitialized || !Singleton<GameManager>.Instance.IsExistInHierarcy(_pcId) || Singleton<MapJumpManager>.Instance.CurrentSceneName != Const.IRONBASE_SCENE)
			{
				_entity = null;
				_target = null;
				_indicator.SetActive(false);
				return;
			}
			if (_target == null)
			{
				// A failed lookup leaves _target null, so the lookup is retried next frame.
				try
				{
					_entity = Singleton<GameManager>.Instance.GetHumanEntity(_pcId, false, true);
					if (_entity != null)
					{
						_target = Singleton<GameManager>.Instance.FindHumanGameObject(_entity).transform;
					}
				}
				catch (Exception)
				{
					_target = null;
				}
			}
			bool appear = false;
			// Shown only while user control, system time and in-game time all run, and only while
			// HasTalkedTo(_pcId) differs from the entity's LikeabilityUpCount.
			if (_target != null && !Singleton<GameManager>.Instance.IsUserControlLocked && !TimeManager.SystemTime.IsStopped && !TimeManager.InGameTime.IsStopped && Singleton<GameManager>.Instance.HasTalkedTo(_pcId) != _entity.LikeabilityUpCount)
			{
				Vector3 position = _target.position + Vector3.up * _offsetY;
				// A positive z in camera space means the point is in front of the camera; points
				// behind would otherwise project to mirrored screen positions.
				if (Singleton<CamController>.Instance.Camera.transform.InverseTransformPoint(position).z > 0f)
				{
					Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Singleton<CamController>.Instance.Camera, position);
					_indicator.transform.position = screenPos;
					appear = true;
				}
			}
			_indicator.SetActive(appear);
		}
	}
}
