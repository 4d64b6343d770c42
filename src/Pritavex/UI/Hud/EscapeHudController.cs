/*
 * Shows the escape HUD only while BattleManager.Runaway is set, user control is unlocked, and both
 * system and in-game time are running. The HUD is hidden from Awake and is polled every frame once
 * GameManager has initialised.
 */
using System.Collections;
using Pritavex.Battle;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI.Hud
{
	public class EscapeHudController : Singleton<EscapeHudController>
	{
		[SerializeField] private GameObject _root;

		protected override void Awake()
		{
			base.Awake();
			_root.SetActive(false);
		}

		private IEnumerator Start()
		{
			yield return new WaitUntil(() =>
			{
				return GameManager.IsInitialized;
			});

			StartCoroutine(Coroutine());
		}

		private IEnumerator Coroutine()
		{
			while (true)
			{
				yield return null;

				bool active = !GameManager.Instance.IsUserControlLocked &&
				              !TimeManager.SystemTime.IsStopped &&
				              !TimeManager.InGameTime.IsStopped &&
				              BattleManager.Runaway;
				_root.SetActive(active);
			}
		}
	}

}
