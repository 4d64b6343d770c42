/*
 * Shows a yes/no dialog driven by MenuManager's menu sequence. Every lifecycle step calls
 * MenuSequenceNext to advance, and MenuIn and MenuOut first wait for their animator trigger to
 * finish. MenuStart puts the cursor on No in gamepad mode or clears both buttons' highlight in
 * mouse mode, and MenuUpdate repeats that each time the input mode switches. Choosing a button
 * closes the menu, then runs the stored callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Garvaren.Core;
using Dogs.Core;

namespace Garvaren.UI
{
	public class MenuDialog : MenuSequenceBase
	{
		public delegate void Callback();

		[SerializeField]
		private MenuText _textMessage = null;

		[SerializeField]
		protected MenuCursorTarget _cursorTargetYes = null;

		[SerializeField]
		protected MenuCursorTarget _cursorTargetNo = null;

		protected CanvasGroup _canvasGroup;

		[SerializeField]
		[Header("メニューイン・アウトアニメーション")]
		private Animator _animator = null;

		private Callback _yesCallback = null;
		private Callback _noCallback = null;
		/// <summary>
		/// Holds the input mode seen on the previous update; each frame compares it to detect a
		/// switch.
		/// </summary>
		protected bool _lasControlModeGamePad = true;

		public void SetCallback(Callback yesCallback, Callback noCallback)
		{
			_yesCallback = yesCallback;
			_noCallback = noCallback;
		}

		/// <summary>
		/// Sets only the yes callback; a no callback set earlier is kept.
		/// </summary>
		public void SetCallback(Callback okCallback)
		{
			_yesCallback = okCallback;
		}

		public void SetTextMessage(string text)
		{
			_textMessage.SetText(text);
		}

		/// <summary>
		/// カーソルの決定音IDを設定する
		/// ここで設定したIDかMenuCursorBaseで指定したIDがどちらか一つ再生される
		/// </summary>
		/// <param name="seId"></param>
		public void SetDecideSeId( string seId )
		{
			// Null or empty keeps the cursor's current sound. A given ID plays on the next decide
			// over a target without its own sound ID, then reverts.
			if (!string.IsNullOrEmpty(seId))
			{
				_menuCursor.decideSeId = seId;
			}
		}

		/// <summary>
		/// ボタンを操作した時のSEIDを変更する
		/// </summary>
		public void SetDecideSonudId(string yesId, string noId)
		{
			if (!string.IsNullOrEmpty(yesId))
			{
				_cursorTargetYes.SetDecideSoundID(yesId);
			}
			if(!string.IsNullOrEmpty(noId))
			{
				_cursorTargetNo.SetDecideSoundID(noId);
			}
		}

		/// <summary>
		/// Closes first, then runs the callback; a null callback is skipped.
		/// </summary>
		public void DecideYes()
		{
			MenuClose();
			_yesCallback?.Invoke();
		}

		public void DecideNo()
		{
			MenuClose();
			_noCallback?.Invoke();
		}

		/// <summary>
		/// Shows or hides the given CanvasGroup by setting alpha to 1 or 0.
		/// </summary>
		public void Focus(CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 1;
		}

		public void Defocus(CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 0;
		}

		public override void MenuInitualize()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}

			_canvasGroup.alpha = 0;

			if (GameManager.IsGamePadMode() )
			{
				// In gamepad mode, the cursor starts on No.
				_menuCursor.ForceMove(_cursorTargetNo);
			}

			// カーソルターゲットのデフォルト演出を解除する。
			if (!GameManager.IsGamePadMode())
			{
				_cursorTargetYes.ForceDefocus();
				_cursorTargetNo.ForceDefocus();
			}

			_lasControlModeGamePad = GameManager.IsGamePadMode();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuIn()
		{
			_animator.SetTrigger("MenuIn");
			StartCoroutine(WaitAnimation(_animator, delegate
			{
				MenuManager.Instance.MenuSequenceNext(this);
			}
			)
		  );
		}

		public override void MenuUpdate()
		{
			// インプット制御状態が切り替わった直後であれば更新
			if (_lasControlModeGamePad != GameManager.IsGamePadMode())
			{
				// GamePadモードからMouseモードに切り替わった時
				if (!GameManager.IsGamePadMode())
				{
					// カーソルターゲットのデフォルト演出を解除する。
					_cursorTargetYes.ForceDefocus();
					_cursorTargetNo.ForceDefocus();
				}
				// MouseモードからGamePadモードに切り替わった時
				else
				{
					// デフォルトカーソルを強制的にアクティブ状態とする
					_menuCursor.ForceMove(_cursorTargetNo);
				}
			}
			// Updated every frame after the check, so each switch is handled only once.
			_lasControlModeGamePad = GameManager.IsGamePadMode();
		}

		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuOut()
		{
			_animator.SetTrigger("MenuOut");
			StartCoroutine(WaitAnimation(_animator, delegate
			{
				MenuManager.Instance.MenuSequenceNext(this);
			}
			)
		  );
		}

		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
	}
}
