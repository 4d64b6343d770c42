/*
 * Debug menu for changing the weapon type of each mount on an existing vehicle entity, laid out as
 * three lists: entities, the five halls of the focused entity, and the weapon types that hall
 * allows. Focusing an entity rebuilds the hall list, and focusing a hall stores its index in
 * _currentHallIndex and rebuilds the type list. Decide moves the cursor one list to the right and
 * Cancel moves it back. Deciding a type rewrites the mount, its hall label and, when the vehicle
 * exists in the scene, its weapon behaviours.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI;


namespace Pritavex.DebugMenu
{
	public class DebugVehicleRemodelMenu : Singleton<DebugVehicleRemodelMenu>
	{

		[SerializeField]
		private FollowSelectedNode _vehicleEntityList;

		[SerializeField]
		private FollowSelectedNode _hallList;

		[SerializeField]
		private FollowSelectedNode _hallTypeList;

		[SerializeField]
		private MenuCursorTarget _prefabItem;


		/// <summary>
		/// Colour of the first entity item's Image, read in Open only when the entity list has
		/// items.
		/// </summary>
		private Color _defaultColor;
		/// <summary>
		/// Entity item last focused; its label text is the id RefreshHallList uses to look the
		/// entity up.
		/// </summary>
		private MenuCursorTarget _currentVehicleEntity;
		/// <summary>
		/// Index of the focused hall, used by RefreshHallTypeList and OnDecideHallType to address
		/// both the chassis record and entity.Mounts.
		/// </summary>
		private int _currentHallIndex;

		public void Open()
		{
			transform.GetChild(0).gameObject.SetActive(true);
			RefreshVehicleEntityList();
			if (_vehicleEntityList.transform.childCount > 0)
			{
				_defaultColor = _vehicleEntityList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
				MenuCursor.Instance.ResetCurrent(_vehicleEntityList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
			}
			else
			{
				// With no entities there is nothing to focus, so the cursor is cleared and halls
				// left from an earlier open are removed.
				MenuCursor.Instance.ResetCurrent(null);
				ClearItemList(_hallList);
			}
			// The type list is always emptied here; it is rebuilt only when a hall gets focus.
			ClearItemList(_hallTypeList);
		}

		public void Close()
		{
			transform.GetChild(0).gameObject.SetActive(false);
		}

		private void ClearItemList(FollowSelectedNode list)
		{
			for (int i = list.transform.childCount; i > 0; i--)
			{
				DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
			}
		}


		private void RefreshVehicleEntityList()
		{
			ClearItemList(_vehicleEntityList);
			VehicleEntity[] entities = GameManager.Instance.GetAllVehicleEntities(false);
			MenuCursorTarget mcFirst = null;
			MenuCursorTarget mcPrevious = null;
			foreach (VehicleEntity entity in entities)
			{
				MenuCursorTarget mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				mmcItem.transform.Find("Text").GetComponent<Text>().text = entity.EntityId;
				mmcItem.transform.SetParent(_vehicleEntityList.transform);
				mmcItem.transform.localScale = Vector3.one;

				if (mcFirst == null)
				{
					mcFirst = mmcItem;
				}
				if (mcPrevious != null)
				{
					mmcItem.Up = mcPrevious;
					mcPrevious.Down = mmcItem;
				}
				mcPrevious = mmcItem;

				mmcItem.OnFocus.AddListener((MenuCursorTarget cursor) => OnFocusVehicleEntity(cursor));
				// Decide jumps to the first hall, which exists only after this entity's focus has
				// filled the hall list.
				mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveInto(_hallList.transform.GetChild(0).GetComponent<MenuCursorTarget>()));
			}
		}

		private void RefreshHallList()
		{
			ClearItemList(_hallList);
			MenuCursorTarget mcFirst = null;
			MenuCursorTarget mcPrevious = null;
			// The entity is found by the item's displayed text, so the label must hold exactly the
			// EntityId.
			VehicleEntity entity = GameManager.Instance.GetVehicleEntity(_currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			// Always builds five halls, so entity.Mounts must hold at least five entries; a type
			// other than the four checked keeps the prefab's text.
			for (int i = 0; i < 5; i++)
			{
				MenuCursorTarget mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				MmItemVehicleWeapon.VehicleWeaponType vwt = entity.Mounts[i].Type;
				if (vwt == MmItemVehicleWeapon.VehicleWeaponType.NONE)
				{
					// Labels take the form HALL_n:TYPE; with n from 1 to 5 the HALL_n: prefix is
					// always 7 characters, which OnDecideHallType relies on.
					mmcItem.transform.Find("Text").GetComponent<Text>().text = "HALL_" + (i + 1) + ":NONE";
				}
				if (vwt == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
				{
					mmcItem.transform.Find("Text").GetComponent<Text>().text = "HALL_" + (i + 1) + ":CANNON";
				}
				if (vwt == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
				{
					mmcItem.transform.Find("Text").GetComponent<Text>().text = "HALL_" + (i + 1) + ":MACHINE_GUN";
				}
				if (vwt == MmItemVehicleWeapon.VehicleWeaponType.SE)
				{
					mmcItem.transform.Find("Text").GetComponent<Text>().text = "HALL_" + (i + 1) + ":SE";
				}
				mmcItem.transform.SetParent(_hallList.transform);
				mmcItem.transform.localScale = Vector3.one;

				if (mcFirst == null)
				{
					mcFirst = mmcItem;
				}
				if (mcPrevious != null)
				{
					mmcItem.Up = mcPrevious;
					mcPrevious.Down = mmcItem;
				}
				mcPrevious = mmcItem;

				mmcItem.OnFocus.AddListener((MenuCursorTarget cursor) => OnFocusHall(cursor, entity));
				// Decide enters the type list at its first item, NONE, which is always present.
				mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveInto(_hallTypeList.transform.GetChild(0).GetComponent<MenuCursorTarget>()));
				mmcItem.OnCancel.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveBack());
			}
		}

		private void RefreshHallTypeList(VehicleEntity entity)
		{
			ClearItemList(_hallTypeList);
			MenuCursorTarget mcPrevious = null;
			// Only the first mount record of the entity's chassis is consulted, indexed by the
			// focused hall.
			MmChassisMount.MountRecord record = MasterManager.Instance.ChassisMounts.Find(entity.ChassisId).MountRecords[0];

			MenuCursorTarget mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			mmcItem.transform.Find("Text").GetComponent<Text>().text = "NONE";
			mmcItem.transform.SetParent(_hallTypeList.transform);
			mmcItem.transform.localScale = Vector3.one;
			// mcPrevious is still null here, so NONE gets no Up link and starts the chain.
			if (mcPrevious != null)
			{
				mmcItem.Up = mcPrevious;
				mcPrevious.Down = mmcItem;
			}
			mcPrevious = mmcItem;
			mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => OnDecideHallType(entity, MmItemVehicleWeapon.VehicleWeaponType.NONE));
			mmcItem.OnCancel.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveBack());

			// Each remaining type is appended only when the chassis does not mark it DISABLE for
			// this hall; for example, with Cannon disabled and MachineGun and Se allowed, the list
			// is NONE, MACHINE_GUN, SE, chained in that order.
			if (record.HallTypes[_currentHallIndex].Cannon != MmChassisMount.HallType.DISABLE)
			{
				mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				mmcItem.transform.Find("Text").GetComponent<Text>().text = "CANNON";
				mmcItem.transform.SetParent(_hallTypeList.transform);
				mmcItem.transform.localScale = Vector3.one;
				if (mcPrevious != null)
				{
					mmcItem.Up = mcPrevious;
					mcPrevious.Down = mmcItem;
				}
				mcPrevious = mmcItem;
				mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => OnDecideHallType(entity, MmItemVehicleWeapon.VehicleWeaponType.CANNON));
				mmcItem.OnCancel.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveBack());
			}
			if (record.HallTypes[_currentHallIndex].MachineGun != MmChassisMount.HallType.DISABLE)
			{
				mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				mmcItem.transform.Find("Text").GetComponent<Text>().text = "MACHINE_GUN";
				mmcItem.transform.SetParent(_hallTypeList.transform);
				mmcItem.transform.localScale = Vector3.one;
				if (mcPrevious != null)
				{
					mmcItem.Up = mcPrevious;
					mcPrevious.Down = mmcItem;
				}
				mcPrevious = mmcItem;
				mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => OnDecideHallType(entity, MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN));
				mmcItem.OnCancel.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveBack());
			}
			if (record.HallTypes[_currentHallIndex].Se != MmChassisMount.HallType.DISABLE)
			{
				mmcItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				mmcItem.transform.Find("Text").GetComponent<Text>().text = "SE";
				mmcItem.transform.SetParent(_hallTypeList.transform);
				mmcItem.transform.localScale = Vector3.one;
				if (mcPrevious != null)
				{
					mmcItem.Up = mcPrevious;
					mcPrevious.Down = mmcItem;
				}
				mcPrevious = mmcItem;
				mmcItem.OnDecide.AddListener((MenuCursorTarget cursor) => OnDecideHallType(entity, MmItemVehicleWeapon.VehicleWeaponType.SE));
				mmcItem.OnCancel.AddListener((MenuCursorTarget cursor) => MenuCursor.Instance.MoveBack());
			}
		}


		private void OnFocusVehicleEntity(MenuCursorTarget cursor)
		{
			_vehicleEntityList.Scroll(cursor.transform.GetSiblingIndex());
			_currentVehicleEntity = cursor;
			RefreshHallList();
		}

		private void OnFocusHall(MenuCursorTarget cursor, VehicleEntity entity)
		{
			// The sibling index equals the mount index because RefreshHallList clears the list and
			// adds halls 0 to 4 in order.
			_currentHallIndex = cursor.transform.GetSiblingIndex();
			RefreshHallTypeList(entity);
		}

		private void OnDecideHallType(VehicleEntity entity, MmItemVehicleWeapon.VehicleWeaponType type)
		{
			// Choosing the type already mounted does nothing, leaving the label and live weapons
			// untouched.
			if (type == entity.Mounts[_currentHallIndex].Type)
			{
				return;
			}

			entity.Mounts[_currentHallIndex].ChangeMountType(type);

			// リスト上の表示項目の変更.
			Text text = _hallList.transform.GetChild(_currentHallIndex).Find("Text").GetComponent<Text>();
			// Each branch keeps the 7-character HALL_n: prefix and replaces the type, so
			// HALL_3:CANNON becomes HALL_3:SE when SE is chosen.
			if (type == MmItemVehicleWeapon.VehicleWeaponType.NONE)
			{
				text.text = text.text.Substring(0, 7) + "NONE";
			}
			if (type == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
			{
				text.text = text.text.Substring(0, 7) + "CANNON";
			}
			if (type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
			{
				text.text = text.text.Substring(0, 7) + "MACHINE_GUN";
			}
			if (type == MmItemVehicleWeapon.VehicleWeaponType.SE)
			{
				text.text = text.text.Substring(0, 7) + "SE";
			}

			// 有効な ActionBehavior へ変更を反映.
			try
			{
				// When brain is null only the entity data and label change; otherwise all weapon
				// behaviours are rebuilt from the updated mounts with an empty callback on the
				// Characters layer. The mount and label changes above stay in place even if the
				// ArgumentException is caught.
				VehicleBrain brain = GameManager.Instance.FindVehicleGameObject(entity);
				if (brain != null)
				{
					brain.GetComponent<VehicleBehavior>().ReplaceAllWeaponBehavior(entity, () => { }, LayerMask.NameToLayer("Characters"));
				}
			}
			// シーンによってはルートオブジェクトが存在しなにケースがあるので、分岐.
			catch (ArgumentException)
			{
				// 処理なし.
			}
		}

	}

}
