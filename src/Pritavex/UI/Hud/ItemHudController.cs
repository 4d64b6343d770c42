/*
 * Shows picked-up items one at a time through two alternating HUD panels, with the name, rarity
 * icons, a NEW plate and a rarity-based sound. Items go into a static queue shared by every
 * instance. The first item slides in, and a timed coroutine chain cross-fades to the other panel
 * for each later item until the queue empties. A row of small reserved indicators lights up for up
 * to three waiting items and fades out again as they are shown.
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
	public class ItemHudController	:	Pritavex.Core.Singleton<ItemHudController>
	{
		/// <summary>
		/// One pending item and whether it counts as newly obtained; Show may clear the flag.
		/// </summary>
		class Queue
		{
			public ItemEntityBase	itemEntity	;
			public bool				isNew		;
		}

		[System.Serializable]
		class Hud
		{
			public Animator animator;
			public TextMeshProUGUI textMeh;
			public Image rarityPlate;
			public Image[] rarity;
			public Image newPlate;
		}

		[SerializeField] private float KEEP_SHOW_TIME = 1.0f;
		[SerializeField] Hud[] _huds;

		/// <summary>
		/// Indicator k is lit when the queue reaches k+2 items.
		/// </summary>
		[SerializeField] Animator[] _reservedList;

		[SerializeField] UiCameraController _uiCamera;

		Hud _showHud;
		static List<Queue> _queue = new List<Queue>();
		int _soundStopRequestCount = 0;

		//-- 表示のキューイング --
		public void ReserveShowHud(ItemEntityBase itemEntity, bool isNew)
		{
			var queue = new Queue();

			queue.itemEntity	= itemEntity;
			queue.isNew			= isNew;

			_queue.Add(queue);

			// 予約リストに一つしか登録されてなければ追加表示
			if (_queue.Count == 1) {
				_showHud = _huds[0];
				Show( _showHud, false );
			} else if (_queue.Count < 5) {
				if (!_reservedList[_queue.Count - 2].GetCurrentAnimatorStateInfo(0).IsName("fadeIn"))	{
					_reservedList[_queue.Count - 2].SetTrigger( "FadeIn" );
				}
			}
		}
		//-- HUD表示--
		void Show( Hud hud, bool fade )
		{
			// テキスト差し込み
			hud.textMeh.text = _queue[0].itemEntity.MasterData.PublicName;

			//-- 種別ごとの特殊処理 --
			switch (_queue[0].itemEntity.ItemId) {
				case "HOID_IRON_SCRAP":
				case "HOID_HIGHTECH_SCRAP":
					// Items with these ids must be ItemScrapEntity instances, otherwise the cast
					// throws InvalidCastException.
					ItemScrapEntity scrap = (ItemScrapEntity)_queue[0].itemEntity;

					// Appends the weight with two decimals; for example, 1.5 becomes "1.50ｔ".
					hud.textMeh.text = _queue[0].itemEntity.MasterData.PublicName
									 + string.Format( "{0:0.00}", scrap.Weight ) + "ｔ";

					// スクラップ拾った時はNEWが表示されないように
					_queue[0].isNew = false;
					break;
				default: break;
			}

			// レアリティプレートの差し替え/表示非表示
			if (_queue[0].itemEntity.Rarity >= 0) {
				hud.rarityPlate.gameObject.SetActive( true );
				for (int num = 0; num < hud.rarity.Length; num++) {
					// Rarity r lights the first r+1 icons; for example, rarity 2 shows icons 0 to
					// 2 and hides the rest.
					if (num < _queue[0].itemEntity.Rarity + 1)	{ hud.rarity[num].gameObject.SetActive( true ); }
					else										{ hud.rarity[num].gameObject.SetActive( false ); }
				}
			} else {
				hud.rarityPlate.gameObject.SetActive( false );
			}

			// NEWプレートの表示非表示
			hud.newPlate.gameObject.SetActive( _queue[0].isNew );

			// 予約されているプレートをフェードアウト
			if (_reservedList[0].GetCurrentAnimatorStateInfo(0).IsName("fadeIn") && _queue.Count < 4) {
				_reservedList[_queue.Count - 1].SetTrigger( "FadeOut" );
			}

			// アニメーションの切り替え
			if (fade)	{ hud.animator.SetTrigger( "FadeIn" ); }
			else		{ hud.animator.SetTrigger( "SlideIn" ); }

			// 声再生
			string key = "";

			switch (_queue[0].itemEntity.Rarity) {
			case 0:
				if (_queue[0].isNew)	{ key = "Play_NewItemDrop"; }
				else					{ key = "Play_ItemRate1"; }
				break;
			case 1:
				if (_queue[0].isNew)	{ key = "Play_NewItemDrop"; }
				else					{ key = "Play_ItemRate2"; }
				break;
			// Rarity 2 to 4 always uses the same sound, even for new items; the other cases pick
			// the new-item sound when isNew is set.
			case 2:
			case 3:
			case 4:
				key = "Play_ItemRate3";
				break;
			default:
				if (_queue[0].isNew)	{ key = "Play_NewItemDrop"; }
				else					{ key = "Play_ItemRate1"; }
				break;
			}

            PlaySound(key);

			//-- 表示コルーチン --
			StartCoroutine( KeepShow() );
		}

		//-- 表示しっぱなしまで待つ --
		IEnumerator KeepShow()
		{
			yield return new WaitForSecondsRealtime( KEEP_SHOW_TIME );

			// Entries are class objects, so this removes the head entry itself by reference.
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
		}


		// 非表示中のHUD取得
		Hud GetHideHud()
		{
			Hud ret = null;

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
        private void PlaySound(string soundName)
		{
            if (_soundStopRequestCount <= 0)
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
			if (_soundStopRequestCount <= 0)
			{
				_soundStopRequestCount = 0;
			}
        }

		// HUD表示リセット
		public void RemoveReservedQueue()
		{
			// Keeps the displayed head and fades out every indicator, since no items wait any
			// more.
			if (_queue.Count > 1) {
				_queue.RemoveRange( 1, _queue.Count - 1 );

				foreach (Animator v in _reservedList)	{ v.SetTrigger( "FadeOut" ); }
			}
		}
	}
}
