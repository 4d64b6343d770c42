/*
 * Implements the garage menu, which is built from a prefab under a given root and leads to weapon
 * customization, vehicle customization or item creation. Open locks cursor input while the prefab
 * is created and Init runs, then unlocks it. Each decide handler starts this menu's MenuOut
 * coroutine and opens a sub-menu at once with MenuIn as its callback. The static _instance holds
 * the menu from the latest Open and is cleared on destroy. The button guide starts hidden and
 * switches to return-plus-decision when any entry gets focus.
 */
using Pritavex.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI.MainMenu
{
	public class GarageSelect : MenuBase
	{
		/// <summary>
		/// NONE hides all six guide slots, CANCEL_ONLY shows only the return hint, and
		/// CANCEL_DECISION shows both return and decision.
		/// </summary>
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

		private static GarageSelect _instance;

		[SerializeField]
		private MenuCursorTarget _defaultCursorTarget;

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

		/// <summary>
		/// The default is CANCEL_ONLY, the enum's first value, so a first
		/// SetButtonGuide(CANCEL_ONLY) would return without setting any slot; Init avoids this by
		/// passing NONE.
		/// </summary>
		private ButtonGuideType _currentButtonGuideType;

		/// <summary>
		/// Alpha is set to 0 before Init so the canvas starts fully transparent, and callback is
		/// kept in _onHideComplete.
		/// </summary>
		public static GarageSelect Open(Transform root, UnityAction callback)
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			_instance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Garage/GarageSelect"), root).GetComponent<GarageSelect>();
			_instance._canvasGroup.alpha = 0f;
			_instance._menuRoot = root;
			_instance._onHideComplete = callback;
			_instance.Init();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return _instance;
		}

		/// <summary>
		/// Every case writes all slots 0 to 5, so nothing from the previous type stays visible. The
		/// early return skips rewriting them when the type is unchanged.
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

		/// <summary>
		/// The (bool) cast uses Unity's object test, which is false for null or destroyed objects.
		/// So MoveInto is used when a cursor target already exists, and ResetCurrent otherwise.
		/// </summary>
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

		public override void MenuStart()
		{
		}

		public override void MenuEnd()
		{
		}

		protected override void OnDestroy()
		{
			if ((bool)_instance)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Shared by every entry, so any focused entry shows return and decision hints.
		/// </summary>
		public void OnFocus_Common()
		{
			SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
		}

		/// <summary>
		/// MenuOut is started but not awaited, so the sub-menu opens while this menu is still
		/// leaving.
		/// </summary>
		public void OnDecide_WeaponCustom()
		{
			StartCoroutine(MenuOut(null));
			WeaponCustomMenu.Open(_menuRoot, MenuIn);
		}

		public void OnDecide_VehicleCustom()
		{
			StartCoroutine(MenuOut(null));
			VehicleCustomMenu.Open(_menuRoot, MenuIn);
		}

		public void OnDecide_WeaponCreate()
		{
			StartCoroutine(MenuOut(null));
			ItemCreateMenu.Open(_menuRoot, MenuIn);
		}

		/// <summary>
		/// Cancel runs the inherited HideMenu coroutine.
		/// </summary>
		public void OnCancel_Common()
		{
			StartCoroutine(HideMenu());
		}
	}
}
