/*
 * Drives a character's action menu: Open resets state and shows the top-level command list, and
 * each submenu is handed ActionMenuOpen to move forward plus ActionMenuCancel or ActiomMenuClose
 * to go back or quit. Every forward step pushes a history entry holding the menu type and the
 * cursor position that led to it, so cancelling can reopen the previous list with its cursor
 * restored. All submenus edit one shared SelectionInfo by ref. Reaching ACTION hands that
 * SelectionInfo to the close callback, at once or after a short slide-in; outside battle, the
 * Next/Prev tab buttons switch to another living party member and reopen the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Map;
using Pritavex.UI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.UI
{
	public class ActionMenuRoot : MonoBehaviour
	{
		[SerializeField] private UiCameraController _uiCamera = default;
		[SerializeField] private ListController _listController = default;
		/// <summary>
		/// Each submenu receives the same ListController, mode, SelectionInfo and callbacks from
		/// ActionMenuOpen, so they take turns driving one shared list.
		/// </summary>
		[SerializeField, Header("初期メニュー")] private ActionMenuCommand _actionMenuCommand = default;
		[SerializeField, Header("武器メニュー")] private ActionMenuWeapon _actionMenuWeapon = default;
		[SerializeField, Header("アイテムメニュー")] private ActionMenuItem _actionMenuItem = default;
		[SerializeField, Header("スキルメニュー")] private ActionMenuSkill _actionMenuSkill = default;
		[SerializeField, Header("作戦メニュー")] private ActionMenuTactics _actionMenuTactics = default;
		[SerializeField, Header("人選択メニュー")] private ActionMenuHuman _actionMenuHuman = default;
		[SerializeField, Header("エネミー選択メニュー")] private ActionMenuEnemy _actionMenuEnemy = default;
		[SerializeField, Header("ビーグル選択メニュー")] private ActionMenuVehicle _actionMenuVehicle = default;
		[SerializeField, Header("ビーグル部品選択メニュー")] private ActionMenuVehicleParts _actionMenuVehicleParts = default;
		[SerializeField, Header("エイムメニュー")] private ActionMenuAim _actionMenuAim = default;
		[SerializeField, Header("決定後のメニューカーソルダミー")] private MenuCursorTarget _menuCursorDummy = default;
		[SerializeField] private TextMeshProUGUI _targetPartyMemberName = default;
		[SerializeField] private TextMeshProUGUI _targetCommandName = default;
		[SerializeField, Header("パーティメンバーのバー")] private GameObject _partyMemberBarObject = default;
		[SerializeField] private GameObject _detailIcon = default;
		[SerializeField] private GameObject _autoIcon = default;
		[SerializeField] private GameObject _partyField = default;
		[SerializeField] private GameObject _textLIcon = default;
		[SerializeField] private GameObject _textRIcon = default;
		[SerializeField] private MenuSlideInOut _menuSlideInOut = default;


		public struct HistoryData
		{
			public MenuListType menuListType;
			public int cursorSelectedPosition;
		}

		public enum MenuListType
		{
			COMMAND,
			ITEM,
			SKILL,
			WEAPON,
			HUMAN,
			ENEMY,
			VEHICLE,
			VEHICLE_PARTS,
			TACTICS,
			BOARDING,
			AIM,
			ACTION,
			FORCE_CLOSE
		}

		private GameObject _actionMenuRootObject = default;
		/// <summary>
		/// Kept from Open so later submenus and party-member switches reuse the same mode; BATTLE
		/// turns off member switching.
		/// </summary>
		private ActionMenu.MenuMode _mode = default;
		private UnityAction<SelectionInfo> _closeEvent = default;
		/// <summary>
		/// Filled in step by step by the submenus through ref parameters, and passed whole to
		/// _closeEvent once ACTION is reached.
		/// </summary>
		private SelectionInfo _info = default;
		private HumanEntity _humanEntity = default;
		private MenuListType _menuListType = default;
		private bool _autoBattle = false;
		private bool _lockingUserInput = false;
		/// <summary>
		/// Set when ACTION or FORCE_CLOSE is reached; from then on ActionMenuOpen ignores every
		/// request until Open clears it.
		/// </summary>
		private bool _actionCallBackFinish = false;
		/// <summary>
		/// Stack of forward steps; the last entry is the menu now shown, and ActionMenuCancel pops
		/// from the end.
		/// </summary>
		private List<HistoryData> _historyData = new List<HistoryData>();

		[SerializeField, Header("ボタンガイド")] private TextMeshProUGUI _textButtonGuide = default;

		public MenuListType GetActionMenuMode()
		{
			return _menuListType;
		}


		/// <summary>
		/// Open depends on _actionMenuRootObject, which is assigned only here, so Start must run
		/// before the first Open.
		/// </summary>
		private void Start()
		{
			_actionMenuRootObject = this.gameObject;
			_actionMenuRootObject.SetActive(false);
		}

		/// <summary>
		/// Clears the history and the finish flag first, so each opening starts as a fresh
		/// selection.
		/// </summary>
		public void Open(HumanEntity playerEntity, ActionMenu.MenuMode mode, UnityAction<SelectionInfo> closeEvent)
		{
			_actionCallBackFinish = false;
			_historyData.Clear();

			_actionMenuRootObject.SetActive(true);

			_humanEntity = playerEntity;
			_closeEvent = closeEvent;

			_targetPartyMemberName.text = _humanEntity.PublicName;

			_mode = mode;

			// Any choices from an earlier opening are dropped, and changeBoarding starts out
			// false.
			_info = new SelectionInfo();
			_info.changeBoarding = false;

			//MainMenuと一緒でいいんだよね? なぜか表示されないことがあるから。
			if (_partyMemberBarObject != null)
			{
				_partyMemberBarObject.SetActive(true);
			}

			SetPartyMemberChangeIcon(mode, MenuListType.COMMAND);

			ActionMenuOpen(MenuListType.COMMAND, 0, false);

			_textButtonGuide.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_ZR);
		}

		/// <summary>
		/// cursorId is the position recorded in history; backFlag true means a return from
		/// ActionMenuCancel, which restores the cursor and skips the history push.
		/// </summary>
		private void ActionMenuOpen(MenuListType type, int cursorId = 0, bool backFlag = false)
		{
			//コールバックが帰ってきたらコマンドの変更は、不可にする
			if (_actionCallBackFinish)
			{
				return;
			}

			//キーボードで方向キーを上下をしているとバグるので前方向に移動させる場合は-1で決め打ちしておく
			int cursorPosition = cursorId;
			// Forward moves always pass -1 to the submenu, while the real cursorId is still stored
			// in history for later cancels.
			if(!backFlag)
			{
				cursorPosition = -1;
			}
			
			_menuListType = type;
			if (type == MenuListType.AIM)
			{
				//エイムは別画面になるのでメニューを閉じる
				_actionMenuRootObject.SetActive(false);
			}
			else
			{
				if (_historyData.Count > 0)
				{
					// The history check runs before ACTION is pushed, so the last entry here is
					// the menu that chose ACTION; coming from AIM keeps the root hidden, which
					// makes SetSelectionInfo skip the slide-in.
					if (type == MenuListType.ACTION && _historyData[_historyData.Count - 1].menuListType == MenuListType.AIM)
					{
						_actionMenuRootObject.SetActive(false);
					}
					else
					{
						_actionMenuRootObject.SetActive(true);
					}
				}
				else
				{
					_actionMenuRootObject.SetActive(true);
				}
			}

			//MainMenuと一緒でいいんだよね? なぜか表示されないことがあるから。
			if (type != MenuListType.ACTION && _partyMemberBarObject != null)
			{
				_partyMemberBarObject.SetActive(true);
			}

			switch (type)
			{
				// Rebuilding SelectionInfo when returning to the command list drops half-made
				// choices but carries the boarding flag over.
				case MenuListType.COMMAND:
					bool boarding = _info.changeBoarding;
					_info = new SelectionInfo();
					_info.changeBoarding = boarding;

					_actionMenuCommand.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActiomMenuClose);
					break;

				case MenuListType.ITEM:
					_actionMenuItem.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.SKILL:
					_actionMenuSkill.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.WEAPON:
					_actionMenuWeapon.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.TACTICS:
					_actionMenuTactics.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.HUMAN:
					_actionMenuHuman.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.ENEMY:
					_actionMenuEnemy.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.VEHICLE:
					_actionMenuVehicle.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.VEHICLE_PARTS:
					_actionMenuVehicleParts.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActionMenuCancel);
					break;

				case MenuListType.AIM:
					_actionMenuAim.Initialize(_listController, _mode, cursorPosition, ref _info, _humanEntity, ActionMenuOpen, ActiomMenuClose);
					break;

				// ACTION and FORCE_CLOSE are end states: they set the finish flag and still get a
				// history entry below.
				case MenuListType.ACTION:
					_actionCallBackFinish = true;
					SetSelectionInfo();
					break;

				case MenuListType.FORCE_CLOSE:
					_actionCallBackFinish = true;
					ActiomMenuClose();
					break;
			}


			SetDetailIcon(type);
			SetPartyMemberChangeIcon(_mode, type);

			// Refreshed after every switch, so the header text follows whatever the command menu
			// reports once the step is done.
			_targetCommandName.text = _actionMenuCommand.GetCommnadName();

			if (!backFlag)
			{
				AddHistory(type, cursorId);

			}
		}

		//アニメーションがあるのでメニューを開いた直後は入力受付をぬかないととりあえず、0.3秒抑止する
		private IEnumerator OpenInputWait()
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			_lockingUserInput = true;

			float waitTime = 0.0f;
			while (waitTime < 0.3f)
			{
				waitTime += Time.unscaledDeltaTime;
				yield return null;
			}

			Singleton<MenuCursor>.Instance.UnlockUserInput();
			_lockingUserInput = false;
		}

		/// <summary>
		/// Example: Open pushes (COMMAND, 0), then a command pick calls ActionMenuOpen(ITEM, 3),
		/// which pushes (ITEM, 3); cancelling removes (ITEM, 3), keeps 3 and reopens COMMAND with
		/// cursor 3, so the cursor lands back on the command that opened the item list.
		/// </summary>
		private void ActionMenuCancel(int id)
		{
			//履歴があれば　一つ戻る
			if (_historyData.Count > 0)
			{
				int id1 = _historyData.Count - 1;
				int id2 = _historyData[id1].cursorSelectedPosition;
				_historyData.RemoveAt(id1);

				id1 = _historyData.Count - 1;
				ActionMenuOpen(_historyData[id1].menuListType, id2, true);
			}
		}

		/// <summary>
		/// Used as the cancel route for COMMAND and AIM and for FORCE_CLOSE; it reports null to the
		/// caller, which marks a close without a choice, unlike the filled SelectionInfo sent for
		/// ACTION.
		/// </summary>
		public void ActiomMenuClose(int id = 0)
		{
			//カメラを綺麗に戻してーーー
			FieldController.Instance.ResetToDefaultCamera();

			//自分を未表示にして
			_actionMenuRootObject.SetActive(false);

			//デリゲートに行動終了を伝える
			try
			{
				// Any exception thrown by the caller's handler is swallowed, so the input unlock
				// and neutral reset below still run.
				_closeEvent.Invoke(null);
			}
			catch (Exception)
			{

			}

			// This unlock only runs if something set the lock flag. Closing otherwise leaves
			// menu cursor input untouched.
			if (_lockingUserInput)
			{
				_lockingUserInput = false;
				Singleton<MenuCursor>.Instance.UnlockUserInput();
			}

			//TacticsCommandなどから来ている場合に解除。コントローラ操作時にコマンドをとばされてしまうので、連続入力を受け入れるように
			Singleton<MenuCursor>.Instance.SetActionMenuNeutralRequired(false);
		}

		private void AddHistory(MenuListType type, int cursorPosition)
		{
			HistoryData data = new HistoryData();
			data.menuListType = type;
			data.cursorSelectedPosition = cursorPosition;
			_historyData.Add(data);
		}
		/// <summary>
		/// Unity cannot start a coroutine on an inactive GameObject, so a hidden root (after AIM)
		/// skips the animation and reports at once.
		/// </summary>
		private void SetSelectionInfo()
		{
			//履歴情報から　SelectionInfoを作りだしてActionManagerに渡して終わり
			if (_actionMenuRootObject.activeSelf)
			{
				// The coroutine is started by its name string, so renaming Action breaks this call
				// without a compile error.
				StartCoroutine("Action");
			}
			else
			{
				_closeEvent.Invoke(_info);
			}
		}

		/// <summary>
		/// Input stays locked for the whole 0.5 s realtime wait, so the player cannot act on the
		/// menu while the result is being handed over.
		/// </summary>
		private IEnumerator Action()
		{
			//UI操作抑止して
			Singleton<MenuCursor>.Instance.LockUserInput();
			_lockingUserInput = true;

			//SE鳴らして表示する　あと演出待ち
			if (_menuSlideInOut != null)
			{
				_menuSlideInOut.StartIn();
			}

			yield return new WaitForSecondsRealtime(0.5f);

			//決定したよ。
			_closeEvent.Invoke(_info);

			_actionMenuRootObject.SetActive(false);

			//入力抑止解除
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			_lockingUserInput = false;
		}

		/// <summary>
		/// Runs only while the root is visible, so tab input is ignored while the menu is closed or
		/// hidden for aiming.
		/// </summary>
		void Update()
		{
			if (_actionMenuRootObject.activeSelf == false) return;

			ChangeTargetPartyMember();
		}

		private void ChangeTargetPartyMember()
		{
			if (_mode == ActionMenu.MenuMode.BATTLE) { return; }

			// Switching is allowed only on the top command list, where no half-made selection
			// would be lost.
			if (_menuListType != MenuListType.COMMAND) return;

			if (Input.GetButtonDown("MainTab Next"))
			{
				ChangeTargetPartyMemberNext();
			}
			else if (Input.GetButtonDown("MainTab Prev"))
			{
				ChangeTargetPartyMemberBack();
			}
		}

		/// <summary>
		/// Searches upward from the current index for a member with Hp above 0, then wraps to index
		/// 0; e.g. with four members, current 2 and member 3 at 0 Hp, the first loop finds nothing
		/// and the second picks 0.
		/// </summary>
		private void ChangeTargetPartyMemberNext()
		{
			var allParty = Singleton<GameManager>.Instance.GetAllPartyMembers();
			int currentIndex = Singleton<GameManager>.Instance.GetPartyIndex(_humanEntity.EntityId);

			int nextIndex = -1;
			for (int i = currentIndex; i < allParty.Count; i++)
			{
				if (allParty[i].Hp > 0 && currentIndex != i)
				{
					nextIndex = i;
					break;
				}
			}

			if (nextIndex == -1)
			{
				for (int i = 0; i < allParty.Count; i++)
				{
					if (allParty[i].Hp > 0 && currentIndex != i)
					{
						nextIndex = i;
						break;
					}
				}
			}

			if (nextIndex != -1 && currentIndex != nextIndex)
			{
				ChangeTargetPartyMember(nextIndex);
			}
		}

		/// <summary>
		/// Mirror of the Next search: scans downward from the current index, then wraps from the
		/// last member, skipping the current one and anyone at 0 Hp.
		/// </summary>
		private void ChangeTargetPartyMemberBack()
		{
			var allParty = Singleton<GameManager>.Instance.GetAllPartyMembers();
			int currentIndex = Singleton<GameManager>.Instance.GetPartyIndex(_humanEntity.EntityId);

			int backIndex = -1;
			for (int i = currentIndex; i >= 0; i--)
			{
				if (allParty[i].Hp > 0 && currentIndex != i)
				{
					backIndex = i;
					break;
				}
			}

			if (backIndex == -1)
			{
				for (int i = allParty.Count - 1; i >= 0; i--)
				{
					if (allParty[i].Hp > 0 && currentIndex != i)
					{
						backIndex = i;
						break;
					}
				}
			}

			// If no other member is alive, nothing changes.
			if (backIndex != -1 && currentIndex != backIndex)
			{
				ChangeTargetPartyMember(backIndex);
			}
		}

		/// <summary>
		/// After the camera moves to the new member, or to their vehicle if they ride one, Open is
		/// called again, which clears history and SelectionInfo for that member.
		/// </summary>
		private void ChangeTargetPartyMember(int index)
		{
			if (Singleton<GameManager>.Instance.GetAllPartyMembers().Count <= 0) return;

			_humanEntity = Singleton<GameManager>.Instance.GetPartyMenber(index);
			_targetPartyMemberName.text = _humanEntity.PublicName;

			if (Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).GetEntity().IsRiding)
			{
				var vehicle = Singleton<GameManager>.Instance.FindVehicleGameObject(Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).GetEntity().GetVehicle());
				Singleton<CamController>.Instance.ActivateFreeLookCamera(vehicle);
			}
			else
			{
				Singleton<CamController>.Instance.ActivateFreeLookCamera(Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity));
			}

			Open(_humanEntity, _mode, _closeEvent);
		}

		/// <summary>
		/// The party field is hidden with a single member or in battle; the L/R icons are shown on
		/// the command list whenever there is more than one member, whatever the mode.
		/// </summary>
		private void SetPartyMemberChangeIcon(ActionMenu.MenuMode mode, MenuListType type)
		{
			bool changeVisible = false;

			var allPartyHuman = Singleton<GameManager>.Instance.GetAllPartyMembers();

			// 一人しかいない場合はアイコン表示しない
			if (allPartyHuman.Count == 1)
			{
				_partyField.SetActive(false);
			}
			else if (mode == ActionMenu.MenuMode.BATTLE)
			{
				_partyField.SetActive(false);
			}
			else
			{
				_partyField.SetActive(true);
			}

			// モードとタイプからアイコン表示非表示を切り替える
			if (allPartyHuman.Count > 1 && type == MenuListType.COMMAND)
			{
				changeVisible = true;
			}

			_textLIcon.SetActive(changeVisible);
			_textRIcon.SetActive(changeVisible);
		}

		/// <summary>
		/// Types missing from the table (TACTICS, ACTION, FORCE_CLOSE) fall through to false, so
		/// the detail icon shows only for ITEM, SKILL and ENEMY.
		/// </summary>
		private void SetDetailIcon(MenuListType type)
		{
			bool showIcon = false;

			var dict = new Dictionary<MenuListType, bool>
			{
				{ MenuListType.COMMAND, false },
				{ MenuListType.ITEM, true },
				{ MenuListType.SKILL, true },
				{ MenuListType.WEAPON, false },
				{ MenuListType.HUMAN, false },
				{ MenuListType.ENEMY, true },
				{ MenuListType.VEHICLE, false },
				{ MenuListType.VEHICLE_PARTS, false },
				{ MenuListType.BOARDING, false },
				{ MenuListType.AIM, false },
			};

			// モードとタイプからアイコン表示非表示を切り替える
			showIcon = dict.ContainsKey(type) ? dict[type] ? true : false : false;

			_detailIcon.SetActive(showIcon);
		}


		private void PlayVoice(string name)
		{
			Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).PlayBattleVoice(name);
		}
	}
}
