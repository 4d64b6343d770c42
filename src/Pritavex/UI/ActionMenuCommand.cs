/*
 * Builds and handles the top-level command list: attack, item, skill, guard and board/leave. Init
 * chooses the entries by menu mode and by the character's boarding situation. Decide records the
 * chosen command's label, writes the action type into the shared SelectionInfo, and passes control
 * to the next list through the decide callback. In battle, boarding is not done at once. Instead
 * it flips a pending flag and rebuilds this same list, so the ride entry's label swaps.
 */
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.UI {
    public class ActionMenuCommand : ActionMenuBase
	{
		/// <summary>
		/// The static dictionary is initialized before any instance field initializer runs, so this
		/// lookup is valid.
		/// </summary>
		private string _lastCommandName = _firstCommandDictionary[ListController.FactorType.COMMAND];

		// 搭乗待機フラグ //
		private bool _firstBoardingFlag = false;

		static Dictionary<ListController.FactorType, string> _firstCommandDictionary =
			new Dictionary<ListController.FactorType, string>()
			{
			{ListController.FactorType.COMMAND,	"コマンド"},
			{ListController.FactorType.ATTACK,	"攻撃"},
			{ListController.FactorType.ITEM,	"アイテム"},
			{ListController.FactorType.SKILL,	"スキル"},
			{ListController.FactorType.GUARD,	"ガード"},
			{ListController.FactorType.RIDE,	"乗る"},
			{ListController.FactorType.GET_OFF, "降りる" },
			{ListController.FactorType.RIDE_MENU,	"乗り降り"}
			};

		// 現在選択しているコマンドリスト //
		private List<ListControllerParameterBase> _commandListData = new List<ListControllerParameterBase>();

		protected override void InitActionMenu()
		{
            // メニュー選択中はニュートラル入力を要求する //
            MenuCursor.Instance.SetActionMenuNeutralRequired(true);

			_commandListData.Clear();

			// In battle the entries cannot be cancelled out of. Elsewhere they can.
			bool cancelFlag = true;
			if (_mode == ActionMenu.MenuMode.BATTLE)
			{
				cancelFlag = false;
			}


            ListControllerParameterBase attackFacter = new ListControllerParameterBase();
			attackFacter.Initialize(ListController.FactorType.ATTACK, _firstCommandDictionary[ListController.FactorType.ATTACK], false, -1, -1, 0, false, false);
            attackFacter.SetCanCancel(cancelFlag);

            ListControllerParameterBase itemFacter = new ListControllerParameterBase();
			itemFacter.Initialize(ListController.FactorType.ITEM, _firstCommandDictionary[ListController.FactorType.ITEM], false, -1, -1, 0, false, false);
            itemFacter.SetCanCancel(cancelFlag);

            ListControllerParameterBase skillFacter = new ListControllerParameterBase();
			skillFacter.Initialize(ListController.FactorType.SKILL, _firstCommandDictionary[ListController.FactorType.SKILL], false, -1, -1, 0, false, false);
			skillFacter.SetCanCancel(cancelFlag);

			ListControllerParameterBase guardFactor = new ListControllerParameterBase();
			guardFactor.Initialize(ListController.FactorType.GUARD, _firstCommandDictionary[ListController.FactorType.GUARD], false, -1, -1, 0, false, false);
			guardFactor.SetCanCancel(cancelFlag);

            _commandListData.Add(attackFacter);
            _commandListData.Add(itemFacter);
            _commandListData.Add(skillFacter);
            if (_mode == ActionMenu.MenuMode.BATTLE)
			{
				// Guard is offered only in battle.
				_commandListData.Add(guardFactor);
			}

			//バトルとそれ以外で違う項目を配置している
			ListControllerParameterBase rideFactor = new ListControllerParameterBase();
			// IsVehicleRiding already includes any pending toggle, so after a battle toggle the
			// label shows the state after the change.
			if (!IsVehicleRiding())
			{
				rideFactor.Initialize(ListController.FactorType.RIDE, _firstCommandDictionary[ListController.FactorType.RIDE], false, -1, -1, 0, false, false);
			}
			else
			{
				rideFactor.Initialize(ListController.FactorType.RIDE, _firstCommandDictionary[ListController.FactorType.GET_OFF], false, -1, -1, 0, false, false);
			}
            rideFactor.SetCanCancel(cancelFlag);

			if (_mode == ActionMenu.MenuMode.BATTLE)
			{
				{
					VehicleEntity lastVehicle = _humanEntity.GetLastVehicle();
					//回収済みの専門家でかつ大破していなかったら

					if (lastVehicle != null
					&&	_humanEntity.CanRide
					&&	lastVehicle.RequestDamagedCondition() != Item.BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
					{
						_commandListData.Add(rideFactor);
					}
				}
			}
			else
			{
				if (GameManager.Instance.GetAllVehicleEntities().Length != 0)
				{
					// Outside battle the entry is relabelled as a general boarding menu when any
					// vehicle exists. Its factor type stays RIDE, so Decide still routes it to the
					// RIDE case.
					rideFactor.Initialize(ListController.FactorType.RIDE, _firstCommandDictionary[ListController.FactorType.RIDE_MENU], false, -1, -1, 0, false, false);
                    rideFactor.SetCanCancel(cancelFlag);
                    _commandListData.Add(rideFactor);
				}
			}

			// This resets the header label on every rebuild. Decide then replaces it with the
			// picked command's label.
			_lastCommandName = _firstCommandDictionary[ListController.FactorType.COMMAND];

			_listController.SetPageFowerdIcon(false);
			_listController.Initialize(_commandListData, 0, 8, Decide, Cancel);
		}

		public string GetCommnadName()
		{
			return _lastCommandName;
		}

		public void SetBordingFlag(bool setFlag)
		{
			_firstBoardingFlag = setFlag;
		}

		protected override void Decide(int id)
		{
			// The id is an index into _commandListData. Because guard and ride are sometimes left
			// out, the same index can mean different commands in different modes.
			ListController.FactorType soundID = _commandListData[id].GetFactorType();
			switch (soundID)
			{
				case ListController.FactorType.ATTACK:
					// Attack sets no action type here. The weapon list chosen next is left to
					// supply it.
					_lastCommandName = _firstCommandDictionary[ListController.FactorType.ATTACK];
					_decideCallBack(ActionMenuRoot.MenuListType.WEAPON, id);
					break;
				case ListController.FactorType.ITEM:
					_lastCommandName = _firstCommandDictionary[ListController.FactorType.ITEM];
					_info.actionType = ActionType.ITEM;
					_decideCallBack(ActionMenuRoot.MenuListType.ITEM, id);
					break;
				case ListController.FactorType.SKILL:
					_lastCommandName = _firstCommandDictionary[ListController.FactorType.SKILL];
					_info.actionType = ActionType.SKILL;
					_decideCallBack(ActionMenuRoot.MenuListType.SKILL, id);
					break;
				case ListController.FactorType.GUARD:
					_lastCommandName = _firstCommandDictionary[ListController.FactorType.GUARD];
					_info.actionType = ActionType.GUARD;
					CharacterBrainBase actionCharacter = GameManager.Instance.FindHumanGameObject(_humanEntity);
					_info.actionCharacter = ReferenceHelper.Get(actionCharacter.gameObject);
					_decideCallBack(ActionMenuRoot.MenuListType.ACTION, id);
					break;
				case ListController.FactorType.RIDE:
				case ListController.FactorType.GET_OFF:
					_lastCommandName = _firstCommandDictionary[ListController.FactorType.RIDE];
					if (_mode == ActionMenu.MenuMode.BATTLE)
					{
						//乗っても問題ない

						VehicleRideBattleMode(id);

					}
					else
					{
						// Outside battle, boarding goes through a separate boarding menu and this
						// menu is cancelled. Exit then runs again below, which overwrites the
						// saved cursor with id.
						MenuRoot.Open(parent => BoardingMenu.Open(parent));
						Cancel(0);
					}
					break;
			}

            // 決定だったら表示の有無を決められる (スキル等の戻ってきたときにインフォメーションを消しておく //
            Exit(id);
		}

		//各決定時の処理
		protected override void Cancel(int id)
		{
			_cancelCallBack(id);
            Exit(id);
		}

		private void VehicleRideBattleMode(int id)
		{
            if (_humanEntity.GetLastVehicle() == null)
            {
                _cancelCallBack(id);
                return;
            }
            // Each battle pick flips the pending boarding change. Picking twice cancels it, and
            // the command list is rebuilt to show the result.
            if (!_info.changeBoarding)
            {
                _info.changeBoarding = true;
            }
            else
            {
                _info.changeBoarding = false;
            }
            _decideCallBack(ActionMenuRoot.MenuListType.COMMAND, id);
		}

		private void VehicleRideFreeMode(int id)
		{
			// Unlike the battle path, this boards or leaves the vehicle immediately and then
			// closes the menu with the cancel callback.
			var lastVehicle = _humanEntity.GetLastVehicle();
			if (lastVehicle == null)
			{
				Debug.LogWarning("VehicleRideFreeMode LastVehicle Missing.");
				return;
			}

			if
			(!_humanEntity.IsRiding)
			{
				//搭乗できる場合

				_humanEntity.IntoVehicle(lastVehicle.EntityId);

				//乗る動作にモードを変えて決定
				_cancelCallBack(id);
            }
			else
			{
				//搭乗中の場合

				_humanEntity.OutVehicle();

				//降りる動作にモードを変えて決定
				_cancelCallBack(id);
			}
		}
	}
}
