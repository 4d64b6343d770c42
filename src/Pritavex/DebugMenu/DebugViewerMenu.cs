/*
 * A debug menu that reassigns party members, vehicles, equipment and effect-viewer enemy spawners
 * through a chain of cursor-driven list panels. Each decide handler stores its choice in a
 * "_current…" field, rebuilds the next panel's list from GameManager or MasterManager data, shows
 * that panel and moves MenuCursor into it; cancel hides the panel and steps back out. Rebuilt
 * lists color each entry: red for the current assignment, gray for one held by someone else, which
 * gets no decide handler, and white for a free one. Later handlers read the fields set earlier, so
 * the panels must be entered in order, starting from Open.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.DebugMenu
{
	/// <summary>
	/// Singleton whose first child holds the whole menu UI; that child's active state is what Open,
	/// Close and Update use as the menu's open flag.
	/// </summary>
	public class DebugViewerMenu
		: Singleton<DebugViewerMenu>
	{
		#region インスペクタ設定項目

		/// <summary>
		/// Each panel object below is paired with a FollowSelectedNode list; the panel is shown or
		/// hidden, while the list's children are the MenuCursorTarget entries.
		/// </summary>
		[SerializeField] GameObject _configTargetPanel = null;

		[SerializeField] FollowSelectedNode _configTargetList = null;

		[SerializeField] GameObject _pcEntityPanel = null;

		[SerializeField] FollowSelectedNode _pcEntityList = null;

		[SerializeField] GameObject _pcFuncPanel = null;

		[SerializeField] FollowSelectedNode _pcFuncList = null;

		[SerializeField] GameObject _vehicleEntityPanel = null;

		[SerializeField] FollowSelectedNode _vehicleEntityList = null;

		[SerializeField] GameObject _vehicleEquipTypePanel = null;

		[SerializeField] FollowSelectedNode _vehicleEquipTypeList = null;

		[SerializeField] GameObject _vehicleWeaponTypePanel = null;

		[SerializeField] FollowSelectedNode _vehicleWeaponTypeList = null;

		[SerializeField] GameObject _vehicleWeaponPanel = null;

		[SerializeField] FollowSelectedNode _vehicleWeaponList = null;

		[SerializeField] GameObject _vehicleEnginePanel = null;

		[SerializeField] FollowSelectedNode _vehicleEngineList = null;

		[SerializeField] GameObject _vehicleTraitChipPanel = null;

		[SerializeField] FollowSelectedNode _vehicleTraitChipList = null;

		[SerializeField] GameObject _pcWeaponMotionPanel = null;

		[SerializeField] FollowSelectedNode _pcWeaponMotionList = null;

		[SerializeField] GameObject _pcWeaponPanel = null;

		[SerializeField] FollowSelectedNode _pcWeaponList = null;

		[SerializeField] GameObject _enemySpawnerPanel = null;

		[SerializeField] FollowSelectedNode _enemySpawnerList = null;

		[SerializeField] GameObject _enemyPanel = null;

		[SerializeField] FollowSelectedNode _enemyList = null;

		/// <summary>
		/// Template instantiated for every entry of a rebuilt list; it needs child objects named
		/// "Text" and "Image".
		/// </summary>
		[SerializeField] MenuCursorTarget _prefabItem = null;

		#endregion

		/// <summary>
		/// List that holds the focused entry, set by OnFocusCommon and used by Update for left and
		/// right jumps.
		/// </summary>
		FollowSelectedNode _currentList;

		/// <summary>
		/// Party slot chosen on the config target panel, read when the PC entity list is colored
		/// and when a member is placed into that slot.
		/// </summary>
		int _currentPcIndex;

		/// <summary>
		/// Entity id of the PC picked for the slot; later vehicle, weapon, experience and recovery
		/// handlers act on this entity.
		/// </summary>
		string _currentPcEntityId;

		string _currentVehicleEntityId;

		/// <summary>
		/// Mount slot of the current vehicle, used both to index Mounts and the chassis HallTypes.
		/// </summary>
		int _currentVehicleWeaponIndex;

		int _currentEngineIndex;

		int _currentTraitChipIndex;

		/// <summary>
		/// Weapon type chosen for the mount, used to filter the vehicle weapon list.
		/// </summary>
		MmItemVehicleWeapon.VehicleWeaponType _currentVehicleWeaponType;

		/// <summary>
		/// Weapon slot of the PC that OnDecidePcWeapon equips into.
		/// </summary>
		int _currentPcWeaponIndex;

		string _currentPcWeaponMotionId;

		/// <summary>
		/// Index into the effect viewer's EnemySpawners.
		/// </summary>
		int _currentEnemySpawner;

		/// <summary>
		/// Color of an untouched entry image, restored by ResetColor.
		/// </summary>
		Color _defaultColor;

		public void Open()
		{
			// Only the first Open reads the color from the first config entry's Image; later Opens
			// keep the stored value.
			if (_defaultColor == new Color(0.0f, 0.0f, 0.0f, 0.0f))
			{
				_defaultColor = _configTargetList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
			}

			// Shows only the root and the config target panel, so every deeper panel starts hidden
			// whatever state the last session left.
			transform.GetChild(0).gameObject.SetActive(true);

			_configTargetPanel.SetActive(true);

			_pcEntityPanel.SetActive(false);

			_pcFuncPanel.SetActive(false);

			_vehicleEntityPanel.SetActive(false);

			_vehicleEquipTypePanel.SetActive(false);

			_vehicleWeaponTypePanel.SetActive(false);

			_vehicleWeaponPanel.SetActive(false);

			_vehicleEnginePanel.SetActive(false);

			_vehicleTraitChipPanel.SetActive(false);

			_pcWeaponMotionPanel.SetActive(false);

			_pcWeaponPanel.SetActive(false);

			_enemySpawnerPanel.SetActive(false);

			_enemyPanel.SetActive(false);

			// Only the fixed, never rebuilt lists are reset; rebuilt lists get fresh entries from
			// the prefab anyway.
			ResetColor(_configTargetList);
			ResetColor(_pcFuncList);
			ResetColor(_vehicleEquipTypeList);
			ResetColor(_vehicleWeaponTypeList);
			ResetColor(_enemySpawnerList);

			// Starts the cursor on the first config target entry.
			MenuCursor.Instance.ResetCurrent(_configTargetList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void Close()
		{
			transform.GetChild(0).gameObject.SetActive(false);
		}

		void Update()
		{
			// The menu is closed while its root child is inactive; input is ignored then.
			if (!transform.GetChild(0).gameObject.activeSelf)
			{
				return;
			}

			// Left jumps 28 entries back, clamped to the first one. Worked example: from index 30
			// to 2; from index 10, -18 is not above 0, so child 0 is chosen.
			if (Input.GetButtonDown("Cursor Left"))
			{
				int siblingIndex = MenuCursor.Instance.Current.transform.GetSiblingIndex() - 28;

				if (siblingIndex > 0)
				{
					MenuCursor.Instance.Move(_currentList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
				}
				else
				{
					MenuCursor.Instance.Move(_currentList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
				}
			}

			// Right jumps 28 entries forward, clamped to the last one. Worked example with 50
			// entries (last index 49): from 10 to 38; from 30, 58 is not below 49, so child 49.
			if (Input.GetButtonDown("Cursor Right"))
			{
				int siblingIndex = MenuCursor.Instance.Current.transform.GetSiblingIndex() + 28;

				int lastIndex = _currentList.transform.childCount - 1;

				if (siblingIndex < lastIndex)
				{
					MenuCursor.Instance.Move(_currentList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
				}
				else
				{
					MenuCursor.Instance.Move(_currentList.transform.GetChild(lastIndex).GetComponent<MenuCursorTarget>());
				}
			}
		}

		/// <summary>
		/// Destroys every child from the end backwards; DestroyImmediate removes each child at
		/// once, so walking down keeps GetChild(i - 1) valid and leaves the list empty before new
		/// entries are added at index 0.
		/// </summary>
		void ClearItemList(FollowSelectedNode list)
		{
			for (int i = list.transform.childCount; i > 0; i--)
			{
				DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
			}
		}

		/// <summary>
		/// Every child must have an "Image" child, or Find returns null and GetComponent fails.
		/// </summary>
		void ResetColor(FollowSelectedNode list)
		{
			foreach (Transform child in list.transform)
			{
				Image image = child.Find("Image").GetComponent<Image>();

				image.color = _defaultColor;
			}
		}

		/// <summary>
		/// Rebuilding destroys the focused entry, so this remembers its position, steps the cursor
		/// back out, runs the rebuild and moves into the entry at the same index of the new list.
		/// The new list must have at least index + 1 entries.
		/// </summary>
		void RefreshAfterDecide(UnityAction refresh, FollowSelectedNode list)
		{
			int index = MenuCursor.Instance.Current.transform.GetSiblingIndex();

			MenuCursor.Instance.MoveBack();

			refresh();

			MenuCursor.Instance.MoveInto(list.transform.GetChild(index).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Lists every human entity; red marks the member already in _currentPcIndex's slot, gray a
		/// member in another slot, white one outside the party.
		/// </summary>
		void RefreshPcEntityList()
		{
			ClearItemList(_pcEntityList);

			HumanEntity[] pcEntities = GameManager.Instance.GetAllHumanEntities(false);

			GameManager.Instance.GetAllPartyMembers(true);

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (HumanEntity pcEntity in pcEntities)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.SetParent(_pcEntityList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				text.text = pcEntity.MasterData.PublicName;

				// Party membership is checked first; GetPartyIndex is only asked for members.
				if (GameManager.Instance.GetAllPartyMembers(true).Contains(pcEntity))
				{
					if (GameManager.Instance.GetPartyIndex(pcEntity.EntityId) == _currentPcIndex)
					{
						text.color = Color.red;
					}
					else
					{
						text.color = Color.gray;
					}
				}
				else
				{
					text.color = Color.white;
				}

				// The shared pattern of every rebuilt list: entries are linked Up and Down in
				// creation order, and after the loop the last and first are joined so the cursor
				// wraps around.
				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				// Gray entries get focus and cancel handlers but no decide handler, so choosing
				// them does nothing.
				if (text.color != Color.gray)
				{
					// The lambda captures the foreach variable; each iteration has its own copy in
					// C# 5 and later, so each entry keeps its own entity id.
					item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecidePcEntity(pcEntity.EntityId); });
				}

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_pcEntityPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// Lists every vehicle entity; red marks one driven by the current PC, gray one driven by
		/// someone else, white one without a driver.
		/// </summary>
		void RefreshVehicleEntityList()
		{
			ClearItemList(_vehicleEntityList);

			VehicleEntity[] vehicleEntities = GameManager.Instance.GetAllVehicleEntities(false);

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (VehicleEntity vehicleEntity in vehicleEntities)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.SetParent(_vehicleEntityList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				text.text = vehicleEntity.MasterData.PublicName;

				HumanEntity driver = vehicleEntity.GetDriver();

				if (driver != null)
				{
					if (driver == GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false))
					{
						text.color = Color.red;
					}
					else
					{
						text.color = Color.gray;
					}
				}
				else
				{
					text.color = Color.white;
				}

				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				if (text.color != Color.gray)
				{
					item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecideVehicleEntity(vehicleEntity.EntityId); });
				}

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_vehicleEntityPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// One entry per distinct MotionId among all master human weapons, skipping motions of
		/// which the inventory holds no weapon.
		/// </summary>
		void RefreshPcWeaponMotionList()
		{
			ClearItemList(_pcWeaponMotionList);

			var humanWeaponTypes = from item in MasterManager.Instance.ItemHumanWeapons.Dict.Values group item by item.MotionId into item select new { MotionId = item.Key };

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (var humanWeaponType in humanWeaponTypes)
			{
				// Count() == 0 drops a motion when no inventory weapon shares its MotionId.
				if (GameManager.Instance.GetInventoryItems<ItemHumanWeaponEntity>().Cast<ItemHumanWeaponEntity>().Where(weapon => weapon.MasterData.MotionId == humanWeaponType.MotionId).Count() == 0)
				{
					continue;
				}

				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.Find("Text").GetComponent<Text>().text = humanWeaponType.MotionId;

				item.transform.SetParent(_pcWeaponMotionList.transform);

				item.transform.localScale = Vector3.one;

				if (first == null)
				{
					first = item;
				}

				if(last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecidePcWeaponType(humanWeaponType.MotionId); });

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_pcWeaponMotionPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// Lists inventory weapons of the chosen motion; red marks those owned by the current PC,
		/// gray those owned by another, white unowned ones.
		/// </summary>
		void RefreshPcWeaponList()
		{
			ClearItemList(_pcWeaponList);

			IEnumerable<ItemHumanWeaponEntity> weapons = GameManager.Instance.GetInventoryItems<ItemHumanWeaponEntity>().Cast<ItemHumanWeaponEntity>().Where(weapon => weapon.MasterData.MotionId == _currentPcWeaponMotionId);

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (ItemHumanWeaponEntity humanWeaponEntity in weapons)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.SetParent(_pcWeaponList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				text.text = humanWeaponEntity.MasterData.PublicName;

				// Looked up once per entry; the result is the same for every entry of the list.
				HumanEntity pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false);

				if (humanWeaponEntity.GetOwner() == null)
				{
					text.color = Color.white;
				}
				else if (humanWeaponEntity.GetOwner() == pcEntity)
				{
					text.color = Color.red;
				}
				else if (humanWeaponEntity.GetOwner() != pcEntity)
				{
					text.color = Color.gray;
				}

				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				if (text.color != Color.gray)
				{
					item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecidePcWeapon(humanWeaponEntity.EntityId); });
				}

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_pcWeaponPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// Recolors the fixed entries of the weapon type list in place instead of rebuilding them.
		/// Each child's name picks the type it stands for, and the chassis's first mount record
		/// gives, per mount slot, which types it allows.
		/// </summary>
		void RefreshVehicleWeaponTypeList()
		{
			VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false);

			VehicleMountEntity vehicleMount = vehicleEntity.Mounts[_currentVehicleWeaponIndex];

			foreach (Transform child in _vehicleWeaponTypeList.transform)
			{
				MmItemVehicleWeapon.VehicleWeaponType vehicleWeaponType = MmItemVehicleWeapon.VehicleWeaponType.NONE;

				if (child.name == "Cannon")
				{
					vehicleWeaponType = MmItemVehicleWeapon.VehicleWeaponType.CANNON;
				}
				else if (child.name == "MachineGun")
				{
					vehicleWeaponType = MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN;
				}
				else if (child.name == "SE")
				{
					vehicleWeaponType = MmItemVehicleWeapon.VehicleWeaponType.SE;
				}

				Text text = child.transform.Find("Text").GetComponent<Text>();

				MmChassisMount.VehicleWeaponAble vehicleWeaponAble = MasterManager.Instance.ChassisMounts.Find(vehicleEntity.ChassisId).MountRecords[0].HallTypes[_currentVehicleWeaponIndex];

				// The mount's current type is red even if the chassis marks it DISABLE, since this
				// test runs first.
				if (vehicleMount.Type == vehicleWeaponType)
				{
					text.color = Color.red;
				}
				else if (vehicleWeaponType == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
				{
					if (vehicleWeaponAble.Cannon == MmChassisMount.HallType.DISABLE)
					{
						text.color = Color.gray;
					}
					else
					{
						text.color = Color.white;
					}
				}
				else if (vehicleWeaponType == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
				{
					if (vehicleWeaponAble.MachineGun == MmChassisMount.HallType.DISABLE)
					{
						text.color = Color.gray;
					}
					else
					{
						text.color = Color.white;
					}
				}
				else if (vehicleWeaponType == MmItemVehicleWeapon.VehicleWeaponType.SE)
				{
					if (vehicleWeaponAble.Se == MmChassisMount.HallType.DISABLE)
					{
						text.color = Color.gray;
					}
					else
					{
						text.color = Color.white;
					}
				}
			}
		}

		/// <summary>
		/// Lists inventory vehicle weapons of the chosen type, colored by owner against the current
		/// vehicle as in the other equipment lists.
		/// </summary>
		void RefreshVehicleWeaponList()
		{
			ClearItemList(_vehicleWeaponList);

			IEnumerable<ItemVehicleWeaponEntity> weapons = GameManager.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>().Where(weapon => weapon.MasterData.Type == _currentVehicleWeaponType);

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (ItemVehicleWeaponEntity vehicleWeaponEntity in weapons)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.SetParent(_vehicleWeaponList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				text.text = vehicleWeaponEntity.MasterData.PublicName;

				VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false);

				if (vehicleWeaponEntity.GetOwner() == null)
				{
					text.color = Color.white;
				}
				else if (vehicleWeaponEntity.GetOwner() == vehicleEntity)
				{
					text.color = Color.red;
				}
				else if (vehicleWeaponEntity.GetOwner() != vehicleEntity)
				{
					text.color = Color.gray;
				}

				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				if (text.color != Color.gray)
				{
					item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecideVehicleWeapon(vehicleWeaponEntity.EntityId); });
				}

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_vehicleWeaponPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// Lists every engine in the inventory; ownership colors are checked against the current
		/// vehicle.
		/// </summary>
		void RefreshVehicleEngineList()
		{
			ClearItemList(_vehicleEngineList);

			IEnumerable<ItemVehicleEngineEntity> engines = GameManager.Instance.GetInventoryItems<ItemVehicleEngineEntity>().Cast<ItemVehicleEngineEntity>();

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (ItemVehicleEngineEntity vehicleEngineEntity in engines)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.SetParent(_vehicleEngineList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				text.text = vehicleEngineEntity.MasterData.PublicName;

				VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false);

				if (vehicleEngineEntity.GetOwner() == null)
				{
					text.color = Color.white;
				}
				else if (vehicleEngineEntity.GetOwner() == vehicleEntity)
				{
					text.color = Color.red;
				}
				else if (vehicleEngineEntity.GetOwner() != vehicleEntity)
				{
					text.color = Color.gray;
				}

				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				if (text.color != Color.gray)
				{
					item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecideVehicleEngine(vehicleEngineEntity.EntityId); });
				}

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_vehicleEnginePanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// Lists every trait chip in the inventory; ownership colors are checked against the
		/// current vehicle.
		/// </summary>
		void RefreshVehicleTraitChipList()
		{
			ClearItemList(_vehicleTraitChipList);

			IEnumerable<ItemVehicleTraitChipEntity> traitChips = GameManager.Instance.GetInventoryItems<ItemVehicleTraitChipEntity>().Cast<ItemVehicleTraitChipEntity>();

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (ItemVehicleTraitChipEntity vehicleTraitChipEntity in traitChips)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.SetParent(_vehicleTraitChipList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				text.text = vehicleTraitChipEntity.MasterData.PublicName;

				VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false);

				if (vehicleTraitChipEntity.GetOwner() == null)
				{
					text.color = Color.white;
				}
				else if (vehicleTraitChipEntity.GetOwner() == vehicleEntity)
				{
					text.color = Color.red;
				}
				else if (vehicleTraitChipEntity.GetOwner() != vehicleEntity)
				{
					text.color = Color.gray;
				}

				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				if (text.color != Color.gray)
				{
					item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecideVehicleTraitChip(vehicleTraitChipEntity.EntityId); });
				}

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_vehicleTraitChipPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		/// <summary>
		/// Lists every master enemy as "id name"; red marks the enemy the chosen spawner currently
		/// uses.
		/// </summary>
		void RefreshEnemyList()
		{
			ClearItemList(_enemyList);

			IEnumerable<MmEnemy.Param> enemies = MasterManager.Instance.Enemies.Dict.Values;

			MenuCursorTarget first = null;

			MenuCursorTarget last = null;

			foreach (MmEnemy.Param enemy in enemies)
			{
				MenuCursorTarget item = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

				item.transform.Find("Text").GetComponent<Text>().text = enemy.EnemyId + " " + enemy.Name;

				item.transform.SetParent(_enemyList.transform);

				item.transform.localScale = Vector3.one;

				Text text = item.transform.Find("Text").GetComponent<Text>();

				// The cast requires the field controller to be a DebugEffectViewer;
				// OnDecideConfigTarget_Enemy only opens this path in the "EffectViewer" scene.
				if (((DebugEffectViewer)FieldController.Instance).EnemySpawners[_currentEnemySpawner].EnemyId == enemy.EnemyId)
				{
					text.color = Color.red;
				}
				else
				{
					text.color = Color.white;
				}

				if (first == null)
				{
					first = item;
				}

				if (last != null)
				{
					item.Up = last;

					last.Down = item;
				}

				last = item;

				item.OnFocus.AddListener((MenuCursorTarget cursor) => { OnFocusCommon(cursor); });

				item.OnDecide.AddListener((MenuCursorTarget cursor) => { OnDecideEnemy(enemy.EnemyId); });

				item.OnCancel.AddListener((MenuCursorTarget cursor) => { OnCancelCommon(_enemyPanel); });
			}

			last.Down = first;

			first.Up = last;
		}

		public void OnFocusCommon(MenuCursorTarget cursor)
		{
			// Takes the list from the entry's parent, so Update's left and right jumps work in
			// whichever list has focus.
			_currentList = cursor.transform.parent.GetComponent<FollowSelectedNode>();

			_currentList.Scroll(cursor.transform.GetSiblingIndex());
		}

		public void OnCancelCommon(GameObject hidePanel)
		{
			hidePanel.SetActive(false);

			MenuCursor.Instance.MoveBack();
		}

		/// <summary>
		/// Public decide handlers take their argument from the caller; this one stores the party
		/// slot and opens the PC entity list with the cursor on its first entry.
		/// </summary>
		public void OnDecideConfigTarget_Pc(int pcIndex)
		{
			_currentPcIndex = pcIndex;

			RefreshPcEntityList();

			_pcEntityPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_pcEntityList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void OnDecideConfigTarget_Enemy()
		{
			// The enemy path only opens in the "EffectViewer" scene; elsewhere the decide does
			// nothing.
			if (MapJumpManager.Instance.CurrentSceneName != "EffectViewer")
			{
				return;
			}

			_enemySpawnerPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_enemySpawnerList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Puts the chosen PC into _currentPcIndex's slot and then opens the function panel. The
		/// default spawn position is the leader's last position offset 2 units on x per slot, e.g.
		/// slot 2 gives +4.
		/// </summary>
		void OnDecidePcEntity(string pcEntityId)
		{
			_currentPcEntityId = pcEntityId;

			IReadOnlyList<HumanEntity> partyMembers = GameManager.Instance.GetAllPartyMembers(true);

			HumanEntity beforePcEntity = GameManager.Instance.GetPartyMenber(_currentPcIndex);

			Vector3 position = GameManager.Instance.GetLeaderHumanEntity(false).LastPosition + new Vector3(_currentPcIndex * 2, 0, 0);

			// Nothing changes in the party when the slot already holds this entity; the list is
			// still refreshed and the function panel opened.
			if (beforePcEntity?.EntityId != _currentPcEntityId)
			{
				// With a single member in slot 0, the new member is added before slot 0 is left,
				// so the party has two members when the removal happens; the new member takes the
				// old one's world position.
				if (partyMembers.Count == 1 && _currentPcIndex == 0)
				{
					GameManager.Instance.AddPartyMember(_currentPcEntityId);

					position = GameManager.Instance.FindHumanGameObject(beforePcEntity).transform.position;

					GameManager.Instance.LeavePartyMember(0);
				}
				else
				{
					// When the slot is filled, its member leaves and hands over its world
					// position; a slot past the end keeps the offset position.
					if (_currentPcIndex < partyMembers.Count)
					{
						position = GameManager.Instance.FindHumanGameObject(beforePcEntity).transform.position;

						GameManager.Instance.LeavePartyMember(_currentPcIndex);
					}

					GameManager.Instance.AddPartyMember(_currentPcEntityId);

					IReadOnlyList<HumanEntity> partyMembersAfter = GameManager.Instance.GetAllPartyMembers(true);

					// Swaps the last member down one place at a time until it reaches the slot.
					// Worked example: three members after the add and slot 1 gives one swap of 2
					// with 1; slot 2 of three members gives none.
					for (int i = partyMembersAfter.Count - 1; i > _currentPcIndex; i--)
					{
						GameManager.Instance.SwapPartyMember(i, i - 1);
					}
				}

				// The new member takes the current scene, the chosen position and the leader's
				// rotation before relocation runs.
				HumanEntity newPcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false);
				newPcEntity.LastSceneName = MapJumpManager.Instance.CurrentSceneName;
				newPcEntity.LastPosition = position;
				newPcEntity.LastRotation = GameManager.Instance.GetLeaderHumanEntity(false).LastRotation;

				// Relocation runs as a coroutine; the leader update and camera reset wait for its
				// callback.
				StartCoroutine(GameManager.Instance.RelocatePartyMembers(
					() =>
					{
						GameManager.Instance.AutoUpdateLeader();
						FieldController.Instance.ResetToDefaultCamera();
					}));
			}

			RefreshAfterDecide(RefreshPcEntityList, _pcEntityList);

			_pcFuncPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_pcFuncList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Opens the vehicle list for the current PC.
		/// </summary>
		public void OnDecidePcFunc_Vehicle()
		{
			RefreshVehicleEntityList();

			_vehicleEntityPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_vehicleEntityList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Stores which weapon slot of the PC to fill, then opens the motion list.
		/// </summary>
		public void OnDecidePcFunc_Weapon(int pcWeaponIndex)
		{
			_currentPcWeaponIndex = pcWeaponIndex;

			RefreshPcWeaponMotionList();

			_pcWeaponMotionPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_pcWeaponMotionList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Adds the given amount of experience to the current PC.
		/// </summary>
		public void OnDecidePcFunc_Exp(int exp)
		{
			GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false).AddExp(exp);
		}

		/// <summary>
		/// Sets HP to its maximum and resets the remaining use count of each learned skill; a null
		/// skill list is skipped.
		/// </summary>
		public void OnDecidePcFunc_Recover()
		{
			HumanEntity humanEntity = GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false);

			humanEntity.Hp = humanEntity.HpMax;

			IReadOnlyList<SkillEntity> skillEntities = humanEntity.GetAllLearnedSkills();

			if (skillEntities != null)
			{
				foreach (SkillEntity skillEntity in skillEntities)
				{
					skillEntity.ResetRemainningCount();
				}
			}
		}

		/// <summary>
		/// Seats the current PC in the chosen vehicle, stepping out of any other vehicle first. The
		/// vehicle is given the PC's scene, position and rotation, then scene behaviors are
		/// relocated.
		/// </summary>
		void OnDecideVehicleEntity(string vehicleEntityId)
		{
			HumanEntity humanEntity = GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false);

			VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(vehicleEntityId, false);

			if (humanEntity.GetVehicle() != vehicleEntity)
			{
				if (humanEntity.GetVehicle() != null)
				{
					humanEntity.OutVehicle();
				}

				humanEntity.IntoVehicle(vehicleEntity.EntityId, true);

				humanEntity.GetLastVehicle().LastSceneName = humanEntity.LastSceneName;

				humanEntity.GetLastVehicle().LastPosition = humanEntity.LastPosition;

				humanEntity.GetLastVehicle().LastRotation = humanEntity.LastRotation;

				FieldController.Instance.RelocateSceneBehaviors();
			}

			// RefreshVehicleEntityList colors by _currentPcEntityId, so setting
			// _currentVehicleEntityId after the refresh does not change the rebuilt list.
			RefreshAfterDecide(RefreshVehicleEntityList, _vehicleEntityList);

			_currentVehicleEntityId = vehicleEntityId;

			_vehicleEquipTypePanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_vehicleEquipTypeList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Stores the mount slot, recolors the weapon type list for it and enters that list.
		/// </summary>
		public void OnDecideVehicleEquipType_Weapon(int vehicleWeaponIndex)
		{
			_currentVehicleWeaponIndex = vehicleWeaponIndex;

			RefreshVehicleWeaponTypeList();

			_vehicleWeaponTypePanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_vehicleWeaponTypeList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Stores the engine slot and opens the engine list.
		/// </summary>
		public void OnDecideVehicleEquipType_Engine(int engineIndex)
		{
			_currentEngineIndex = engineIndex;

			RefreshVehicleEngineList();

			_vehicleEnginePanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_vehicleEngineList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Stores the trait chip slot and opens the trait chip list.
		/// </summary>
		public void OnDecideVehicleEquipType_TraitChip(int traitChipIndex)
		{
			_currentTraitChipIndex = traitChipIndex;

			RefreshVehicleTraitChipList();

			_vehicleTraitChipPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_vehicleTraitChipList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Stores the motion and opens the list of inventory weapons using it.
		/// </summary>
		public void OnDecidePcWeaponType(string pcWeaponMotionId)
		{
			_currentPcWeaponMotionId = pcWeaponMotionId;

			RefreshPcWeaponList();

			_pcWeaponPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_pcWeaponList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// The weapon type list is recolored rather than rebuilt, so a disabled type is rejected
		/// here by its gray text color.
		/// </summary>
		public void OnDecideVehicleWeaponType(int vehicleWeaponType)
		{
			if(MenuCursor.Instance.Current.transform.Find("Text").GetComponent<Text>().color == Color.gray)
			{
				return;
			}

			// The int argument is cast directly to the enum, so it must match one of the
			// VehicleWeaponType values.
			_currentVehicleWeaponType = (MmItemVehicleWeapon.VehicleWeaponType)vehicleWeaponType;

			// The mount changes type before the lists are refreshed, so the chosen type shows red
			// and the weapon list filters by it.
			GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false).Mounts[_currentVehicleWeaponIndex].ChangeMountType(_currentVehicleWeaponType);
		
			RefreshAfterDecide(RefreshVehicleWeaponTypeList, _vehicleWeaponTypeList);

			RefreshVehicleWeaponList();

			_vehicleWeaponPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_vehicleWeaponList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Equips the weapon into the stored slot of the current PC and rebuilds the list so the
		/// colors show the new owner.
		/// </summary>
		public void OnDecidePcWeapon(string humanWeaponEntityId)
		{
			GameManager.Instance.GetHumanEntity(_currentPcEntityId, true, false).EquipWeapon(_currentPcWeaponIndex, humanWeaponEntityId);

			RefreshAfterDecide(RefreshPcWeaponList, _pcWeaponList);
		}

		/// <summary>
		/// Equips the weapon on the current vehicle's mount and, if the vehicle has a game object,
		/// rebuilds its weapon behaviors on the "Characters" layer.
		/// </summary>
		public void OnDecideVehicleWeapon(string vehicleWeaponEntityId)
		{
			VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false);

			vehicleEntity.EquipWeapon(vehicleWeaponEntityId, _currentVehicleWeaponIndex);

			// An ArgumentException from the lookup or replacement is caught and dropped; in that
			// case, as when no vehicle object exists, the weapon list is not rebuilt.
			try
			{
				VehicleBrain vehicleBrain = GameManager.Instance.FindVehicleGameObject(vehicleEntity);

				if (vehicleBrain != null)
				{
					// The weapon list is rebuilt from this callback, once the behaviors have been
					// replaced.
					vehicleBrain.GetComponent<VehicleBehavior>().ReplaceAllWeaponBehavior(
						vehicleEntity, () => RefreshAfterDecide(RefreshVehicleWeaponList, _vehicleWeaponList), LayerMask.NameToLayer("Characters"));
				}
			}
			catch (System.ArgumentException)
			{
			}
		}

		/// <summary>
		/// Equips the engine into the stored slot of the current vehicle and rebuilds the list.
		/// </summary>
		public void OnDecideVehicleEngine(string vehicleEngineEntityId)
		{
			GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false).EquipEngine(vehicleEngineEntityId, _currentEngineIndex);

			RefreshAfterDecide(RefreshVehicleEngineList, _vehicleEngineList);
		}

		/// <summary>
		/// Equips the trait chip into the stored slot of the current vehicle and rebuilds the list.
		/// </summary>
		public void OnDecideVehicleTraitChip(string vehicleTraitChipEntityId)
		{
			GameManager.Instance.GetVehicleEntity(_currentVehicleEntityId, false).EquipTraitChip(vehicleTraitChipEntityId, _currentTraitChipIndex);

			RefreshAfterDecide(RefreshVehicleTraitChipList, _vehicleTraitChipList);
		}

		/// <summary>
		/// Stores the spawner index and opens the enemy list with that spawner's enemy in red.
		/// </summary>
		public void OnDecideEnemySpawner(int enemySpawner)
		{
			_currentEnemySpawner = enemySpawner;

			RefreshEnemyList();

			_enemyPanel.SetActive(true);

			MenuCursor.Instance.MoveInto(_enemyList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		/// <summary>
		/// Gives the spawner the new enemy id and spawns it at once; the list is rebuilt afterward
		/// so the red mark moves to the chosen enemy.
		/// </summary>
		public void OnDecideEnemy(string enemyId)
		{
			DebugEnemySpawner spawner = ((DebugEffectViewer)FieldController.Instance).EnemySpawners[_currentEnemySpawner];

			spawner.EnemyId = enemyId;

			spawner.SpawnEnemies();

			RefreshAfterDecide(RefreshEnemyList, _enemyList);
		}
	}
}
