/*
 * Debug menu that adds master-data items to the inventory through a cursor-driven list UI. Open
 * shows the panel under child 0 and puts the cursor on the first item-type row. Deciding a type
 * rebuilds a list from clones of _prefabItem, one row per MasterManager entry, links the rows with
 * Up/Down and moves the cursor into the list; cancel steps back with MenuCursor.MoveBack. Deciding
 * a row creates the matching item entity and passes it to GameManager.AddItemIntoInventory, while
 * green header rows add a whole category. Update pages left and right by 28 rows in the list that
 * last had a focused item, tracked in _currentList.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI;

namespace Pritavex.DebugMenu
{
	/// <summary>
	/// Lives as a Singleton so other code can call Open and Close. Every public handler here is a
	/// callback for a MenuCursorTarget event, whether wired in the scene or by the Refresh methods
	/// below.
	/// </summary>
	public class DebugItemMenu : Singleton<DebugItemMenu>
	{
		/// <summary>
		/// Root list of item types. Open reads its first child's "Image" color and sends the cursor
		/// there, so the list needs at least one child with an "Image" child.
		/// </summary>
		[SerializeField]
		private FollowSelectedNode _itemTypeList;
		[SerializeField]
		private GameObject _itemListPanel;
		[SerializeField]
		private FollowSelectedNode _itemList;
		[SerializeField]
		private GameObject _humanWeaponTypeListPanel;
		[SerializeField]
		private FollowSelectedNode _humanWeaponTypeList;
		[SerializeField]
		private GameObject _vehicleWeaponTypeListPanel;
		[SerializeField]
		private FollowSelectedNode _vehicleWeaponTypeList;
		[SerializeField]
		private GameObject _weaponListPanel;
		[SerializeField]
		private FollowSelectedNode _weaponList;
		/// <summary>
		/// Template cloned for every generated row. It must carry a MenuCursorTarget and a child
		/// named "Text" holding a UI Text, because each Refresh method looks both up.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _prefabItem;
		/// <summary>
		/// Last type row that received focus, recorded by OnFocusType so Close can restore its
		/// Image color.
		/// </summary>
		private MenuCursorTarget _currentItemType;
		/// <summary>
		/// List whose item row was focused most recently; Update pages only inside this list.
		/// </summary>
		private FollowSelectedNode _currentList;
		/// <summary>
		/// Image color of the first type row. Transparent black, the default value of a Color
		/// field, means it has not been captured yet, so Open reads it only once.
		/// </summary>
		private Color _baseColor;

		public void Open()
		{
			// Captured on the first Open only; later calls keep the first value even if the row's
			// color has changed since.
			if(_baseColor == new Color(0f, 0f, 0f, 0f))
			{
				_baseColor = _itemTypeList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
			}
			base.transform.GetChild(0).gameObject.SetActive(true);
			// Hides every sub-list so each Open starts at the type list alone.
			_itemListPanel.SetActive(false);
			_humanWeaponTypeListPanel.SetActive(false);
			_vehicleWeaponTypeListPanel.SetActive(false);
			_weaponListPanel.SetActive(false);
			// ResetCurrent, rather than MoveInto, is used here so the cursor starts on the first
			// type row.
			Singleton<MenuCursor>.Instance.ResetCurrent(_itemTypeList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void Close()
		{
			// Both conditions are needed: without a captured color there is nothing to restore,
			// and without a focused type there is no row to reset.
			if(_baseColor != new Color(0f, 0f, 0f, 0f) && _currentItemType != null)
			{
				// Writes the captured color back to the row the cursor is on and to the last
				// focused type row, which can be the same row.
				Singleton<MenuCursor>.Instance.Current.transform.Find("Image").GetComponent<Image>().color = _baseColor;
				_currentItemType.transform.Find("Image").GetComponent<Image>().color = _baseColor;
			}
			base.transform.GetChild(0).gameObject.SetActive(false);
		}

		private void Update()
		{
			// Paging runs only while the menu root (child 0) is visible.
			if(!base.transform.GetChild(0).gameObject.activeSelf)
			{
				return;
			}
			if(_currentList == null || Singleton<MenuCursor>.Instance.Current.transform.parent != _currentList.transform)
			{
				return;
			}
			if(Input.GetButtonDown("Cursor Left"))
			{
				// Steps back 28 rows. For example, sibling index 40 goes to 12, while index 10
				// gives -18 and falls to the else branch, which selects child 0.
				int row = Singleton<MenuCursor>.Instance.Current.transform.GetSiblingIndex() - 28;
				if(row > 0)
				{
					// _currentList is set only by OnFocusItem. Left and right are ignored unless
					// the cursor is on a row of that list.
					Singleton<MenuCursor>.Instance.Move(_currentList.transform.GetChild(row).GetComponent<MenuCursorTarget>());
				}
				else
				{
					Singleton<MenuCursor>.Instance.Move(_currentList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
				}
			}
			if(Input.GetButtonDown("Cursor Right"))
			{
				// Steps forward 28 rows, clamped to the last child. With 50 rows (lastRow 49),
				// index 5 goes to 33, and index 30 gives 58, which is not below 49, so the cursor
				// lands on row 49.
				int row = Singleton<MenuCursor>.Instance.Current.transform.GetSiblingIndex() + 28;
				int lastRow = _currentList.transform.childCount - 1;
				if(row < lastRow)
				{
					Singleton<MenuCursor>.Instance.Move(_currentList.transform.GetChild(row).GetComponent<MenuCursorTarget>());
				}
				else
				{
					Singleton<MenuCursor>.Instance.Move(_currentList.transform.GetChild(lastRow).GetComponent<MenuCursorTarget>());
				}
			}
		}

		/// <summary>
		/// Removes children from the last index down so the index stays valid as the count shrinks.
		/// DestroyImmediate detaches them at once, so the rows added next start at child 0 and the
		/// GetChild(0) calls that follow a refresh find a new row rather than an old one.
		/// </summary>
		private void ClearItemList(FollowSelectedNode list)
		{
			for(int i = list.transform.childCount; i > 0; i--)
			{
				Object.DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
			}
		}

		/// <summary>
		/// Rebuilds the human-weapon type list: a green "GetAllWeapons" header, then one row per
		/// distinct MotionId.
		/// </summary>
		private void RefreshHumanWeaponTypeList()
		{
			ClearItemList(_humanWeaponTypeList);
			// menuCursorTarget keeps the first generated row; bottomCursorTarget is the row most
			// recently appended, which the next row links below.
			MenuCursorTarget menuCursorTarget = null, bottomCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget2.transform.Find("Text").GetComponent<Text>().text = "GetAllWeapons";
			menuCursorTarget2.transform.Find("Text").GetComponent<Text>().color = Color.green;
			menuCursorTarget2.transform.SetParent(_humanWeaponTypeList.transform);
			menuCursorTarget2.transform.localScale = Vector3.one;
			// Seeding the chain with the header places it directly above the first MotionId row.
			bottomCursorTarget = menuCursorTarget2;
			// The header has no OnFocus handler, so focusing it does not set _currentList and
			// Update does not page from it.
			menuCursorTarget2.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
			{
				OnDecideGetAllHumanWeapon();
			});
			menuCursorTarget2.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			// GroupBy keeps the order in which each MotionId first appears in Dict.Values, so the
			// rows follow the dictionary's enumeration order with no repeats.
			foreach(var target in from item in Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.Values
			group item by item.MotionId into item
			select new
			{
				MotionId = item.Key
			})
			{
				menuCursorTarget2 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget2.transform.Find("Text").GetComponent<Text>().text = target.MotionId;
				menuCursorTarget2.transform.SetParent(_humanWeaponTypeList.transform);
				menuCursorTarget2.transform.localScale = Vector3.one;
				// Always true here because the header seeded it; each row gets a two-way link to
				// the row above.
				if(bottomCursorTarget != null)
				{
					menuCursorTarget2.Up = bottomCursorTarget;
					bottomCursorTarget.Down = menuCursorTarget2;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget2;
				}
				bottomCursorTarget = menuCursorTarget2;
				menuCursorTarget2.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					// Focusing a type row hides the weapon list left open by an earlier type.
					OnFocusWeaponType();
				});
				menuCursorTarget2.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					// Since C# 5 each foreach iteration has its own variable, so every lambda
					// captures the MotionId of its own row.
					OnDecideHumanWeaponType(target.MotionId);
				});
				menuCursorTarget2.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Rebuilds _weaponList from the given weapons, with no header row. The sequence is
		/// enumerated once here, which runs any deferred query passed in.
		/// </summary>
		private void RefreshItemList_HumanWeapon(IEnumerable<MmItemHumanWeapon.Param> itemHumanWeapons)
		{
			ClearItemList(_weaponList);
			// Same chaining as the type list, but with no header: menuCursorTarget2 starts null,
			// so the first row gets no Up link.
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			foreach(MmItemHumanWeapon.Param itemHumanWeapon in itemHumanWeapons)
			{
				MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = itemHumanWeapon.PublicName;
				menuCursorTarget3.transform.SetParent(_weaponList.transform);
				menuCursorTarget3.transform.localScale = Vector3.one;
				if(menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				menuCursorTarget3.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					// Records _weaponList as the list for Update paging and scrolls it to this
					// row.
					OnFocusItem(_weaponList, cursor);
				});
				menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
				{
					// Captures this iteration's weapon, so the row adds exactly that item.
					OnDecideHumanWeapon(itemHumanWeapon.Id);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Rebuilds _itemList with a green "GetAllProtectors" header followed by one row per
		/// protector in Dict.Values order.
		/// </summary>
		private void RefreshItemList_HumanProtector()
		{
			ClearItemList(_itemList);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = "GetAllProtectors";
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().color = Color.green;
			menuCursorTarget3.transform.SetParent(_itemList.transform);
			menuCursorTarget3.transform.localScale = Vector3.one;
			// The header seeds the chain, so the first protector row links up to it.
			menuCursorTarget2 = menuCursorTarget3;
			menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
			{
				OnDecideGetAllHumanProtector();
			});
			menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
			{
				// The header's cancel calls MoveBack directly; the item rows reach the same call
				// through OnCancelCommon.
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach(MmItemHumanProtector.Param itemHumanProtector in Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.Values)
			{
				menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = itemHumanProtector.PublicName;
				menuCursorTarget3.transform.SetParent(_itemList.transform);
				menuCursorTarget3.transform.localScale = Vector3.one;
				if(menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				menuCursorTarget3.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					// Only item rows, not the header, register for paging and scrolling.
					OnFocusItem(_itemList, cursor);
				});
				menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnDecideHumanProtector(itemHumanProtector.Id);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Same layout as the protector list, with a "GetAllOtherItems" header and one row per
		/// entry in ItemHumanOthers.
		/// </summary>
		private void RefreshItemList_HumanOther()
		{
			ClearItemList(_itemList);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = "GetAllOtherItems";
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().color = Color.green;
			menuCursorTarget3.transform.SetParent(_itemList.transform);
			menuCursorTarget3.transform.localScale = Vector3.one;
			menuCursorTarget2 = menuCursorTarget3;
			menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
			{
				OnDecideGetAllHumanItemOther();
			});
			menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach(MmItemHumanOther.Param itemHumanOther in Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.Values)
			{
				menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = itemHumanOther.PublicName;
				menuCursorTarget3.transform.SetParent(_itemList.transform);
				menuCursorTarget3.transform.localScale = Vector3.one;
				if(menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				menuCursorTarget3.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnFocusItem(_itemList, cursor);
				});
				menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
				{
					// OnDecideHumanOther picks the entity type from the id prefix, so scrap rows
					// create ItemScrapEntity.
					OnDecideHumanOther(itemHumanOther.Id);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Counterpart of RefreshItemList_HumanWeapon for vehicle weapons: the caller's
		/// pre-filtered sequence with no header row, placed in _weaponList.
		/// </summary>
		private void RefreshItemList_VehicleWeapon(IEnumerable<MmItemVehicleWeapon.Param> itemVehicleWeapons)
		{
			ClearItemList(_weaponList);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			foreach(MmItemVehicleWeapon.Param itemVehicleWeapon in itemVehicleWeapons)
			{
				MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = itemVehicleWeapon.PublicName;
				menuCursorTarget3.transform.SetParent(_weaponList.transform);
				menuCursorTarget3.transform.localScale = Vector3.one;
				if(menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				menuCursorTarget3.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnFocusItem(_weaponList, cursor);
				});
				menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
				{
					// Adds one vehicle weapon with the same creation arguments as the "get all"
					// path.
					OnDecideVehicleWeapon(itemVehicleWeapon.Id);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Rebuilds _itemList with a "GetAllEngines" header and one row per engine in
		/// ItemVehicleEngines.
		/// </summary>
		private void RefreshItemList_VehicleEngine()
		{
			ClearItemList(_itemList);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = "GetAllEngines";
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().color = Color.green;
			menuCursorTarget3.transform.SetParent(_itemList.transform);
			menuCursorTarget3.transform.localScale = Vector3.one;
			menuCursorTarget2 = menuCursorTarget3;
			menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
			{
				OnDecideGetAllVehicleEngine();
			});
			menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach(MmItemVehicleEngine.Param itemVehicleEngine in Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.Values)
			{
				menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = itemVehicleEngine.PublicName;
				menuCursorTarget3.transform.SetParent(_itemList.transform);
				menuCursorTarget3.transform.localScale = Vector3.one;
				if(menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				menuCursorTarget3.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnFocusItem(_itemList, cursor);
				});
				menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnDecideVehicleEngine(itemVehicleEngine.Id);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Rebuilds _itemList with a "GetAllTraitChips" header and one row per trait chip.
		/// </summary>
		private void RefreshItemList_VehicleTraitChip()
		{
			ClearItemList(_itemList);
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = "GetAllTraitChips";
			menuCursorTarget3.transform.Find("Text").GetComponent<Text>().color = Color.green;
			menuCursorTarget3.transform.SetParent(_itemList.transform);
			menuCursorTarget3.transform.localScale = Vector3.one;
			menuCursorTarget2 = menuCursorTarget3;
			menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
			{
				OnDecideGetAllVehicleTraitChip();
			});
			menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
			{
				Singleton<MenuCursor>.Instance.MoveBack();
			});
			foreach(MmItemVehicleTraitChip.Param itemVehicleTraitChip in Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.Values)
			{
				menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = itemVehicleTraitChip.PublicName;
				menuCursorTarget3.transform.SetParent(_itemList.transform);
				menuCursorTarget3.transform.localScale = Vector3.one;
				if(menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				if(menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				menuCursorTarget3.OnFocus.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnFocusItem(_itemList, cursor);
				});
				menuCursorTarget3.OnDecide.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnDecideVehicleTraitChip(itemVehicleTraitChip.Id);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate (MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		/// <summary>
		/// Shared cancel for generated rows; MenuCursor.MoveBack returns to the list the cursor
		/// came from.
		/// </summary>
		public void OnCancelCommon()
		{
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		/// <summary>
		/// Focusing a type hides the sub-lists opened by the previous type. _weaponListPanel is
		/// left as it is.
		/// </summary>
		public void OnFocusType(MenuCursorTarget cursor)
		{
			_itemListPanel.SetActive(false);
			_humanWeaponTypeListPanel.SetActive(false);
			_vehicleWeaponTypeListPanel.SetActive(false);
			_currentItemType = cursor;
		}

		/// <summary>
		/// Adds one protector per master entry. Calling it again adds the whole set again, since
		/// nothing here checks what the inventory already holds.
		/// </summary>
		public void OnDecideGetAllHumanProtector()
		{
			foreach(MmItemHumanProtector.Param param in Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.Values)
			{
				Singleton<GameManager>.Instance.AddItemIntoInventory(ItemHumanProtectorEntity.Create(param.ItemId));
			}
		}

		public void OnDecideGetAllVehicleEngine()
		{
			foreach(MmItemVehicleEngine.Param param in Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.Values)
			{
				// Passes the same two extra arguments as OnDecideVehicleEngine, so single and bulk
				// engines are created alike.
				Singleton<GameManager>.Instance.AddItemIntoInventory(ItemVehicleEngineEntity.Create(param.ItemId, 0, 4));
			}
		}

		public void OnDecideGetAllVehicleTraitChip()
		{
			foreach(MmItemVehicleTraitChip.Param param in Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.Values)
			{
				Singleton<GameManager>.Instance.AddItemIntoInventory(ItemVehicleTraitChipEntity.Create(param.ItemId));
			}
		}

		/// <summary>
		/// Picks the list by the decided row's position among its siblings: 1 protectors, 2 other
		/// items, 4 engines, 5 trait chips. Any other index rebuilds nothing before the panel is
		/// shown and the cursor moves to its first child.
		/// </summary>
		public void OnDecideType(Transform cursor)
		{
			if(cursor.GetSiblingIndex() == 1)
			{
				RefreshItemList_HumanProtector();
			}
			else if(cursor.GetSiblingIndex() == 2)
			{
				RefreshItemList_HumanOther();
			}
			else if(cursor.GetSiblingIndex() == 4)
			{
				RefreshItemList_VehicleEngine();
			}
			else if(cursor.GetSiblingIndex() == 5)
			{
				RefreshItemList_VehicleTraitChip();
			}
			_itemListPanel.SetActive(true);
			// _itemList always has a header at child 0 after these refreshes, so GetChild(0) finds
			// a row.
			Singleton<MenuCursor>.Instance.MoveInto(_itemList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void OnDecideType_HumanWeapon()
		{
			// The type list is rebuilt on every decide, so changes to ItemHumanWeapons show up the
			// next time.
			RefreshHumanWeaponTypeList();
			_humanWeaponTypeListPanel.SetActive(true);
			Singleton<MenuCursor>.Instance.MoveInto(_humanWeaponTypeList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void OnDecideType_VehicleWeapon()
		{
			// Nothing here builds _vehicleWeaponTypeList; it uses the children it already holds,
			// and its rows call OnDecideVehicleWeaponType with an int.
			_vehicleWeaponTypeListPanel.SetActive(true);
			Singleton<MenuCursor>.Instance.MoveInto(_vehicleWeaponTypeList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Hooked to the OnFocus of generated weapon-type rows so that moving between types closes
		/// the weapon list.
		/// </summary>
		public void OnFocusWeaponType()
		{
			_weaponListPanel.SetActive(false);
		}

		public void OnDecideGetAllHumanWeapon()
		{
			foreach(MmItemHumanWeapon.Param param in Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.Values)
			{
				Singleton<GameManager>.Instance.AddItemIntoInventory(ItemHumanWeaponEntity.Create(param.ItemId));
			}
		}

		public void OnDecideGetAllVehicleWeapon()
		{
			foreach(MmItemVehicleWeapon.Param param in Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.Values)
			{
				Singleton<GameManager>.Instance.AddItemIntoInventory(ItemVehicleWeaponEntity.Create(param.ItemId, 0, 4));
			}
		}

		/// <summary>
		/// The query is deferred and runs inside RefreshItemList_HumanWeapon. motionId always comes
		/// from a group with at least one weapon, so the list gets at least one row and the
		/// GetChild(0) below finds it.
		/// </summary>
		public void OnDecideHumanWeaponType(string motionId)
		{
			IEnumerable<MmItemHumanWeapon.Param> itemHumanWeapons = from weapon in Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.Values
			where weapon.MotionId == motionId
			select weapon;
			RefreshItemList_HumanWeapon(itemHumanWeapons);
			_weaponListPanel.SetActive(true);
			Singleton<MenuCursor>.Instance.MoveInto(_weaponList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Compares the weapon's Type, cast to int, with the int passed in by the row.
		/// </summary>
		public void OnDecideVehicleWeaponType(int type)
		{
			IEnumerable<MmItemVehicleWeapon.Param> itemVehicleWeapons = from weapon in Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.Values
			where (int)weapon.Type == type
			select weapon;
			RefreshItemList_VehicleWeapon(itemVehicleWeapons);
			_weaponListPanel.SetActive(true);
			Singleton<MenuCursor>.Instance.MoveInto(_weaponList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Sets the list that Update pages through, then scrolls that list to the focused row's
		/// index.
		/// </summary>
		private void OnFocusItem(FollowSelectedNode list, MenuCursorTarget cursor)
		{
			_currentList = list;
			list.Scroll(cursor.transform.GetSiblingIndex());
		}

		private void OnDecideHumanWeapon(string itemId)
		{
			ItemHumanWeaponEntity item = ItemHumanWeaponEntity.Create(itemId);
			Singleton<GameManager>.Instance.AddItemIntoInventory(item);
		}

		private void OnDecideHumanProtector(string itemId)
		{
			ItemHumanProtectorEntity item = ItemHumanProtectorEntity.Create(itemId);
			Singleton<GameManager>.Instance.AddItemIntoInventory(item);
		}

		private void OnDecideHumanOther(string itemId)
		{
			ItemHumanOtherEntity item;
			// Prefix check with a trailing double underscore: for example, an id starting with
			// "HOID_IRON_SCRAP__" becomes an ItemScrapEntity, and anything else becomes an
			// ItemHumanOtherEntity. Assigning the result to item requires ItemScrapEntity to be
			// assignable to ItemHumanOtherEntity.
			if(itemId.StartsWith("HOID_IRON_SCRAP__") || itemId.StartsWith("HOID_HIGHTECH_SCRAP__"))
			{
				item = ItemScrapEntity.Create(itemId);
			}
			else
			{
				item = ItemHumanOtherEntity.Create(itemId);
			}
			Singleton<GameManager>.Instance.AddItemIntoInventory(item);
		}

		private void OnDecideVehicleWeapon(string itemId)
		{
			// Uses the same extra arguments as the bulk vehicle-weapon path.
			ItemVehicleWeaponEntity item = ItemVehicleWeaponEntity.Create(itemId, 0, 4);
			Singleton<GameManager>.Instance.AddItemIntoInventory(item);
		}

		private void OnDecideVehicleEngine(string itemId)
		{
			ItemVehicleEngineEntity item = ItemVehicleEngineEntity.Create(itemId, 0, 4);
			Singleton<GameManager>.Instance.AddItemIntoInventory(item);
		}

		private void OnDecideVehicleTraitChip(string itemId)
		{
			ItemVehicleTraitChipEntity item = ItemVehicleTraitChipEntity.Create(itemId);
			Singleton<GameManager>.Instance.AddItemIntoInventory(item);
		}

		/// <summary>
		/// Adds every other item except the scrap ones, and logs a warning each time it runs.
		/// </summary>
		public void OnDecideGetAllHumanItemOther()
		{
			Debug.LogWarning("OnDecideGetAllHumanItemOther");
			foreach(MmItemHumanOther.Param param in Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.Values)
			{
				// Uses a substring match without the trailing "__", so any id that contains either
				// scrap name anywhere is skipped; only single-row decides create scrap items.
				if(param.ItemId.IndexOf("HOID_IRON_SCRAP") == -1 && param.ItemId.IndexOf("HOID_HIGHTECH_SCRAP") == -1)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(ItemHumanOtherEntity.Create(param.ItemId));
				}
			}
		}
	}
}
