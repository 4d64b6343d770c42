/*
 * Implements the top menu of the base, built from a prefab, with entries for deck-up, shop and
 * garage. While it is open, player camera control is locked. HideMenu unlocks it again after the
 * menu has played out. The string callback from Open receives _result_Go when the menu hides. That
 * value is set only when the deck-up menu reports a result, so a plain cancel passes null. Shop
 * and garage only get MenuIn as their return callback, and the menu stays open after they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Pritavex.UI.MainMenu
{
	public class IronBaseMenuTop : MenuBase
	{
		public enum ButtonGuideType
		{
			CANCEL_ONLY,
			CANCEL_DECISION,
			NONE
		}

		public enum ButtonGuideMessage
		{
			DECISION,
			RETURN
		}

		private static IronBaseMenuTop _instance;

		[SerializeField]
		private MenuCursorTarget _defaultCursorTarget;

		/// <summary>
		/// Called exactly once, from HideMenu.
		/// </summary>
		private UnityAction<string> _callback;

		/// <summary>
		/// Stays null until DeckUpMenu's result callback sets it.
		/// </summary>
		private string _result_Go;

		private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>
		{
			{
				ButtonGuideMessage.DECISION,
				TextUtils.GetMessage("ui_000_00_0086")
			},
			{
				ButtonGuideMessage.RETURN,
				TextUtils.GetMessage("ui_000_00_0087")
			}
		};

		[SerializeField]
		private ButtonGuide _buttonGuide;

		private ButtonGuideType _currentButtonGuideType;

		/// <summary>
		/// Camera control is locked only after Init, and cursor input is unlocked last, so input
		/// stays locked for the whole setup.
		/// </summary>
		public static IronBaseMenuTop Open(Transform root, UnityAction<string> callback)
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			_instance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Common/IronBaseMenuTop"), root).GetComponent<IronBaseMenuTop>();
			_instance._canvasGroup.alpha = 0f;
			_instance._menuRoot = root;
			_instance._callback = callback;
			_instance.Init();
			Singleton<CamController>.Instance.LockPlayerControl();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return _instance;
		}

		/// <summary>
		/// Each case sets all six slots, and the method returns early when the type is already
		/// current.
		/// </summary>
		public void SetButtonGuide(ButtonGuideType type)
		{
			if (_currentButtonGuideType == type)
			{
				return;
			}
			_currentButtonGuideType = type;
			switch (type)
			{
			case ButtonGuideType.CANCEL_ONLY:
				_buttonGuide.InitializeElement(0, isShown: true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
				_buttonGuide.InitializeElement(1, isShown: false, "", "");
				_buttonGuide.InitializeElement(2, isShown: false, "", "");
				_buttonGuide.InitializeElement(3, isShown: false, "", "");
				_buttonGuide.InitializeElement(4, isShown: false, "", "");
				_buttonGuide.InitializeElement(5, isShown: false, "", "");
				break;
			case ButtonGuideType.CANCEL_DECISION:
				_buttonGuide.InitializeElement(0, isShown: true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
				_buttonGuide.InitializeElement(1, isShown: true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
				_buttonGuide.InitializeElement(2, isShown: false, "", "");
				_buttonGuide.InitializeElement(3, isShown: false, "", "");
				_buttonGuide.InitializeElement(4, isShown: false, "", "");
				_buttonGuide.InitializeElement(5, isShown: false, "", "");
				break;
			case ButtonGuideType.NONE:
				_buttonGuide.InitializeElement(0, isShown: false, "", "");
				_buttonGuide.InitializeElement(1, isShown: false, "", "");
				_buttonGuide.InitializeElement(2, isShown: false, "", "");
				_buttonGuide.InitializeElement(3, isShown: false, "", "");
				_buttonGuide.InitializeElement(4, isShown: false, "", "");
				_buttonGuide.InitializeElement(5, isShown: false, "", "");
				break;
			}
		}

		private void Init()
		{
			SetButtonGuide(ButtonGuideType.NONE);
			MenuIn();
			if ((bool)Singleton<MenuCursor>.Instance.Current)
			{
				Singleton<MenuCursor>.Instance.MoveInto(_defaultCursorTarget);
			}
			else
			{
				Singleton<MenuCursor>.Instance.ResetCurrent(_defaultCursorTarget);
			}
		}

		/// <summary>
		/// Turns on automatic button sounds through the shared cursor.
		/// </summary>
		public override void MenuStart()
		{
			Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
		}

		public override void MenuEnd()
		{
		}

		/// <summary>
		/// Clears the static reference so a destroyed menu is not kept as the current instance.
		/// </summary>
		protected override void OnDestroy()
		{
			if ((bool)_instance)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Waits for MenuOut to finish before doing anything else. Then it calls the callback with
		/// the result and moves the cursor back. Next it clears _instance and undoes the camera
		/// lock from Open. Destroying the object comes last, so the callback runs while this menu
		/// still exists.
		/// </summary>
		protected override IEnumerator HideMenu()
		{
			yield return StartCoroutine(MenuOut(null));
			_callback?.Invoke(_result_Go);
			Singleton<MenuCursor>.Instance.MoveBack();
			_instance = null;
			Singleton<CamController>.Instance.UnlockPlayerControl();
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public void OnFocus_Common()
		{
			SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
		}

		/// <summary>
		/// DeckUpMenu gets two callbacks. MenuIn brings this menu back if the deck-up menu returns
		/// normally. The result delegate instead stores the string and closes this menu, which
		/// passes that string on through _callback.
		/// </summary>
		public void OnDecide_DeckUp()
		{
			StartCoroutine(MenuOut(null));
			DeckUpMenu.Open(_menuRoot, MenuIn, delegate(string result)
			{
				_result_Go = result;
				StartCoroutine(HideMenu());
			});
		}

		public void OnDecide_Shop()
		{
			StartCoroutine(MenuOut(null));
			ShopSelect.Open(_menuRoot, MenuIn);
		}

		public void OnDecide_Garage()
		{
			StartCoroutine(MenuOut(null));
			GarageSelect.Open(_menuRoot, MenuIn);
		}

		/// <summary>
		/// Hiding here passes _result_Go, which is still null unless DeckUpMenu set it earlier.
		/// </summary>
		public void OnCancel_Common()
		{
			StartCoroutine(HideMenu());
		}
	}
}
