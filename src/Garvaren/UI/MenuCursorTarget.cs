/*
 * Represents one selectable menu item. It holds links to its neighbours, which MenuCursorBase
 * follows, and the UnityEvents that MenuCursorBase fires for movement, focus and buttons. On
 * non-console platforms in mouse mode, it also turns pointer enter, exit and release into its own
 * focus, defocus and decide events. That mapping works only while the target is not suspended, is
 * enabled for mouse use, and either has no menu or belongs to the menu MenuManager reports as
 * active. Its sound ID can override the decide sound.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Garvaren.Core;
namespace Garvaren.UI
{
	/// <summary>
	/// メニュー系のカーソルターゲット.
	/// </summary>
	public class MenuCursorTarget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// 上ターゲット.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _up = null;

		/// <summary>
		/// 下ターゲット.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _down = null;

		/// <summary>
		/// 左ターゲット.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _left = null;

		/// <summary>
		/// 右ターゲット.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _right = null;

		/// <summary>
		/// 決定ターゲット.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _into = null;

		/// <summary>
		/// 上ターゲット.
		/// </summary>
		public MenuCursorTarget Up
		{
			// Any neighbour may be null; MenuCursorBase then leaves focus where it is.
			get
			{
				return _up;
			}
			set
			{
				_up = value;
			}
		}

		/// <summary>
		/// 下ターゲット.
		/// </summary>
		public MenuCursorTarget Down
		{
			get
			{
				return _down;
			}
			set
			{
				_down = value;
			}
		}

		/// <summary>
		/// 左ターゲット.
		/// </summary>
		public MenuCursorTarget Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
			}
		}

		/// <summary>
		/// 右ターゲット.
		/// </summary>
		public MenuCursorTarget Right
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
			}
		}

		/// <summary>
		/// 決定ターゲット.
		/// </summary>
		public MenuCursorTarget Into
		{
			get
			{
				return _into;
			}
			set
			{
				_into = value;
			}
		}

		/// <summary>
		/// A concrete [Serializable] subclass is what lets Unity serialize this generic event and
		/// show it in the Inspector.
		/// </summary>
		[Serializable]
		public class MenuCursorEvent : UnityEvent<MenuCursorTarget> { }

		/// <summary>
		/// 決定音ID
		/// </summary>
		[Header("決定音ID")]
		[SerializeField]
		private string _decideSoundID = "";

		/// <summary>
		/// 上を押された場合の挙動を決定するイベント.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onUp = null;

		/// <summary>
		/// 下を押された場合の挙動を決定するイベント.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onDown = null;

		/// <summary>
		/// 左を押された場合の挙動を決定するイベント.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onLeft = null;

		/// <summary>
		/// 右を押された場合の挙動を決定するイベント.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onRight = null;

		/// <summary>
		/// 上を押された場合の挙動を決定するイベント.
		/// </summary>
		public MenuCursorEvent OnUp { get { return _onUp; } }

		/// <summary>
		/// 下を押された場合の挙動を決定するイベント.
		/// </summary>
		public MenuCursorEvent OnDown { get { return _onDown; } }

		/// <summary>
		/// 左を押された場合の挙動を決定するイベント.
		/// </summary>
		public MenuCursorEvent OnLeft { get { return _onLeft; } }

		/// <summary>
		/// 右を押された場合の挙動を決定するイベント.
		/// </summary>
		public MenuCursorEvent OnRight { get { return _onRight; } }

		/// <summary>
		/// フォーカスされた場合の挙動を決定するイベント.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onFocus = null;

		/// <summary>
		/// フォーカスが外れた場合の挙動を決定するイベント.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onDefocus = null;

		/// <summary>
		/// フォーカスされた場合の挙動を決定するイベント.
		/// </summary>
		public MenuCursorEvent OnFocus { get { return _onFocus; } }

		/// <summary>
		/// フォーカスが外れた場合の挙動を決定するイベント.
		/// </summary>
		public MenuCursorEvent OnDefocus { get { return _onDefocus; } }

		/// <summary>
		/// 決定ボタン.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onDecide = null;

		/// <summary>
		/// ファンクション1ボタン.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onFunction1 = null;

		/// <summary>
		/// ファンクション2ボタン.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onFunction2 = null;

		/// <summary>
		/// ファンクション３ボタン.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onFunction3 = null;

		/// <summary>
		/// ファンクション４ボタン
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onFunction4 = null;

		/// <summary>
		/// キャンセルボタン.
		/// </summary>
		[SerializeField]
		private MenuCursorEvent _onCancel = null;

		/// <summary>
		/// 決定ボタン.
		/// </summary>
		public MenuCursorEvent OnDecide { get { return _onDecide; } }

		/// <summary>
		/// ファンクション1ボタン.
		/// </summary>
		public MenuCursorEvent OnFunction1 { get { return _onFunction1; } }

		/// <summary>
		/// ファンクション2ボタン.
		/// </summary>
		public MenuCursorEvent OnFunction2 { get { return _onFunction2; } }

		/// <summary>
		/// ファンクション3ボタン.
		/// </summary>
		public MenuCursorEvent OnFunction3 { get { return _onFunction3; } }

		/// <summary>
		/// ファンクション4ボタン
		/// </summary>
		public MenuCursorEvent OnFunction4 { get { return _onFunction4; } }

		/// <summary>
		/// キャンセルボタン.
		/// </summary>
		public MenuCursorEvent OnCancel { get { return _onCancel; } }

		/// <summary>
		/// 登録されたコールバックのクリア
		/// </summary>
		public void ClearListenders()
		{
			// RemoveAllListeners drops only listeners added from code; ones assigned in the
			// Inspector stay.
			_onUp.RemoveAllListeners();
			_onDown.RemoveAllListeners();
			_onLeft.RemoveAllListeners();
			_onRight.RemoveAllListeners();
			_onFocus.RemoveAllListeners();
			_onDefocus.RemoveAllListeners();
			_onDecide.RemoveAllListeners();
			_onFunction1.RemoveAllListeners();
			_onFunction2.RemoveAllListeners();
			_onCancel.RemoveAllListeners();
			_onFunction3.RemoveAllListeners();
			_onFunction4.RemoveAllListeners();
		}

		/// <summary>
		/// Off by default, so pointer events do nothing until this is enabled in the Inspector or
		/// through SetMouseOperate.
		/// </summary>
		[Header("マウス操作のターゲットにするのかどうか")]
		[SerializeField]
		bool _mouseOperate = false;

		/// <summary>
		/// コンシューマープラットフォームを使用しているかどうか.
		/// </summary>
		private bool IsConsumerPlatform()
		{
			// On these two platforms, all pointer handling is skipped.
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() || Dogs.Core.GameManager.IsPlayStation4Platform())
			{
				return true;
			}
			return false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (IsConsumerPlatform())
			{
				return;
			}
			if (Dogs.Core.GameManager.IsGamePadMode()) { return; }
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Decide fires when the pointer button is released over the target, not when it is
			// pressed.
			if (IsConsumerPlatform())
			{
				return;
			}

			if (Dogs.Core.GameManager.IsGamePadMode()) { return; }

			if (!_suspend)
			{
				if (_mouseOperate)
				{
					// MenuID.NONE means the target belongs to no menu and is always accepted;
					// otherwise targets of inactive menus ignore the pointer.
					if (MenuManager.Instance.IsActiveMenuID(_menuID) ||
						_menuID == MenuManager.MenuID.NONE)
					{
						OnDecide.Invoke(this);
					}
				}
			}
		}

		/// <summary>
		/// Hovering maps to OnFocus, with the same platform, mode, suspend, mouse and menu gates as
		/// release.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (IsConsumerPlatform())
			{
				return;
			}

			if (Dogs.Core.GameManager.IsGamePadMode()) { return; }

			if (!_suspend)
			{
				if (_mouseOperate)
				{
					if (MenuManager.Instance.IsActiveMenuID(_menuID) ||
						_menuID == MenuManager.MenuID.NONE)
					{
						OnFocus.Invoke(this);
					}
				}
			}
		}

		/// <summary>
		/// Leaving maps to OnDefocus, under the same gates.
		/// </summary>
		public void OnPointerExit(PointerEventData eventData)
		{
			if (IsConsumerPlatform())
			{
				return;
			}

			if (Dogs.Core.GameManager.IsGamePadMode()) { return; }

			if (!_suspend)
			{
				if (_mouseOperate)
				{
					if (MenuManager.Instance.IsActiveMenuID(_menuID) ||
						_menuID == MenuManager.MenuID.NONE)
					{
						OnDefocus.Invoke(this);
					}
				}
			}
		}

		public void ForceDefocus()
		{
			// Fires OnDefocus with none of the platform, mode, suspend or menu gates; MenuDialog
			// uses it to clear both buttons' highlight in mouse mode.
			OnDefocus.Invoke(this);
		}

		public void SetMenuID(MenuManager.MenuID setID)
		{
			_menuID = setID;
		}

		/// <summary>
		/// Defaults to NONE, which always passes the active-menu gate.
		/// </summary>
		MenuManager.MenuID _menuID = MenuManager.MenuID.NONE;

		public void SetMouseOperate(bool setFlag)
		{
			_mouseOperate = setFlag;
		}

		/// <summary>
		/// While true, the pointer handlers skip their events; SetSuspend sets it and Resume clears
		/// it.
		/// </summary>
		bool _suspend=false;

		// 中断
		public void SetSuspend()
		{
			_suspend = true;
		}

		// りじゅ～む
		public void Resume()
		{
			_suspend = false;	
			// Exit events were ignored while suspended, so in mouse mode, resuming fires OnDefocus
			// to clear any highlight left over.
			if (!Dogs.Core.GameManager.IsGamePadMode())
			{
				OnDefocus.Invoke(this);
			}
		}

		/// <summary>
		/// カーソル決定音のキーを設定する。
		/// </summary>
		public void SetDecideSoundID(string setID)
		{
			// An empty string makes MenuCursorBase fall back to its own decideSeId.
			_decideSoundID = setID;
		}

		/// <summary>
		/// カーソル決定音のキーを取得する
		/// </summary>
		public string GetDecideSoundID()
		{
			return _decideSoundID;
		}
	}
}
