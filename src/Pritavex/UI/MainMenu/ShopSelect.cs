/*
 * Opens a shop menu from a prefab under a given root and sends the player's buy or sell choice to
 * a category menu. Open loads and instantiates the prefab and stores the root and a callback on
 * the new component. Init then sets the button guide, calls MenuIn and places the menu cursor. Buy
 * and sell start MenuOut and wait briefly, then open ShopCategorySelectMenu with this menu's
 * MenuIn as its callback. Cancel runs the base HideMenu coroutine.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
	public class ShopSelect : MenuBase
	{
		/// <summary>
		/// Holds the most recently opened menu. Open overwrites it and OnDestroy clears it.
		/// </summary>
		private static ShopSelect _instance;
		[SerializeField]
		private MenuCursorTarget _defaultCursorTarget;
		[SerializeField]
		private ButtonGuide _buttonGuide;

		public static ShopSelect Open(Transform root, UnityAction callback)
		{
			// User input stays locked from before the prefab is created until Init has placed the
			// cursor.
			Singleton<MenuCursor>.Instance.LockUserInput();
			_instance = UnityEngine.Object.Instantiate<GameObject>(UnityEngine.Resources.Load<GameObject>("Prefabs/Shop/Prefabs/ShopSelect"), root).GetComponent<ShopSelect>();
			// The menu starts fully transparent, before Init calls MenuIn.
			_instance._canvasGroup.alpha = 0;
			_instance._menuRoot = root;
			_instance._onHideComplete = callback;
			_instance.Init();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return _instance;
		}
		private void Init()
		{
			this.SetButtonGuide();
			this.MenuIn();
			// If the cursor already has a current target it moves into this menu's default target;
			// otherwise its current target is reset to that default.
			if (Singleton<MenuCursor>.Instance.Current)
			{
				Singleton<MenuCursor>.Instance.MoveInto(this._defaultCursorTarget);
				return;
			}
			Singleton<MenuCursor>.Instance.ResetCurrent(this._defaultCursorTarget);
		}

		public override void MenuStart()
		{
			Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
		}

		public override void MenuEnd()
		{
		}

		protected override void OnDestroy()
		{
			if (_instance)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// The 200 ms delay runs with input locked while the MenuOut coroutine is underway. The
		/// category menu gets false here and MenuIn as its callback.
		/// </summary>
		public async void OnDecide_Buy()
		{
			base.StartCoroutine(this.MenuOut(null));
			Singleton<MenuCursor>.Instance.LockUserInput();
			await Task.Delay(200);
			ShopCategorySelectMenu.Open(this._menuRoot, false, new UnityAction(this.MenuIn));
			Singleton<MenuCursor>.Instance.UnlockUserInput();
		}
		
		/// <summary>
		/// Same sequence as buying, except the category menu is opened with true.
		/// </summary>
		public async void OnDecide_Sell()
		{
			base.StartCoroutine(this.MenuOut(null));
			Singleton<MenuCursor>.Instance.LockUserInput();
			await Task.Delay(200);
			ShopCategorySelectMenu.Open(this._menuRoot, true, new UnityAction(this.MenuIn));
			Singleton<MenuCursor>.Instance.UnlockUserInput();
		}
		
		public void OnCancel_Common()
		{
			base.StartCoroutine(this.HideMenu());
		}

		private void SetButtonGuide()
		{
			// Guide slots 0 and 1 get messages with the B and A icons. Slots 2 to 5 are turned off
			// with empty text.
			this._buttonGuide.InitializeElement(0, true, TextUtils.GetMessage("ui_000_00_0087"), UiUtils.IconType.TYPE_B, false, false);
			this._buttonGuide.InitializeElement(1, true, TextUtils.GetMessage("ui_000_00_0086"), UiUtils.IconType.TYPE_A, false, false);
			this._buttonGuide.InitializeElement(2, false, "", "", false);
			this._buttonGuide.InitializeElement(3, false, "", "", false);
			this._buttonGuide.InitializeElement(4, false, "", "", false);
			this._buttonGuide.InitializeElement(5, false, "", "", false);
		}
	}
}
