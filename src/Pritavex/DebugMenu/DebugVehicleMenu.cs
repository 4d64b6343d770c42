/*
 * Debug menu that lists every chassis from the master data and every vehicle entity, and creates a
 * new vehicle entity from the chassis the cursor decides on. Open shows the panel, rebuilds both
 * lists and places the menu cursor on the first chassis item. Deciding a chassis creates an entity
 * and rebuilds the entity list so the new entity appears at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI;

namespace Pritavex.DebugMenu
{
	public class DebugVehicleMenu : Singleton<DebugVehicleMenu>
	{

		[SerializeField]
		private FollowSelectedNode _chassisMasterList;

		[SerializeField]
		private FollowSelectedNode _vehicleEntityList;

		[SerializeField]
		private MenuCursorTarget _prefabItem;

		/// <summary>
		/// Counter per chassis id: the first decision on a chassis inserts 1, and the increment
		/// after creation leaves it at 2.
		/// </summary>
		private Dictionary<string, int> _entityNo = new Dictionary<string, int>();


		public void Open()
		{
			transform.GetChild(0).gameObject.SetActive(true);
			RefreshChassisMasterList();
			RefreshVehicleEntityList();
			// Needs at least one chassis item, since GetChild(0) on an empty list throws.
			MenuCursor.Instance.ResetCurrent(_chassisMasterList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void Close()
		{
			transform.GetChild(0).gameObject.SetActive(false);
		}

		private void ClearItemList(FollowSelectedNode list)
		{
			// Walks from the last child down because DestroyImmediate detaches each child at once
			// and shrinks childCount, so index i - 1 stays valid at every step.
			for (int i = list.transform.childCount; i > 0; i--)
			{
				DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
			}
		}

		private void RefreshChassisMasterList()
		{
			ClearItemList(_chassisMasterList);
			MmChassis chassises = MasterManager.Instance.Chassises;
			MenuCursorTarget mcFirst = null;
			MenuCursorTarget mcPrevious = null;
			foreach (MmChassis.Param chassis in chassises.Dict.Values)
			{
				MenuCursorTarget mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				mmcItem.transform.Find("Text").GetComponent<Text>().text = chassis.ChassisId;
				mmcItem.transform.SetParent(_chassisMasterList.transform);
				mmcItem.transform.localScale = Vector3.one;

				if (mcFirst == null)
				{
					mcFirst = mmcItem;
				}
				if (mcPrevious != null)
				{
					// Chains the items vertically in dictionary order so the cursor can move Up
					// and Down through them.
					mmcItem.Up = mcPrevious;
					mcPrevious.Down = mmcItem;
				}
				mcPrevious = mmcItem;

				mmcItem.OnFocus.AddListener((MenuCursorTarget cursor) => OnFocusChassisMaster(cursor));
				mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => OnDecideChassisMaster(chassis));
			}
		}

		private void RefreshVehicleEntityList()
		{
			ClearItemList(_vehicleEntityList);
			// Entity items here are display only: no Up/Down links or listeners are attached.
			foreach (VehicleEntity entity in GameManager.Instance.GetAllVehicleEntities(false))
			{
				MenuCursorTarget cursor = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				cursor.transform.Find("Text").GetComponent<Text>().text = entity.EntityId;
				cursor.transform.SetParent(_vehicleEntityList.transform);
				cursor.transform.localScale = Vector3.one;
			}
		}

		private void OnFocusChassisMaster(MenuCursorTarget cursor)
		{
			_chassisMasterList.Scroll(cursor.transform.GetSiblingIndex());
		}

		private void OnDecideChassisMaster(MmChassis.Param chassis)
		{
			if (!_entityNo.ContainsKey(chassis.ChassisId))
			{
				_entityNo.Add(chassis.ChassisId, 1);
			}

			VehicleEntity.Create(chassis.ChassisId, chassis.ChassisId, true);

			_entityNo[chassis.ChassisId]++;

			RefreshVehicleEntityList();
		}

	}

}
