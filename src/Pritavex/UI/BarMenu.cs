/*
 * Shows a list of drinks, lets the player pick one with the menu cursor, and reports the pick
 * through a callback. Open builds the prefab and runs Init, which sets up each BarMenuElement,
 * hides those whose game flag is below 1, links the visible ones into a wrapping up/down loop and
 * places the cursor. Choosing or cancelling both run HideMenu, which plays the exit, passes the
 * selected flag id or "NOT_SELECT" to the callback, returns the cursor and destroys the menu.
 */
using System.Collections;
using System.Collections.Generic;
using Pritavex.UI.MainMenu;
using TMPro;
using UnityEngine;
using Pritavex.Core;
using UnityEngine.Events;

namespace Pritavex.UI
{
	public class BarMenu : MenuBase
	{
		private enum ButtonGuideMessage
		{
			DECISION = 0,
			RETURN = 1,
			BOARDING = 2,
			EQUIPMENT = 3,
			SKILL = 4
		}

		private enum ButtonGuideType
		{
			CANCEL_ONLY = 0,
			CANCEL_DECISION = 1,
			NONE = 2
		}

		private static BarMenu _instance;

		[SerializeField]
		private BarMenuElement[] _elements;

		[SerializeField]
		private MenuCursorTarget _dummy;

		private UnityAction<string> _callback;

		/// <summary>
		/// Value handed to the callback: it stays "NOT_SELECT" on cancel, otherwise it holds the
		/// chosen element's FlagId.
		/// </summary>
		private string selectAlcoholId = "NOT_SELECT";

		/// <summary>
		/// Holds only the two messages SetButtonGuide looks up, so indexing any other key would
		/// throw.
		/// </summary>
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
		/// Input stays locked while the prefab is built and Init runs, and alpha starts at 0 so
		/// nothing shows before MenuIn.
		/// </summary>
		public static BarMenu Open(Transform root, UnityAction<string> callback)
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			_instance = Object.Instantiate(Resources.Load<GameObject>("BarMenu"), root).GetComponent<BarMenu>();
			_instance._canvasGroup.alpha = 0f;
			_instance._menuRoot = root;
			_instance._callback = callback;
			_instance.Init();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return _instance;
		}

		/// <summary>
		/// Rebuilds the six guide slots unless the type is unchanged, and force skips that check.
		/// Slot 0 shows Return, slot 1 Decision when needed, and the remaining slots are hidden.
		/// </summary>
		private void SetButtonGuide(ButtonGuideType type, bool force = false)
		{
			if (_currentButtonGuideType == type && !force)
			{
				return;
			}
			_currentButtonGuideType = type;
			switch (type)
			{
			// Unknown types record the new type but leave the slots untouched.
			default:
				return;
			case ButtonGuideType.CANCEL_ONLY:
				_buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
				_buttonGuide.InitializeElement(1, false, "", "", false);
				_buttonGuide.InitializeElement(2, false, "", "", false);
				_buttonGuide.InitializeElement(3, false, "", "", false);
				_buttonGuide.InitializeElement(4, false, "", "", false);
				_buttonGuide.InitializeElement(5, false, "", "", false);
				return;
			case ButtonGuideType.CANCEL_DECISION:
				_buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
				_buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
				_buttonGuide.InitializeElement(2, false, "", "", false);
				_buttonGuide.InitializeElement(3, false, "", "", false);
				_buttonGuide.InitializeElement(4, false, "", "", false);
				_buttonGuide.InitializeElement(5, false, "", "", false);
				return;
			case ButtonGuideType.NONE:
				break;
			}
			_buttonGuide.InitializeElement(0, false, "", "", false);
			_buttonGuide.InitializeElement(1, false, "", "", false);
			_buttonGuide.InitializeElement(2, false, "", "", false);
			_buttonGuide.InitializeElement(3, false, "", "", false);
			_buttonGuide.InitializeElement(4, false, "", "", false);
			_buttonGuide.InitializeElement(5, false, "", "", false);
		}

		private void Init()
		{
			// flag stays true until the first visible element is found, and index keeps that
			// element's position as the starting cursor target.
			bool flag = true;
			int index = 0;
			for (int i = 0; i < _elements.Length; i++)
			{
				_elements[i].Setup(i);
				// Elements whose integer flag is under 1 are hidden, but they still get Setup
				// first.
				if (Singleton<GameManager>.Instance.GetIntegerFlag(_elements[i].FlagId) < 1)
				{
					_elements[i].gameObject.SetActive(false);
				}
				else
				{
					_elements[i].gameObject.SetActive(true);
					if (flag)
					{
						flag = false;
						index = i;
					}
				}
				SetButtonGuide(ButtonGuideType.CANCEL_DECISION, true);
			}
			MenuCursorTarget menuCursorTarget = null;
			// When nothing is visible, the dummy target holds the cursor so cancel still works.
			if (flag)
			{
				_dummy.gameObject.SetActive(true);
				menuCursorTarget = _dummy;
			}
			else
			{
				// Hidden elements are wired as well, and GetTarget skips them.
				for (int j = 0; j < _elements.Length; j++)
				{
					_elements[j].MenuCursorTarget.Up = GetTarget(true, j);
					_elements[j].MenuCursorTarget.Down = GetTarget(false, j);
				}
				menuCursorTarget = _elements[index].MenuCursorTarget;
			}
			MenuIn();
			if ((bool)Singleton<MenuCursor>.Instance.Current)
			{
				Singleton<MenuCursor>.Instance.MoveInto(menuCursorTarget);
			}
			else
			{
				Singleton<MenuCursor>.Instance.ResetCurrent(menuCursorTarget);
			}
		}

		/// <summary>
		/// Steps one place with wrap-around and recurses past inactive elements. With three
		/// elements where only 0 and 2 are active, Up from 0 wraps to 2, and Down from 0 hits
		/// inactive 1 and recurses to 2. A lone active element links to itself. It needs at least
		/// one active element, which Init ensures.
		/// </summary>
		private MenuCursorTarget GetTarget(bool isUp, int index)
		{
			if (isUp)
			{
				if (index == 0)
				{
					index = _elements.Length - 1;
				}
				else
				{
					index--;
				}
			}
			else if (index == _elements.Length - 1)
			{
				index = 0;
			}
			else
			{
				index++;
			}
			if (_elements[index].gameObject.activeSelf)
			{
				return _elements[index].MenuCursorTarget;
			}
			return GetTarget(isUp, index);
		}

		/// <summary>
		/// The callback runs only after the exit animation finishes, and the cursor moves back
		/// before the object is destroyed.
		/// </summary>
		protected override IEnumerator HideMenu()
		{
			yield return StartCoroutine(MenuOut(null));
			_callback?.Invoke(selectAlcoholId);
			Singleton<MenuCursor>.Instance.MoveBack();
			_instance = null;
			Object.Destroy(base.gameObject);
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
			if ((bool)_instance)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Passes the element's FlagId, not its item id, and sets the first-order flag.
		/// </summary>
		public void OnDecide_Common(BarMenuElement barMenuElement)
		{
			selectAlcoholId = barMenuElement.FlagId;
			Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_ORDERED_ALCOHOL_FIRST_TIME");
			StartCoroutine(HideMenu());
		}

		/// <summary>
		/// Leaves selectAlcoholId at its default.
		/// </summary>
		public void OnCancel_Common()
		{
			StartCoroutine(HideMenu());
		}
	}
}
