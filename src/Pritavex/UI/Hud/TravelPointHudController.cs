/*
 * Shows queued travel-point name banners one at a time. ReserveShowHud appends an id and starts
 * display only when the queue was empty. Show reads the head's public name and slides in. KeepShow
 * waits, then slides out, and WaitAnimation waits for the "keepHide" state before HideCompleted
 * drops the head and shows the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI.Hud
{
	/// <summary>
	/// 地点名表示HUDのON/OFF
	/// </summary>
	public class TravelPointHudController : Singleton<TravelPointHudController>
	{
		/// <summary> 表示中の時間 </summary>
		[SerializeField] private float KEEP_SHOW_TIME = 2f;

		/// <summary>HUD</summary>
		[SerializeField] private Hud _hud;

		/// <summary>UIカメラ</summary>
		[SerializeField] private UiCameraController _uiCamera;

		/// <summary> 表示待ちのキュー </summary>
		private static List<string> _queue = new List<string>();


		public void ReserveShowHud(string travelPointId)
		{
			_queue.Add(travelPointId);
			// A count of one means nothing was showing; otherwise the running chain reaches this
			// id later.
			if(_queue.Count == 1)
			{
				Show();
			}
		}


		private void Show()
		{
			MmTravelPoint.Param param = MasterManager.Instance.TravelPoint.Find(_queue[0]);
			_hud.textMeh.text = param.PublicName;

			_hud.animator.SetTrigger("SlideIn");
			StartCoroutine(KeepShow());
		}

		[Serializable]
		private class Hud
		{
			public Animator animator;
			public TextMeshProUGUI textMeh;
		}

		private IEnumerator KeepShow()
		{
			// Realtime waiting keeps the banner timing unaffected by time scale.
			yield return new WaitForSecondsRealtime(KEEP_SHOW_TIME);
			_hud.animator.SetTrigger("SlideOut");
			StartCoroutine(WaitAnimation(_hud.animator, "keepHide", HideCompleted));
		}

		private void HideCompleted()
		{
			// Removing the head only after the slide-out finishes keeps ReserveShowHud from
			// starting a second concurrent display.
			_queue.Remove(_queue[0]);
			if(_queue.Count != 0)
			{
				Show();
			}
		}

		private IEnumerator WaitAnimation(Animator animator, string finalState, UnityAction done = null)
		{
			yield return new WaitForSecondsRealtime(0.1f);
			// Polls each frame until the animator's base layer enters the given state.
			yield return new WaitWhile(() => !animator.GetCurrentAnimatorStateInfo(0).IsName(finalState));
			done?.Invoke();
		}
	}
}
