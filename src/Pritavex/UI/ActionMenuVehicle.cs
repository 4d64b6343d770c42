/*
 * Builds the list of party vehicles for an action menu, then records the chosen vehicle in the
 * shared _info action record. InitActionMenu rebuilds _vehicleListData from the party and hands it
 * to _listController along with the Decide, Cancel and Focus callbacks. Those callbacks get a row
 * id that indexes back into the same list. Decide fills _info with the acting character, the
 * vehicle entity and its GameObject before passing control on through the decide callback and
 * closing the menu.
 */
using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.UI
{
	public class ActionMenuVehicle : ActionMenuBase
	{
		protected override void InitActionMenu()
		{
			// Clearing first keeps a reopened menu from appending to the rows of its previous
			// opening.
			_vehicleListData.Clear();
			IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(false);
			if (allPartyMembers.Count == 0)
			{
				SetDummyData();
			}
			else
			{
				SetVehicleData(allPartyMembers);
			}
			List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
			// Rows are copied one by one because a List<ListControllerParamVehicle> cannot be
			// passed where a List<ListControllerParameterBase> is expected.
			foreach (ListControllerParamVehicle item in _vehicleListData)
			{
				list.Add(item);
			}
			_listController.Initialize(list, 0, 5, Decide, Cancel, Focus, null, null, null);
		}

		private void SetVehicleData(IReadOnlyList<HumanEntity> partyMembers)
		{
			// Each member whose GetLastVehicle returns a vehicle and who CanRide adds one row. No
			// duplicate check is made between members.
			foreach (HumanEntity humanEntity in partyMembers)
			{
				VehicleEntity vehicle = humanEntity.GetLastVehicle();
				if (vehicle != null)
				{
					if (humanEntity.CanRide)
					{
						GameObject gameObject = Singleton<GameManager>.Instance.FindVehicleGameObject(vehicle).gameObject;
						AddPartsData(vehicle, gameObject);
					}
				}
			}
			// Members may exist with none qualifying, so the placeholder row is added here too,
			// and the list handed to the controller is never empty.
			if (_vehicleListData.Count == 0)
			{
				SetDummyData();
			}
		}

		private void AddPartsData(ItemEntityBase itemEntity, GameObject vehicleObject)
		{
			ListControllerParamVehicle listControllerParamVehicle = new ListControllerParamVehicle();
			listControllerParamVehicle.Initialize(ListController.FactorType.VEHICLE_PARTS, itemEntity.MasterData.PublicName, false, -1, -1, 0, false, false);
			listControllerParamVehicle.vehicleParts = itemEntity;
			listControllerParamVehicle.vehicleObject = vehicleObject;
			_vehicleListData.Add(listControllerParamVehicle);
		}

		protected override void Decide(int id)
		{
			CharacterBrainBase characterBrainBase = Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity);
			_info.actionCharacter = ReferenceHelper.Get(characterBrainBase.gameObject, true, true);
			// The row id indexes _vehicleListData directly, so controller row order and list order
			// must stay the same.
			_info.data2 = _vehicleListData[id].vehicleParts;
			GameObject vehicleObject = _vehicleListData[id].vehicleObject;
			_info.selectTarget = ReferenceHelper.Get(vehicleObject, true, true);
			_info.decidedTargets = new List<ReferenceHelper>
			{
				ReferenceHelper.Get(vehicleObject, true, true)
			};
			// The decide callback runs before Exit, so it sees the fully filled _info.
			_decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0, false);
			Exit(id, true);
		}

		protected override void Cancel(int id)
		{
			_cancelCallBack(id);
			Exit(id, true);
		}

		protected override void Focus(int id)
		{
		}

		private void SetDummyData()
		{
			ListControllerParamVehicle listControllerParamVehicle = new ListControllerParamVehicle();
			// The placeholder uses the BLANK factor type and a fixed message label, and passes
			// true where real rows pass false.
			listControllerParamVehicle.Initialize(ListController.FactorType.BLANK, "選択可能な車がありません", true, -1, -1, 0, false, false);
			_vehicleListData.Add(listControllerParamVehicle);
		}

		/// <summary>
		/// Same value as the literal 5 passed to _listController.Initialize.
		/// </summary>
		private const int ONE_PAGE_COUNT = 5;

		private List<ListControllerParamVehicle> _vehicleListData = new List<ListControllerParamVehicle>();

		private class ListControllerParamVehicle : ListControllerParameterBase
		{
			public ItemEntityBase vehicleParts;

			public GameObject vehicleObject;
		}
	}
}
