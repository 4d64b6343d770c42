/*
 * Shows gold pickups one at a time through two alternating HUD panels. Each amount is queued; the
 * first one slides in, and a timed coroutine chain then cross-fades to the other panel for each
 * later amount. When the queue is empty, the panel slides out. The queue is static, so every
 * instance shares it, and its head is the amount on screen. A stop-request counter mutes the count
 * sound while it is above zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Item;
using UnityEngine.Events;
using Pritavex.Master;
using Pritavex.Core;
using TMPro;


namespace Pritavex.UI.Hud
{
public class GoldHudController : Pritavex.Core.Singleton<GoldHudController>
{
	[System.Serializable]
	class Hud
	{
		public Animator animator;
		public TextMeshProUGUI textMeh;
		public	TextMeshProUGUI textTotalGold;
	}

	[SerializeField] private float KEEP_SHOW_TIME = 1.0f;
	[SerializeField] Hud[] _huds;
	[SerializeField] UiCameraController _uiCamera;

	Hud _showHud;
	static List<int> _queue = new List<int>();
	int _soundStopRequestCount = 0;


	public bool isSoundStop {
		get { return _soundStopRequestCount > 0; }
	}

	//-- 表示のキューイング --
	public void ReserveShowHud(int gold)
	{
		_queue.Add(gold);

		// 予約リストに一つしか登録されてなければ追加表示
		if (_queue.Count == 1) {
			_showHud = _huds[0];
			Show( _showHud, false );
		}
	}
	//-- HUD表示--
	void Show( Hud hud, bool fade )
	{
		hud.textMeh.text = _queue[0].ToString();
		hud.textTotalGold.text = Pritavex.Core.Singleton<GameManager>.Instance.Gold.ToString();

		// アニメーションの切り替え
		if (fade)	{ hud.animator.SetTrigger( "FadeIn" ); }
		else		{ hud.animator.SetTrigger( "SlideIn" ); }

		PlaySound("Play_GoldCount");

		//-- 表示コルーチン --
		StartCoroutine( KeepShow() );
	}

	//-- 表示しっぱなしまで待つ --
	IEnumerator KeepShow()
	{
		yield return new WaitForSecondsRealtime( KEEP_SHOW_TIME );

		// The head is dropped before checking for more, so a count of 0 here means that amount was
		// the last one.
		_queue.Remove( _queue[0] );
		// 次のHUD表示予約があるかどうか

		if (_queue.Count > 0) {
			_showHud.animator.SetTrigger( "FadeOut" );
			NextHudShow();
		} else {
			_showHud.animator.SetTrigger( "SlideOut" );
		}

		StartCoroutine( WaitAnimation( _showHud.animator, "keepHide", HideCompleted ) );
	}

	// 次の表示
	void NextHudShow()
	{
		var next = GetHideHud();

		Show( next, true );

		_showHud = next;
	}

	// スライド終了まで待つ
	void HideCompleted()
	{
		int num = _queue.Count;

		PlaySound("Stop_GoldCount", true);
	}


	// 非表示中のHUD取得
	Hud GetHideHud()
	{
		Hud ret = null;

		// Returns whichever of the first two panels is not showing, so consecutive amounts
		// alternate between them.
		if (_showHud != _huds[0]) { ret = _huds[0];	}
		else					  { ret = _huds[1]; }

		return ret;
	}

	// アニメーションが次の状態になるまで待つ
	IEnumerator WaitAnimation( Animator animator, string finalState, UnityAction done = null )
	{
		// 次に遷移するのを少し待つ
		yield return new WaitForSecondsRealtime( 0.1f );

		yield return new WaitWhile(()
				=> !animator.GetCurrentAnimatorStateInfo(0).IsName(finalState));

		done?.Invoke();
	}

	// サウンド再生
    private void PlaySound(string soundName, bool force = false)
	{
        // force lets the stop event through even while stop requests are held.
        if (_soundStopRequestCount <= 0 | force)
		{
			AkSoundEngine.PostEvent(soundName, Pritavex.Core.Singleton<Pritavex.Core.CamController>.Instance.Camera.gameObject);
        }
    }

    public void RequestSoundStop()
	{
		_soundStopRequestCount++;
    }

    public void ReleaseSoundStop()
	{
		_soundStopRequestCount--;
		// Clamped so an extra release cannot leave the counter negative.
		if (_soundStopRequestCount <= 0)
		{
			_soundStopRequestCount = 0;
		}
    }

	// HUD表示リセット
	public void RemoveReservedQueue()
	{
		// Keeps the head because it is still on screen and its KeepShow will remove it; only the
		// waiting amounts are dropped.
		if (_queue.Count > 1) {
			_queue.RemoveRange( 1, _queue.Count - 1 );
		}
	}
}
}
