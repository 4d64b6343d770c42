/*
 * Base for option submenus that plays in and out animations and keeps the shared menu cursor in
 * step with the input mode. CheckInput records the mode at start and either locks the cursor for
 * mouse use or moves it to the pad's starting item. MenuUpdate acts only when the mode flips
 * between game pad and mouse: it locks the cursor for the mouse, or unlocks it and moves it to a
 * remembered or default item for the pad.
 */
using Dogs.Core;
using UnityEngine;
using UnityEngine.Events;
using Garvaren.Core;

namespace Garvaren.UI
{
	public class OptionMenuBase : MenuSequenceBase
	{
		[SerializeField]
		private Animator _menuInOutAnimator;

		[SerializeField]
		private MenuCursorTarget _padInputResetTarget;

		/// <summary>
		/// Item most recently set in mouse mode; when play switches to the game pad, the cursor
		/// jumps here before falling back to the pad start item, and pad-mode set or clear calls
		/// are ignored.
		/// </summary>
		private MenuCursorTarget _mouseFocusTarget = null;

		/// <summary>
		/// Input mode seen at the last check; MenuUpdate compares it with the current mode so that
		/// it acts only on a change.
		/// </summary>
		private bool _lastControlModeGamePad = false;

		public override void MenuIn()
		{
			_menuInOutAnimator.SetTrigger("MenuIn");
			// The sequence advances only after WaitAnimation sees the triggered animation finish.
			StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
				MenuManager.Instance.MenuSequenceNext(this)
			));
		}

		public override void MenuOut()
		{
			_menuInOutAnimator.SetTrigger("MenuOut");
			StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
				MenuManager.Instance.MenuSequenceNext(this)
			));
		}


		protected void CheckInput()
		{
			_lastControlModeGamePad = GameManager.IsGamePadMode();
			if (!_lastControlModeGamePad)
			{
				// マウス操作ならカーソルにロックをかけておく
				_menuCursor.SetInputLock();
			}
			else
			{
				// ゲームパット操作ならStart時にカーソルが最初に持つべき座標に同期
				if (_padInputResetTarget != null)
				{
					_menuCursor.ForceMove(_padInputResetTarget);
				}
			}
		}

		protected void ReleaseCursorLock()
		{
			_menuCursor.ReleaseInputLock();
		}

		public override void MenuUpdate()
		{
			if (_lastControlModeGamePad != GameManager.IsGamePadMode())
			{
				if (GameManager.IsGamePadMode())
				{
					// ゲームパッドへ切替
					_menuCursor.ReleaseInputLock();
					if(_mouseFocusTarget != null)
                    {
						_menuCursor.ForceMove(_mouseFocusTarget);
                    }
					else if (_padInputResetTarget != null)
					{
						_menuCursor.ForceMove(_padInputResetTarget);
					}
					// The stored mode is refreshed in both branches so the switch handling runs
					// once per change.
					_lastControlModeGamePad = GameManager.IsGamePadMode();
				}
				else
				{
					// マウスへ切替
					_menuCursor.SetInputLock();
					_lastControlModeGamePad = GameManager.IsGamePadMode();
				}
			}
		}

		public void SetMouseFocusTarget(MenuCursorTarget target)
		{
			if(GameManager.IsGamePadMode())
            {
				return;
            }

			_mouseFocusTarget = target;
		}

		public void ReleaseMouseFocusTarget()
		{
			if (GameManager.IsGamePadMode())
			{
				return;
			}

			_mouseFocusTarget = null;
		}

	}
}
