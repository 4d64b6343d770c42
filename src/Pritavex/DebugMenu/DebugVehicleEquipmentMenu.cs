/*
 * A debug menu for changing what a vehicle has fitted, built as three cursor-driven columns:
 * vehicles, that vehicle's equipment slots, and inventory items that fit the focused slot. Each
 * column is rebuilt by destroying its rows and cloning _prefabItem again. Focusing a vehicle
 * rebuilds the slot column, focusing a slot rebuilds the item column, and deciding on an item
 * equips or unequips it and returns the cursor to the same slot. The vehicle being edited is
 * looked up again from GameManager each time, by the text of the row held in
 * _currentVehicleEntity. Slot rows keep a fixed order: five weapon mounts at sibling indices 0 to
 * 4, two engines at 5 and 6, then trait chips from 7, and the decide handlers turn a sibling index
 * into a slot index by subtracting these offsets.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.DebugMenu
{
	public class DebugVehicleEquipmentMenu : Singleton<DebugVehicleEquipmentMenu>
	{
		/// <summary>
		/// Vehicle column, with one row per vehicle. Each row's "Text" label holds the vehicle's
		/// EntityId, and that label is the only key later used to find the vehicle.
		/// </summary>
		[SerializeField]
		private FollowSelectedNode _vehicleEntityList;
		/// <summary>
		/// Slot column. Row order matters, because a row's sibling index is turned back into a
		/// weapon, engine or trait chip slot number when an item is chosen.
		/// </summary>
		[SerializeField]
		private FollowSelectedNode _EquipmentTargetList;
		/// <summary>
		/// Item column for the focused slot. It is empty for a NONE weapon mount; otherwise its
		/// first row is "NONE", which unequips the slot.
		/// </summary>
		[SerializeField]
		private FollowSelectedNode _itemList;
		/// <summary>
		/// Row template cloned for every column. It needs a child named "Text" with a Text
		/// component, and Open also reads an Image from a child named "Image".
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _prefabItem;

		/// <summary>
		/// Shows the panel, which is this object's first child, and rebuilds the vehicle column.
		/// The cursor starts on the first vehicle when there is one.
		/// </summary>
		public void Open()
		{
			base.transform.GetChild(0).gameObject.SetActive(true);
			this.RefreshVehicleEntityList();
			if (this._vehicleEntityList.transform.childCount > 0)
			{
				// The colour is read from the first vehicle row, so it is only captured when at
				// least one vehicle exists.
				this._defaultColor = this._vehicleEntityList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
				Singleton<MenuCursor>.Instance.ResetCurrent(this._vehicleEntityList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
				return;
			}
			// With no vehicles, the cursor is cleared and the other two columns are emptied, so
			// that no slot or item rows from an earlier open are left showing.
			Singleton<MenuCursor>.Instance.ResetCurrent(null);
			this.ClearItemList(this._EquipmentTargetList);
			this.ClearItemList(this._itemList);
		}

		/// <summary>
		/// Only hides the panel. Rows and the _current* references stay as they are until the next
		/// Open rebuilds them.
		/// </summary>
		public void Close()
		{
			base.transform.GetChild(0).gameObject.SetActive(false);
		}

		/// <summary>
		/// Walks the children from the last to the first, because DestroyImmediate removes a child
		/// from the parent at once and shifts the indices of the children after it. Destroying
		/// immediately rather than deferring matters here: callers rebuild in the same frame and
		/// then rely on childCount, GetChild(0) and sibling indices counting only the new rows.
		/// </summary>
		private void ClearItemList(FollowSelectedNode list)
		{
			for (int i = list.transform.childCount; i > 0; i--)
			{
				UnityEngine.Object.DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
			}
		}

		/// <summary>
		/// Adds one row per vehicle returned by GetAllVehicleEntities(false), in that order. Rows
		/// are chained through Up and Down with no wrap-around, so the first row has no Up and the
		/// last row has no Down.
		/// </summary>
		private void RefreshVehicleEntityList()
		{
			this.ClearItemList(this._vehicleEntityList);
			VehicleEntity[] allVehicleEntities = Singleton<GameManager>.Instance.GetAllVehicleEntities(false);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			foreach (VehicleEntity vehicleEntity in allVehicleEntities)
			{
				MenuCursorTarget component = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
				component.transform.Find("Text").GetComponent<Text>().text = vehicleEntity.EntityId;
				// After SetParent, localScale is reset to one so the clone keeps its prefab size
				// under the list's transform.
				component.transform.SetParent(this._vehicleEntityList.transform);
				component.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = component;
				}
				if (menuCursorTarget2 != null)
				{
					component.Up = menuCursorTarget2;
					menuCursorTarget2.Down = component;
				}
				menuCursorTarget2 = component;
				component.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					this.OnFocusVehicleEntity(cursor);
				});
				component.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					// Decide steps into the first slot row. That row comes from RefreshHallList,
					// which runs when this vehicle row takes focus.
					Singleton<MenuCursor>.Instance.MoveInto(this._EquipmentTargetList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
				});
			}
		}

		/// <summary>
		/// Rebuilds the slot column for the focused vehicle: five weapon-mount rows, two engine
		/// rows, then one row for each trait chip the chassis allows. All of them share one Up/Down
		/// chain.
		/// </summary>
		private void RefreshHallList()
		{
			this.ClearItemList(this._EquipmentTargetList);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			// The vehicle is found through the label text of the focused vehicle row, so this
			// needs _currentVehicleEntity to be set first.
			VehicleEntity vehicleEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			// The loop index i serves as both the weapon slot passed to GetWeapon and the index
			// into Mounts, so it must match the sibling index that OnDecideWeapon passes back.
			for (int i = 0; i < 5; i++)
			{
				ItemVehicleWeaponEntity weapon = vehicleEntity.GetWeapon(i);
				string weaponId = (weapon != null) ? weapon.EntityId : "NONE";
				MenuCursorTarget component = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
				// hallType is declared inside the loop, so each row's OnFocus closure keeps its
				// own mount type. For example, a CANNON mount at index 2 with no weapon shows
				// "WEAPON2 CANNON:NONE", and focusing it lists only cannon weapons.
				MmItemVehicleWeapon.VehicleWeaponType hallType = vehicleEntity.Mounts[i].Type;
				switch (hallType)
				{
				case MmItemVehicleWeapon.VehicleWeaponType.NONE:
					// A NONE mount's label leaves out the weapon id.
					component.transform.Find("Text").GetComponent<Text>().text = "WEAPON" + i + " NONE:";
					break;
				case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
					component.transform.Find("Text").GetComponent<Text>().text = string.Concat(new object[]
					{
						"WEAPON",
						i,
						" CANNON:",
						weaponId
					});
					break;
				case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
					component.transform.Find("Text").GetComponent<Text>().text = string.Concat(new object[]
					{
						"WEAPON",
						i,
						" MACHINE_GUN:",
						weaponId
					});
					break;
				case MmItemVehicleWeapon.VehicleWeaponType.SE:
					component.transform.Find("Text").GetComponent<Text>().text = string.Concat(new object[]
					{
						"WEAPON",
						i,
						" SE:",
						weaponId
					});
					break;
				}
				component.transform.SetParent(this._EquipmentTargetList.transform);
				component.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = component;
				}
				if (menuCursorTarget2 != null)
				{
					component.Up = menuCursorTarget2;
					menuCursorTarget2.Down = component;
				}
				menuCursorTarget2 = component;
				component.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					this.OnFocusHall(cursor, hallType);
				});
				component.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					// The guard covers NONE mounts, whose item column stays empty.
					if (this._itemList.transform.childCount > 0)
					{
						Singleton<MenuCursor>.Instance.MoveInto(this._itemList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
					}
				});
				component.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					Singleton<MenuCursor>.Instance.MoveBack();
				});
			}
			// Engines are listed by position. Slot j shows the j-th engine returned, or a NONE
			// label when there are fewer engines.
			IReadOnlyList<ItemVehicleEngineEntity> allEngines = vehicleEntity.GetAllEngines(true, false);
			for (int j = 0; j < 2; j++)
			{
				string engineId;
				if (allEngines.Count > j)
				{
					engineId = allEngines[j].EntityId;
				}
				else if (j == 1 && !vehicleEntity.IsDoubleEngine())
				{
					engineId = "NONE(NotDoubleEngine)";
				}
				else
				{
					engineId = "NONE";
				}
				MenuCursorTarget component2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
				// The label counts from 1, so ENGINE1 and ENGINE2 sit at sibling indices 5 and 6.
				component2.transform.Find("Text").GetComponent<Text>().text = string.Concat(new object[]
				{
					"ENGINE",
					j + 1,
					":",
					engineId
				});
				component2.transform.SetParent(this._EquipmentTargetList.transform);
				component2.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = component2;
				}
				if (menuCursorTarget2 != null)
				{
					component2.Up = menuCursorTarget2;
					menuCursorTarget2.Down = component2;
				}
				menuCursorTarget2 = component2;
				component2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					this.OnFocusEngine(cursor);
				});
				if (j != 1 || vehicleEntity.IsDoubleEngine())
				{
					component2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
					{
						Singleton<MenuCursor>.Instance.MoveInto(this._itemList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
					});
				}
				component2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					Singleton<MenuCursor>.Instance.MoveBack();
				});
			}
			// The number of trait-chip rows comes from the chassis master data, using only the
			// first mount record's TraitChips. For example, TraitChips = 3 gives rows TRAIT_CHIP1
			// to TRAIT_CHIP3 at sibling indices 7 to 9.
			MmChassisMount.Param param = Singleton<MasterManager>.Instance.ChassisMounts.Find(vehicleEntity.ChassisId);
			IReadOnlyList<ItemVehicleTraitChipEntity> allTraitChip = vehicleEntity.GetAllTraitChip(false);
			for (int k = 0; k < param.MountRecords[0].TraitChips; k++)
			{
				// Chips are shown by position, like engines. Slots beyond the number fitted read
				// "NONE".
				string chipId = (allTraitChip.Count > k) ? allTraitChip[k].EntityId : "NONE";
				MenuCursorTarget component3 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
				component3.transform.Find("Text").GetComponent<Text>().text = string.Concat(new object[]
				{
					"TRAIT_CHIP",
					k + 1,
					":",
					chipId
				});
				component3.transform.SetParent(this._EquipmentTargetList.transform);
				component3.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = component3;
				}
				if (menuCursorTarget2 != null)
				{
					component3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = component3;
				}
				menuCursorTarget2 = component3;
				component3.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					this.OnFocusTraitChip(cursor);
				});
				component3.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					Singleton<MenuCursor>.Instance.MoveInto(this._itemList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
				});
				component3.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					Singleton<MenuCursor>.Instance.MoveBack();
				});
			}
		}

		/// <summary>
		/// Rebuilds the item column with weapons from the inventory whose master type matches the
		/// focused mount's type, after a leading "NONE" row.
		/// </summary>
		private void RefreshWeaponList(MmItemVehicleWeapon.VehicleWeaponType hallType)
		{
			this.ClearItemList(this._itemList);
			// A NONE mount takes no weapon, so its item list stays empty. The slot's OnDecide
			// moves into _itemList's first child only when that list has a row.
			if (hallType == MmItemVehicleWeapon.VehicleWeaponType.NONE)
			{
				return;
			}
			// The vehicle is fetched so that each weapon's owner can be compared with it when
			// colouring labels.
			VehicleEntity ownerEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			IReadOnlyList<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>();
			MenuCursorTarget menuCursorTarget = null;
			// The "NONE" row is always first and decides with null, which OnDecideWeapon treats as
			// unequip.
			MenuCursorTarget menuCursorTarget2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget2.transform.Find("Text").GetComponent<Text>().text = "NONE";
			menuCursorTarget2.transform.SetParent(this._itemList.transform);
			menuCursorTarget2.transform.localScale = Vector3.one;
			menuCursorTarget = menuCursorTarget2;
			menuCursorTarget2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
			{
				this.OnFocusItemCommon(cursor);
			});
			menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
			{
				this.OnDecideWeapon(null);
			});
			menuCursorTarget2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach (ItemEntityBase itemEntityBase in inventoryItems)
			{
				ItemVehicleWeaponEntity weaponEntity = (ItemVehicleWeaponEntity)itemEntityBase;
				// Only weapons whose master type equals the mount type are listed. Other inventory
				// weapons are skipped and get no row.
				if (weaponEntity.MasterData.Type == hallType)
				{
					menuCursorTarget2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
					menuCursorTarget2.transform.SetParent(this._itemList.transform);
					menuCursorTarget2.transform.localScale = Vector3.one;
					Text label = menuCursorTarget2.transform.Find("Text").GetComponent<Text>();
					label.text = weaponEntity.EntityId;
					// Label colour shows ownership: white means no owner, red means this vehicle,
					// gray means another vehicle. Owned items are still listed and can be chosen.
					if (weaponEntity.GetOwner() == null)
					{
						label.color = Color.white;
					}
					else if (weaponEntity?.GetOwner() == ownerEntity)
					{
						label.color = Color.red;
					}
					else if (weaponEntity.GetOwner() != ownerEntity)
					{
						label.color = Color.gray;
					}
					// In this method menuCursorTarget holds the previous row, which starts as the
					// "NONE" row, so every weapon row links under the row before it.
					if (menuCursorTarget != null)
					{
						menuCursorTarget2.Up = menuCursorTarget;
						menuCursorTarget.Down = menuCursorTarget2;
					}
					menuCursorTarget = menuCursorTarget2;
					menuCursorTarget2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
					{
						this.OnFocusItemCommon(cursor);
					});
					menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
					{
						// weaponEntity is declared inside the loop body, so each row's closure
						// equips its own weapon.
						this.OnDecideWeapon(weaponEntity);
					});
					menuCursorTarget2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
					{
						Singleton<MenuCursor>.Instance.MoveBack();
					});
				}
			}
		}

		/// <summary>
		/// Same layout as the weapon list, but every engine in the inventory is listed with no type
		/// filter, so the choice does not depend on which engine slot is focused.
		/// </summary>
		private void RefreshEngineList()
		{
			this.ClearItemList(this._itemList);
			VehicleEntity ownerEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			IReadOnlyList<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleEngineEntity>();
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget2.transform.Find("Text").GetComponent<Text>().text = "NONE";
			menuCursorTarget2.transform.SetParent(this._itemList.transform);
			menuCursorTarget2.transform.localScale = Vector3.one;
			menuCursorTarget = menuCursorTarget2;
			menuCursorTarget2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
			{
				this.OnFocusItemCommon(cursor);
			});
			menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
			{
				this.OnDecideEngine(null);
			});
			menuCursorTarget2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach (ItemEntityBase itemEntityBase in inventoryItems)
			{
				ItemVehicleEngineEntity engineEntity = (ItemVehicleEngineEntity)itemEntityBase;
				menuCursorTarget2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget2.transform.SetParent(this._itemList.transform);
				menuCursorTarget2.transform.localScale = Vector3.one;
				Text label = menuCursorTarget2.transform.Find("Text").GetComponent<Text>();
				label.text = engineEntity.EntityId;
				// The same ownership colours as the weapon list.
				if (engineEntity.GetOwner() == null)
				{
					label.color = Color.white;
				}
				else if (engineEntity?.GetOwner() == ownerEntity)
				{
					label.color = Color.red;
				}
				else if (engineEntity.GetOwner() != ownerEntity)
				{
					label.color = Color.gray;
				}
				if (menuCursorTarget != null)
				{
					menuCursorTarget2.Up = menuCursorTarget;
					menuCursorTarget.Down = menuCursorTarget2;
				}
				menuCursorTarget = menuCursorTarget2;
				menuCursorTarget2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					this.OnFocusItemCommon(cursor);
				});
				menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					// Each row passes its own engine, and the "NONE" row passes null to unequip.
					this.OnDecideEngine(engineEntity);
				});
				menuCursorTarget2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					Singleton<MenuCursor>.Instance.MoveBack();
				});
			}
		}

		/// <summary>
		/// Same layout again for trait chips from the inventory, with no filtering.
		/// </summary>
		private void RefreshTraitChipList()
		{
			this.ClearItemList(this._itemList);
			VehicleEntity ownerEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			IReadOnlyList<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleTraitChipEntity>();
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget2.transform.Find("Text").GetComponent<Text>().text = "NONE";
			menuCursorTarget2.transform.SetParent(this._itemList.transform);
			menuCursorTarget2.transform.localScale = Vector3.one;
			menuCursorTarget = menuCursorTarget2;
			menuCursorTarget2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
			{
				this.OnFocusItemCommon(cursor);
			});
			menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
			{
				this.OnDecideTraitChip(null);
			});
			menuCursorTarget2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach (ItemEntityBase itemEntityBase in inventoryItems)
			{
				ItemVehicleTraitChipEntity traitChipEntity = (ItemVehicleTraitChipEntity)itemEntityBase;
				menuCursorTarget2 = UnityEngine.Object.Instantiate<MenuCursorTarget>(this._prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget2.transform.SetParent(this._itemList.transform);
				menuCursorTarget2.transform.localScale = Vector3.one;
				Text label = menuCursorTarget2.transform.Find("Text").GetComponent<Text>();
				label.text = traitChipEntity.EntityId;
				// The same ownership colours as the weapon list.
				if (traitChipEntity.GetOwner() == null)
				{
					label.color = Color.white;
				}
				else if (traitChipEntity?.GetOwner() == ownerEntity)
				{
					label.color = Color.red;
				}
				else if (traitChipEntity.GetOwner() != ownerEntity)
				{
					label.color = Color.gray;
				}
				if (menuCursorTarget != null)
				{
					menuCursorTarget2.Up = menuCursorTarget;
					menuCursorTarget.Down = menuCursorTarget2;
				}
				menuCursorTarget = menuCursorTarget2;
				menuCursorTarget2.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					this.OnFocusItemCommon(cursor);
				});
				menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					// Each row passes its own chip, and the "NONE" row passes null to unequip.
					this.OnDecideTraitChip(traitChipEntity);
				});
				menuCursorTarget2.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					Singleton<MenuCursor>.Instance.MoveBack();
				});
			}
		}

		/// <summary>
		/// Records the focused vehicle row before RefreshHallList runs, because that method reads
		/// the vehicle from it. Calling RefreshWeaponList with NONE only clears the item column, so
		/// no items from the previous vehicle remain.
		/// </summary>
		private void OnFocusVehicleEntity(MenuCursorTarget cursor)
		{
			this._vehicleEntityList.Scroll(cursor.transform.GetSiblingIndex());
			this._currentVehicleEntity = cursor;
			this.RefreshHallList();
			this.RefreshWeaponList(MmItemVehicleWeapon.VehicleWeaponType.NONE);
		}

		/// <summary>
		/// _currentEquipTarget is the slot row whose sibling index the decide handlers later turn
		/// into a slot number.
		/// </summary>
		private void OnFocusHall(MenuCursorTarget cursor, MmItemVehicleWeapon.VehicleWeaponType hallType)
		{
			this._EquipmentTargetList.Scroll(cursor.transform.GetSiblingIndex());
			this._currentEquipTarget = cursor;
			this.RefreshWeaponList(hallType);
		}

		/// <summary>
		/// Records the engine slot row and lists all engines from the inventory.
		/// </summary>
		private void OnFocusEngine(MenuCursorTarget cursor)
		{
			this._EquipmentTargetList.Scroll(cursor.transform.GetSiblingIndex());
			this._currentEquipTarget = cursor;
			this.RefreshEngineList();
		}

		/// <summary>
		/// Records the trait chip slot row and lists all trait chips from the inventory.
		/// </summary>
		private void OnFocusTraitChip(MenuCursorTarget cursor)
		{
			this._EquipmentTargetList.Scroll(cursor.transform.GetSiblingIndex());
			this._currentEquipTarget = cursor;
			this.RefreshTraitChipList();
		}

		/// <summary>
		/// Keeps the item column scrolled to the focused row.
		/// </summary>
		private void OnFocusItemCommon(MenuCursorTarget cursor)
		{
			this._itemList.Scroll(cursor.transform.GetSiblingIndex());
		}

		/// <summary>
		/// Weapon rows sit at sibling indices 0 to 4, so the sibling index is used as the mount
		/// index without an offset. A null weapon unequips that mount.
		/// </summary>
		private void OnDecideWeapon(ItemVehicleWeaponEntity weaponEntity)
		{
			VehicleEntity vehicleEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			if (weaponEntity != null)
			{
				vehicleEntity.EquipWeapon(weaponEntity?.EntityId, this._currentEquipTarget.transform.GetSiblingIndex());
			}
			else
			{
				vehicleEntity.UnequipWeapon(this._currentEquipTarget.transform.GetSiblingIndex());
			}
			// The slot index is read before the cursor moves. The cursor is then set back on the
			// vehicle row and moved into the slot row at the same position, which is found by
			// index in _EquipmentTargetList rather than through the old reference.
			int siblingIndex = this._currentEquipTarget.transform.GetSiblingIndex();
			Singleton<MenuCursor>.Instance.ResetCurrent(this._currentVehicleEntity);
			Singleton<MenuCursor>.Instance.MoveInto(this._EquipmentTargetList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
			// When the vehicle has an object in the scene, its weapon behaviours are rebuilt from
			// the updated entity on the "Characters" layer. An ArgumentException from the lookup
			// or the rebuild is ignored, so the equip change itself stays.
			try
			{
				VehicleBrain vehicleBrain = Singleton<GameManager>.Instance.FindVehicleGameObject(vehicleEntity);
				if (vehicleBrain != null)
				{
					vehicleBrain.GetComponent<VehicleBehavior>().ReplaceAllWeaponBehavior(vehicleEntity, delegate()
					{
					}, LayerMask.NameToLayer("Characters"));
				}
			}
			catch (ArgumentException)
			{
			}
		}

		/// <summary>
		/// Engine rows start at sibling index 5, so subtracting 5 maps the first engine row to slot
		/// 0 and the second to slot 1. Unlike weapons, there is no scene rebuild afterwards.
		/// </summary>
		private void OnDecideEngine(ItemVehicleEngineEntity engineEntity)
		{
			VehicleEntity vehicleEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			if (engineEntity != null)
			{
				vehicleEntity.EquipEngine(engineEntity?.EntityId, this._currentEquipTarget.transform.GetSiblingIndex() - 5);
			}
			else
			{
				vehicleEntity.UnequipEngine(this._currentEquipTarget.transform.GetSiblingIndex() - 5);
			}
			int siblingIndex = this._currentEquipTarget.transform.GetSiblingIndex();
			Singleton<MenuCursor>.Instance.ResetCurrent(this._currentVehicleEntity);
			Singleton<MenuCursor>.Instance.MoveInto(this._EquipmentTargetList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Trait chip rows start at sibling index 7, so subtracting 7 gives the chip slot. For
		/// example, the row at sibling index 9 is chip slot 2.
		/// </summary>
		private void OnDecideTraitChip(ItemVehicleTraitChipEntity traitChipEntity)
		{
			VehicleEntity vehicleEntity = Singleton<GameManager>.Instance.GetVehicleEntity(this._currentVehicleEntity.transform.Find("Text").GetComponent<Text>().text, false);
			if (traitChipEntity != null)
			{
				vehicleEntity.EquipTraitChip(traitChipEntity?.EntityId, this._currentEquipTarget.transform.GetSiblingIndex() - 7);
			}
			else
			{
				vehicleEntity.UnequipTraitChip(this._currentEquipTarget.transform.GetSiblingIndex() - 7);
			}
			int siblingIndex = this._currentEquipTarget.transform.GetSiblingIndex();
			Singleton<MenuCursor>.Instance.ResetCurrent(this._currentVehicleEntity);
			Singleton<MenuCursor>.Instance.MoveInto(this._EquipmentTargetList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
		}

		private Color _defaultColor;

		/// <summary>
		/// The vehicle row last focused. Every refresh and decide handler finds the vehicle through
		/// its label, so it must be set by OnFocusVehicleEntity before any of them run.
		/// </summary>
		private MenuCursorTarget _currentVehicleEntity;

		/// <summary>
		/// The slot row last focused. Its sibling index picks the weapon, engine or trait chip slot
		/// that a decide acts on.
		/// </summary>
		private MenuCursorTarget _currentEquipTarget;
	}
}
