/*
 * Models a vehicle built from a chassis master record, with five weapon mounts, five trait-chip
 * sockets and two engine slots, and derives its weight, engine capacity, SP, defence and
 * resistances from what is equipped. Create builds the slots, fills them from the chassis defaults
 * and registers the vehicle with the game manager as either obtained or temporary. Equipment is
 * resolved by entity id, through the game manager for an owned vehicle or from the vehicle's own
 * initial-equipment list otherwise. Weight and capacity values are cached behind dirty flags that
 * SetDirty raises again after equipment, mount-type, socket-state, reinforce-step or damage-level
 * changes. Damage, repair and dirt are spread across the vehicle and its equipped engines and
 * weapons.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.Character
{
	[Serializable]
	public class VehicleEntity : ItemEntityBase, ICharacterEntity, HumanEntity.IHumanDrivable, Item.BrokenVehiclePartUtils.IBrokenVhiclePart, IColorable, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Slot counts used to size the engine, mount and socket arrays in Create; the master
		/// default arrays BaseEngine, BaseWeapon and BaseTraitChip are indexed up to these same
		/// counts.
		/// </summary>
		public const int ENGINE_ARRAY_LENGTH = 2;
		public const int MOUNT_ARRAY_LENGTH = 5;
		public const int SOCKET_ARRAY_LENGTH = 5;

		[SerializeField] private int _sp = 0;
		[SerializeField] private int _damagedLevel = 0;
		[SerializeField] protected int _reinforceStep = 0;
		[SerializeField] private float _dirt = 0f;
		[SerializeField] private string _lastSceneName = null;
		[SerializeField] private Vector3 _lastPosition = Vector3.zero;
		[SerializeField] private Vector3 _lastRotation = Vector3.zero;
		[SerializeField] private VehicleMountEntity[] _mounts = null;
		[SerializeField] private VehicleSocketEntity[] _sockets = null;
		/// <summary>
		/// Engines are stored as entity ids rather than entities; a null or empty entry is an empty
		/// slot, and the engine object is looked up through GetEquipment on each use.
		/// </summary>
		[SerializeField] private string[] _engines = null;
		/// <summary>
		/// Holds the driver's entity id; null or empty means no driver.
		/// </summary>
		[SerializeField] private string _driver = null;
		[SerializeField] private string _customName = null;
		[SerializeField] private int _colorIndex = 0;
		[SerializeField] private bool _camouflagePaint = false;
		/// <summary>
		/// Non-null only for a vehicle created without obtaining it, holding the equipment Create
		/// made for it; because it is not serialized, a deserialized vehicle always has it null and
		/// so counts as owned.
		/// </summary>
		[NonSerialized] private List<ItemEntityBase> _initialEquipments = null;

		/// <summary>
		/// Each cached value is recomputed only while its dirty flag is set; the getters clear the
		/// flag after computing and SetDirty raises all three together.
		/// </summary>
		[NonSerialized] private bool _dirtyChassisWeight = true;
		[NonSerialized] private float _cacheChassisWeight = float.NaN;
		[NonSerialized] private bool _dirtyTotalWeight = true;
		[NonSerialized] private float _cacheTotalWeight = float.NaN;
		[NonSerialized] private bool _dirtyEngineLoadCapability = true;
		[NonSerialized] private float _cacheEnginesOutputCapacity = float.NaN;

		/// <summary>
		/// Reused result lists for GetAllEngines and GetAllTraitChip, so each call overwrites what
		/// the previous call returned; copy the list before calling again while still using it.
		/// </summary>
		[NonSerialized] private List<ItemVehicleEngineEntity> _tmpGetAllEnginesBuff = new List<ItemVehicleEngineEntity>(ENGINE_ARRAY_LENGTH);
	    private List<ItemVehicleTraitChipEntity> _tmpGetAllTraitChipBuffer = new List<ItemVehicleTraitChipEntity>(SOCKET_ARRAY_LENGTH);

		public new Master.MmChassis.Param MasterData { get { return (Master.MmChassis.Param)base.MasterData; } }
		protected override void SetMasterData(out Master.IItemMaster master)
		{
			master = Core.Singleton<Core.MasterManager>.Instance.Chassises.Find(_itemId);
		}

		public string VehicleName
		{
			// An empty or null custom name falls back to the chassis' public name, so assigning ""
			// restores the default display name.
			get { return string.IsNullOrEmpty(_customName) ? MasterData.PublicName : _customName; }
			set { _customName = value; }
		}

		public string DefineId { get { return ChassisId; } }
		public string ChassisId { get { return _itemId; } }
		public IReadOnlyList<VehicleMountEntity> Mounts { get { return _mounts; } }
		public IReadOnlyList<VehicleSocketEntity> Sockets { get { return _sockets; } }

		public int Sp { get { return _sp; } set { _sp = value; } }

		public float Dirt { get { return _dirt; } }
		public int ReinforceStep { get { return _reinforceStep; } }


		public int ColorIndex { get { return _colorIndex; } set { _colorIndex = value; } }
		public bool CamouflagePaint { get { return _camouflagePaint; } set { _camouflagePaint = value; } }

		public string LastSceneName { get { return _lastSceneName; } set { _lastSceneName = value; } }
		public Vector3 LastPosition { get { return _lastPosition; } set { _lastPosition = value; } }
		public Vector3 LastRotation { get { return _lastRotation; } set { _lastRotation = value; } }

		public int DamagedLevel
		{
			get { return _damagedLevel; }
			private set
			{
				// While the event script engine is in exclusive mode the assignment is dropped
				// entirely, so damage and repair through this property have no effect during that
				// time.
				if (!Core.Singleton<ScriptEngine.EventScriptEngine>.Instance.IsInExclusiveMode)
				{
					if (_damagedLevel != value)
					{
						OnChangeDamageLevel();
					}
					_damagedLevel = value;
				}
			}
		}

		/// <summary>
		/// A vehicle counts as owned once it has no initial-equipment list, which happens either at
		/// creation with obtain true or after ObtainInitialEquipments.
		/// </summary>
		public bool IsOwned { get { return _initialEquipments == null; } }

		/// <summary>
		/// Resolves an equipment entity id for this vehicle: owned vehicles use the supplied
		/// game-manager lookup, while unowned ones search only their initial-equipment list, since
		/// those items are not in the inventory. Null or empty ids give null.
		/// </summary>
		private T GetEquipment<T>(string entityId, Func<string, T> ownedFunc) where T : ItemEntityBase
		{
			if (string.IsNullOrEmpty(entityId)) { return null; }

			T item;
			if (IsOwned)
			{
				item = ownedFunc(entityId);
			}
			else
			{
				item = null;
				// The loop does not stop at the first hit, so if several entries share the id the
				// last one is returned; no match leaves the result null.
				for (int i = 0; i < _initialEquipments.Count; i++)
				{
					if (_initialEquipments[i].EntityId == entityId)
					{
						item = (T)_initialEquipments[i];
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Construction goes through Create, which fills the slot arrays that the rest of the class
		/// indexes without null checks.
		/// </summary>
		private VehicleEntity() { }

		/// <summary>
		/// Builds a vehicle from chassis master data; with obtain true its default parts go into
		/// the inventory and the vehicle is registered as obtained, otherwise the parts stay in the
		/// initial-equipment list and the vehicle is registered as temporary.
		/// </summary>
		public static VehicleEntity Create(string entityId, string chassisId, bool obtain)
		{
			VehicleEntity entity = new VehicleEntity();
			entity._entityId = entityId;
			entity._itemId = chassisId;
			entity._colorIndex = entity.MasterData.DefaultColor;
			entity._damagedLevel = 0;
			entity._customName = "";

			entity._engines = new string[ENGINE_ARRAY_LENGTH];
			entity._mounts = new VehicleMountEntity[MOUNT_ARRAY_LENGTH];
			entity._sockets = new VehicleSocketEntity[SOCKET_ARRAY_LENGTH];
			// Setting this list before any equip call matters because GetEquipment and IsOwned
			// branch on it during the rest of Create.
			entity._initialEquipments = (obtain ? null : new List<ItemEntityBase>());

			Master.MmChassisMount.Param chassisMount = Core.Singleton<Core.MasterManager>.Instance.ChassisMounts.Find(chassisId);

			//Mount
			for (int i = 0; i < MOUNT_ARRAY_LENGTH; ++i)
			{
				entity._mounts[i] = new VehicleMountEntity();
				// The listener is attached before ChangeMountType so that setting the default type
				// already marks the cached values dirty.
				entity._mounts[i].OnChangeMountType.AddListener(entity.OnChangeMountType);
				entity._mounts[i].ChangeMountType(chassisMount.GetMountDefault(0, i));
			}
			//Socket
			for (int i = 0; i < SOCKET_ARRAY_LENGTH; ++i)
			{
				entity._sockets[i] = new VehicleSocketEntity();
				entity._sockets[i].OnChangeSocketState.AddListener(entity.OnChangeSocketState);
				// Opens sockets from index 0 up to the chassis' default trait-chip count in mount
				// record 0; for example a count of 3 opens sockets 0 to 2 and leaves 3 and 4
				// closed.
				entity._sockets[i].ChangeSocketState(i < chassisMount.MountRecords[0].TraitChips);
			}
			//TraitChip
			for (int i = 0; i < SOCKET_ARRAY_LENGTH; ++i)
			{
				// Trait chips are equipped before engines because EquipEngine throws for slot 1
				// unless a chip of process type W_ENGINE is already socketed.
				if (!string.IsNullOrEmpty(entity.MasterData.BaseTraitChip[i]))
				{
					ItemVehicleTraitChipEntity traitChip = ItemVehicleTraitChipEntity.Create(entity.MasterData.BaseTraitChip[i]);
					// The socket's chip is set here and again inside EquipTraitChip; for unowned
					// vehicles the chip is also recorded as the socket's NotOwned item until
					// ObtainInitialEquipments clears it.
					if (obtain) { Core.Singleton<Core.GameManager>.Instance.AddItemIntoInventory(traitChip); entity.Sockets[i].SetTraitChip(traitChip); }
					else { entity._initialEquipments.Add(traitChip); entity.Sockets[i].NotOwned = traitChip; }
					entity.EquipTraitChip(traitChip, i);
				}
			}
			//Engines
			for (int i = 0; i < ENGINE_ARRAY_LENGTH; ++i)
			{
				if (!string.IsNullOrEmpty(entity.MasterData.BaseEngine[i]))
				{
					ItemVehicleEngineEntity engine = ItemVehicleEngineEntity.Create(entity.MasterData.BaseEngine[i], 0, 4);
					if (obtain) { Core.Singleton<Core.GameManager>.Instance.AddItemIntoInventory(engine); }
					else { entity._initialEquipments.Add(engine); }
					entity.EquipEngine(engine, i);
				}
			}
			//Weapon
			for (int i = 0; i < MOUNT_ARRAY_LENGTH; ++i)
			{
				if (!string.IsNullOrEmpty(entity.MasterData.BaseWeapon[i]))
				{
					ItemVehicleWeaponEntity weapon = ItemVehicleWeaponEntity.Create(entity.MasterData.BaseWeapon[i], 0, 4);
					if (obtain) { Core.Singleton<Core.GameManager>.Instance.AddItemIntoInventory(weapon); }
					else { entity._initialEquipments.Add(weapon); entity._mounts[i].NotOwned = weapon; }
					entity.EquipWeapon(weapon, i);
				}
			}

			// Registration happens after all parts are equipped, so the game manager receives the
			// vehicle fully assembled.
			if (obtain)
			{
				Core.Singleton<Core.GameManager>.Instance.ObtainNewVehicle(entity);
			}
			else
			{
				Core.Singleton<Core.GameManager>.Instance.AddTemporaryVehicleEntity(entity);
			}

			// SP starts at its maximum, computed only now because SpMax depends on the equipped
			// engines and weapons.
			entity.Sp = entity.SpMax;

			return entity;
		}

		/// <summary>
		/// Moves the initial equipment into the inventory and switches the vehicle to owned, after
		/// which GetEquipment resolves ids through the game manager; the NotOwned markers on mounts
		/// and sockets are cleared to match.
		/// </summary>
		public void ObtainInitialEquipments()
		{
			Core.Singleton<Core.GameManager>.Instance.AddItemsIntoInventory(_initialEquipments.ToArray());
			_initialEquipments = null;
			for (int i = 0; i < MOUNT_ARRAY_LENGTH; ++i) { _mounts[i].NotOwned = null; }
			for (int i = 0; i < SOCKET_ARRAY_LENGTH; ++i) { _sockets[i].NotOwned = null; }
		}

		public HumanEntity GetDriver()
		{
			if (string.IsNullOrEmpty(_driver) == false)
			{
				return Core.Singleton<Core.GameManager>.Instance.GetHumanEntity(_driver, true, false);
			}
			return null;
		}

		/// <summary>
		/// A null driver is stored as an empty string, which GetDriver treats as no driver.
		/// </summary>
		void HumanEntity.IHumanDrivable.SetDriver(HumanEntity newDriver)
		{
			_driver = (newDriver == null ? "" : newDriver.EntityId);
		}

		/// <summary>
		/// Makes the current driver leave the vehicle, then clears the driver and the last scene,
		/// position and rotation so the vehicle no longer has a field location.
		/// </summary>
		public void IntoGarage()
		{
			if (string.IsNullOrEmpty(_driver) == false)
			{
				Core.Singleton<Core.GameManager>.Instance.GetHumanEntity(_driver, true, false).OutVehicle();
			}
			_driver = string.Empty;

			_lastSceneName = string.Empty;
			_lastPosition = Vector3.zero;
			_lastRotation = Vector3.zero;
		}

		/// <summary>
		/// A vehicle cannot run when its chassis is largely broken, when it has no engine, when
		/// every installed engine is largely broken, or when total weight exceeds engine load
		/// capability; weight and capacity are only checked once the engine cases pass.
		/// </summary>
		public bool IsRunnable()
		{
			bool result = true;
			if (RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
			{
				result = false;
			}
			else if (string.IsNullOrEmpty(_engines[0]) && string.IsNullOrEmpty(_engines[1]))
			{
				result = false;
			}
			else if (string.IsNullOrEmpty(_engines[0]) == false && GetEquipment(_engines[0], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity).RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN && string.IsNullOrEmpty(_engines[1]))
			{
				result = false;
			}
			else if (string.IsNullOrEmpty(_engines[1]) == false && GetEquipment(_engines[1], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity).RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN && string.IsNullOrEmpty(_engines[0]))
			{
				result = false;
			}
			else if (string.IsNullOrEmpty(_engines[0]) == false && string.IsNullOrEmpty(_engines[1]) == false
				&& GetEquipment(_engines[0], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity).RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN
				&& GetEquipment(_engines[1], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity).RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
			{
				result = false;
			}
			else
			{
				// Equality still runs: with weight 10 and capability 10 the vehicle is runnable,
				// while 10.5 against 10 is not.
				float weight = TotalWeight;
				float engineCapability = EngineLoadCapability;
				if (weight > engineCapability)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// True when any socketed chip has process type W_ENGINE; this is what allows engine slot 1
		/// to be used.
		/// </summary>
		public bool IsDoubleEngine()
		{
			bool result = false;

			var traitChips = GetAllTraitChip();
			foreach (var chip in traitChips)
			{
				if (chip.MasterData.ProcessType == ProcessType.W_ENGINE)
				{
					result = true;
				}
			}

			return result;
		}

		public bool IsEngineAssist()
		{
			var chips = GetAllTraitChip();

			bool result = false;
			foreach (var tc in chips)
			{
				if (tc.MasterData.ProcessType == ProcessType.ENGINE_HOJYO)
				{
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Starts from the master weight, adds the reinforce adjustment, then adds a fixed amount
		/// for each of the five mounts whose current type differs from its chassis default in mount
		/// record 0, and clamps the sum at zero.
		/// </summary>
		public float ChassisWeight
		{
			get
			{
				if (!_dirtyChassisWeight) { return _cacheChassisWeight; }

				float result = MasterData.Weight;

				// A positive step adds step times the plus constant; zero or a negative step uses
				// the absolute value with the minus constant, so zero adds nothing.
				if (_reinforceStep > 0)
				{
					result += _reinforceStep * Const.Get("REINFORCE+_WEIGHT");
				}
				else
				{
					result += Mathf.Abs(_reinforceStep) * Const.Get("REINFORCE-_WEIGHT");
				}

				var chassisMount = Pritavex.Core.Singleton<Core.MasterManager>.Instance.ChassisMounts.Find(ChassisId);
				// A mount that defaults to NONE but now has a type adds the open cost; a mount
				// with a default type now set to NONE adds the close cost.
				for (int i = 0; i < 5; i++)
				{
					if (chassisMount.GetMountDefault(0, i) == Master.MmItemVehicleWeapon.VehicleWeaponType.NONE)
					{
						if (_mounts[i].Type != Master.MmItemVehicleWeapon.VehicleWeaponType.NONE)
						{
							result += Const.Get("MOUNT_CUSTOM_WEIGHT_OPEN");
						}
					}
					else
					{
						if (_mounts[i].Type == Master.MmItemVehicleWeapon.VehicleWeaponType.NONE)
						{
							result += Const.Get("MOUNT_CUSTOM_WEIGHT_CLOSE");
						}
					}
				}

				if (result < 0.0f)
				{
					result = 0.0f;
				}

				_dirtyChassisWeight = false;
				_cacheChassisWeight = result;

				return result;
			}
		}

		/// <summary>
		/// Chassis weight plus the weights of installed engines, broken ones included, plus each
		/// mounted weapon's weight; the cached value is recomputed only after SetDirty.
		/// </summary>
		public float TotalWeight
		{
			get
			{
				if (!_dirtyTotalWeight) { return _cacheTotalWeight; }

				float result = ChassisWeight;

				// ToArray copies the shared engine buffer before GetWeights walks it.
				result += GetWeights(GetAllEngines(true).ToArray());

				for (int i = 0; i < _mounts.Length; i++)
				{
                    if (_mounts[i].GetWeapon() != null)
                    {
                        result += _mounts[i].GetWeapon().Weight;
                    }
                }

				_dirtyTotalWeight = false;
				_cacheTotalWeight = result;

				return result;
			}
		}

		/// <summary>
		/// Sums load capability of installed engines, broken ones included, multiplies it by the
		/// first parameter of each ENGINE_HOJYO chip, then adds a constant for each
		/// non-largely-broken weapon with the matching item id. For example engines of 6 and 4 with
		/// one chip parameter of 1.2 give 12.
		/// </summary>
		public float EngineLoadCapability
		{
			get
			{
				if(!_dirtyEngineLoadCapability) { return _cacheEnginesOutputCapacity; }

				float result = 0f;
				foreach (var enginEntity in GetAllEngines(true))
				{
					if ((enginEntity != null) && !string.IsNullOrEmpty(enginEntity.ItemId))
					{
						result += enginEntity.LoadCapability;
					}
				}

				// Correction factors multiply together, so two chips with 1.2 and 1.1 scale
				// capacity by 1.32.
				if (IsEngineAssist())
				{
					var tcs = GetAllTraitChip();

					var correction = 1f;
					foreach (var tc in tcs)
					{
						if (tc.MasterData.ProcessType == ProcessType.ENGINE_HOJYO)
						{
							correction *= tc.MasterData.Params[0];
						}
					}

					result *= correction;
				}

				foreach (var item in GetAllWeapons(false))
				{
					if (item.ItemId == "VWID_S_EXOSUIT_HULK") 
					{ 
						result += Const.Get("EXOSUIT_HULK_ENHANCEMENT"); 
					}
				}

				_dirtyEngineLoadCapability = false;
				_cacheEnginesOutputCapacity = result;

				return result;
			}
		}

		/// <summary>
		/// Positive when capacity exceeds weight, negative when the vehicle is overloaded.
		/// </summary>
		private float RemainningEngineLoadCapability { get { return EngineLoadCapability - TotalWeight; } }

		public int SpMax
		{
			get
			{
				// Each unit of spare capacity adds 100 SP; for example BaseHp 500 with 2.5 spare
				// gives 750, while 7.5 over capacity gives -250, which is clamped to 0.
				int result = Mathf.FloorToInt(MasterData.BaseHp + RemainningEngineLoadCapability * 100.0f);

				if (result < 0)
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Base defence is scaled by the damaged condition, then adjusted for sockets opened or
		/// closed relative to the chassis default, then for the reinforce step, and finally clamped
		/// at zero.
		/// </summary>
		public int Defence
		{
			get
			{
				int result;
				switch (RequestDamagedCondition())
				{
					case BrokenVehiclePartUtils.DamagedCondition.NORMAL:
						result = MasterData.Defence;
						break;
					case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
						result = Mathf.FloorToInt(MasterData.Defence * Const.Get("BREAKAGE1_STATUS_CORRECTION"));
						break;
					case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
						result = Mathf.FloorToInt(MasterData.Defence * Const.Get("BREAKAGE2_STATUS_CORRECTION"));
						break;
					case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
						result = Mathf.FloorToInt(MasterData.Defence * Const.Get("BREAKAGE2_STATUS_CORRECTION"));
						break;
					default:
						throw new System.InvalidProgramException();
				}

				var chassisMount = Pritavex.Core.Singleton<Core.MasterManager>.Instance.ChassisMounts.Find(ChassisId);
				int openCount = 0;
				for (int i = 0; i < _sockets.Length; i++)
				{
					if (_sockets[i].IsOpen)
					{
						openCount++;
					}
				}
				// Compares open sockets with the default count in mount record 0; with a default
				// of 3, closing one adds one close constant and opening all five adds two open
				// constants.
				if (chassisMount.MountRecords[0].TraitChips > openCount)
				{
					result += (chassisMount.MountRecords[0].TraitChips - openCount) * Const.GetInt("SOCKET_CUSTOM_DEFENCE_CLOSE");
				}
				else if (chassisMount.MountRecords[0].TraitChips < openCount)
				{
					result += (openCount - chassisMount.MountRecords[0].TraitChips) * Const.GetInt("SOCKET_CUSTOM_DEFENCE_OPEN");
				}

				// Zero or negative steps take the absolute value times the minus constant,
				// mirroring ChassisWeight.
				if (_reinforceStep > 0)
				{
					result += _reinforceStep * Const.GetInt("REINFORCE+_DEFENCE");
				}
				else
				{
					result += Mathf.Abs(_reinforceStep) * Const.GetInt("REINFORCE-_DEFENCE");
				}

				if (result < 0)
				{
					result = 0;
				}

				return result;
			}
		}

		public int Agility
		{
			get
			{
				int bonus = 0;
				return MasterData.Agility + bonus;
			}
		}

		public int Dodge
		{
			get
			{
				int bonus = 0;
				return MasterData.Dodge + bonus;
			}
		}

		public int AttackType
		{
			get
			{
				return 0;
			}
		}

		public int GuardType
		{
			get
			{
				return 0;
			}
		}

		public ItemVehicleWeaponEntity GetWeapon(int index)
		{
			return _mounts[index].GetWeapon();
		}

		public bool IsEquipWeapon(ItemVehicleWeaponEntity weapon)
		{
			for(int i = 0; i < _mounts.Length; i++)
			{
				if (_mounts[i].GetWeapon() == weapon)
				{
					return true;
				}
			}
			return false;
		}

		public int GetEquippingMountIndex(ItemVehicleWeaponEntity weapon)
		{
			if (weapon == null)
			{
				return -1;
			}

			for (int i = 0; i < MOUNT_ARRAY_LENGTH; i++)
			{
				if (_mounts[i].GetWeapon() == weapon)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns a new list each call, unlike the engine and trait-chip getters; includeNull
		/// keeps every slot in order including empty ones, otherwise empty slots and, unless
		/// includeBroken, largely broken weapons are skipped.
		/// </summary>
		public List<ItemVehicleWeaponEntity> GetAllWeapons(bool includeBroken = false, bool includeNull = false)
		{
			var result = new List<ItemVehicleWeaponEntity>();
			for (int i = 0; i < MOUNT_ARRAY_LENGTH; ++i)
			{
				var entity = GetWeapon(i);
				if (includeNull)
				{
					result.Add(entity);
				}
				else
				{
					if (entity != null && (!string.IsNullOrEmpty(entity.ItemId)))
					{
						if (includeBroken || entity.RequestDamagedCondition() != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
						{
							result.Add(entity);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the shared engine buffer, filled in slot order; the include flags filter as in
		/// GetAllWeapons.
		/// </summary>
		public IReadOnlyList<ItemVehicleEngineEntity> GetAllEngines(bool includeBroken = false, bool includeNull = false)
		{
			_tmpGetAllEnginesBuff.Clear();
			for (int i = 0; i < ENGINE_ARRAY_LENGTH; ++i)
			{
				var entity = GetEquipment(_engines[i], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity);
				if (includeNull)
				{
					_tmpGetAllEnginesBuff.Add(entity);
				}
				else
				{
					if (entity != null && (!string.IsNullOrEmpty(entity.ItemId)))
					{
						if (includeBroken || entity.RequestDamagedCondition() != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
						{
							_tmpGetAllEnginesBuff.Add(entity);
						}
					}
				}
			}
			return _tmpGetAllEnginesBuff;
		}

		/// <summary>
		/// Swaps the weapon in a mount: the old weapon loses its owner, the new one gains this
		/// vehicle, and the removed weapon is returned so the caller can store it. Passing null
		/// leaves the mount empty.
		/// </summary>
		public ItemVehicleWeaponEntity EquipWeapon(ItemVehicleWeaponEntity entity, int index)
		{
			var mount = _mounts[index];
			var removed = mount.GetWeapon();
			(removed as IVehicleOwnership)?.SetOwner(null);
			(mount as IVehicleWeaponChange).SetWeapon(entity);
			(entity as IVehicleOwnership)?.SetOwner(this);

			OnChangeAnyEquipment();
			return removed;
		}

		public ItemVehicleWeaponEntity EquipWeapon(string entityId, int index)
		{
			var weapon = GetEquipment(entityId, Core.Singleton<Core.GameManager>.Instance.GetVehicleWeaponEntity);

			return EquipWeapon(weapon, index);
		}

		public ItemVehicleWeaponEntity UnequipWeapon(int index)
		{
			var mount = _mounts[index];
			var removed = mount.GetWeapon();
			(removed as IVehicleOwnership)?.SetOwner(null);
			(mount as IVehicleWeaponChange).SetWeapon(null);

			OnChangeAnyEquipment();
			return removed;
		}

		/// <summary>
		/// Installs an engine into a slot and returns the engine it replaced, after checking that
		/// slot 1 is allowed and that the engine is not already on a vehicle.
		/// </summary>
		public ItemVehicleEngineEntity EquipEngine(ItemVehicleEngineEntity entity, int index)
		{
			if (index > 0 && !IsDoubleEngine())
			{
				throw new Exception("this chasiss is not enabled DoubleEngine.");
			}

			// Any existing owner, including this vehicle, causes the throw, so an engine must be
			// unequipped before being moved to another slot.
			var owner = (entity as IVehicleOwnership).GetOwner();
			if (owner != null)
			{
				throw new Exception(string.Format("VehicleEntity '{0}' is equipping ItemVehicleEngineEntity '{1}'.", owner.EntityId, entity.EntityId));
			}

			// The slot's previous engine is released before its id is overwritten, so it becomes
			// available to other vehicles.
			var removed = string.IsNullOrEmpty(_engines[index]) ? null : GetEquipment(_engines[index], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity);
			(removed as IVehicleOwnership)?.SetOwner(null);

			_engines[index] = entity.EntityId;
			(entity as IVehicleOwnership).SetOwner(this);

			OnChangeAnyEquipment();
			return removed;
		}

		public ItemVehicleEngineEntity EquipEngine(string entityId, int index)
		{
			var entity = GetEquipment(entityId, Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity);
			return EquipEngine(entity, index);
		}

		public ItemVehicleEngineEntity UnequipEngine(int index)
		{
			var removed = string.IsNullOrEmpty(_engines[index]) ? null : GetEquipment(_engines[index], Core.Singleton<Core.GameManager>.Instance.GetVehicleEngineEntity);
			(removed as IVehicleOwnership)?.SetOwner(null);

			_engines[index] = null;

			OnChangeAnyEquipment();
			return removed;
		}

		public ItemVehicleTraitChipEntity GetTraitChip(int index)
		{
			return Sockets[index].GetTraitChip();
		}

		/// <summary>
		/// Returns the shared trait-chip buffer; empty sockets are included as nulls only when
		/// includeNull is set.
		/// </summary>
		public IReadOnlyList<ItemVehicleTraitChipEntity> GetAllTraitChip(bool includeNull = false)
		{
			_tmpGetAllTraitChipBuffer.Clear();
			for (int i = 0; i < SOCKET_ARRAY_LENGTH; ++i)
			{
				var entity = Sockets[i].GetTraitChip();
				if (includeNull || (entity != null))
				{
					_tmpGetAllTraitChipBuffer.Add(entity);
				}
			}
			return _tmpGetAllTraitChipBuffer;
		}

		/// <summary>
		/// Replaces the chip in a socket and returns the previous one; throws if the new chip
		/// already belongs to a vehicle.
		/// </summary>
		public ItemVehicleTraitChipEntity EquipTraitChip(ItemVehicleTraitChipEntity entity, int index)
		{
			var owner = (entity as IVehicleOwnership).GetOwner();
			if (owner != null)
			{
				throw new Exception(string.Format("VehicleEntity '{0}' is equipping ItemVehicleTraitChipEntity '{1}'.", owner.EntityId, entity.EntityId));
			}

			var removed = Sockets[index].GetTraitChip();
			// Swapping out a chip with this item id for a different chip first empties engine slot
			// 1, which EquipEngine only fills while such a chip is present.
			if (removed?.ItemId == "VCID_W_ENGINE" && entity.ItemId != "VCID_W_ENGINE")
			{
				UnequipEngine(1);
			}

			(removed as IVehicleOwnership)?.SetOwner(null);

			Sockets[index].SetTraitChip(entity);
			(entity as IVehicleOwnership).SetOwner(this);

			OnChangeAnyEquipment();
			return removed;
		}

		public ItemVehicleTraitChipEntity EquipTraitChip(string entityId, int index)
		{
			var entity = GetEquipment(entityId, Core.Singleton<Core.GameManager>.Instance.GetVehicleTraitChipEntity);
			return EquipTraitChip(entity, index);
		}

		public ItemVehicleTraitChipEntity UnequipTraitChip(int index)
		{
			var removed = Sockets[index].GetTraitChip();
			// Removing a chip with this item id also removes the engine in slot 1 before the
			// socket is emptied.
			if (removed.ItemId == "VCID_W_ENGINE")
			{
				UnequipEngine(1);
			}

			(removed as IVehicleOwnership)?.SetOwner(null);

			Sockets[index].SetTraitChip(null);

			OnChangeAnyEquipment();
			return removed;
		}

		/// <summary>
		/// Sums weights of non-null parts that have an item id; a null array entry or empty item id
		/// contributes nothing.
		/// </summary>
		private float GetWeights(ItemVehicleBase[] targets)
		{
			float result = 0;
			for(int i = 0; i < targets.Length; i++)
			{
				ItemVehicleBase entity = targets[i];
				if (entity != null && (!string.IsNullOrEmpty(entity.ItemId)))
				{
					result += entity.Weight;
				}
			}
			return result;
		}

		public void Wash()
		{
			_dirt = 0.0f;
			GetAllWeapons(true).ForEach(x => x.Wash());
		}

		/// <summary>
		/// Vehicle dirt is clamped to 0 through 30000, while each weapon, broken ones included,
		/// receives the raw amount to apply by its own rules.
		/// </summary>
		public void AddDirt(float add)
		{
			var value = _dirt + add;
			_dirt = Mathf.Clamp(value, 0.0f, 30000.0f);
			GetAllWeapons(true).ForEach(x => x.AddDirt(add));
		}

		public void AddDamageLevel(int damage)
		{
			// Goes through the DamagedLevel setter, so the change marks caches dirty and is
			// ignored in script exclusive mode; levels stay within 0 to 150, e.g. 140 plus 20
			// gives 150.
			DamagedLevel = Mathf.Clamp(_damagedLevel + damage, 0, 150);
		}

		public BrokenVehiclePartUtils.DamagedCondition RequestDamagedCondition()
		{
			return BrokenVehiclePartUtils.GetDamagedCondition(this);
		}

		public BrokenVehiclePartUtils.DamagedCondition RequestDamagedCondition(object _entity)
		{
			// Dispatches on the runtime type of the argument; anything that is not a vehicle,
			// engine or weapon reports NORMAL.
			BrokenVehiclePartUtils.DamagedCondition result = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
			if (_entity is VehicleEntity)
			{
				result = ((VehicleEntity)_entity).RequestDamagedCondition();
			}
			else if (_entity is ItemVehicleEngineEntity)
			{
				result = ((ItemVehicleEngineEntity)_entity).RequestDamagedCondition();
			}
			else if (_entity is ItemVehicleWeaponEntity)
			{
				result = ((ItemVehicleWeaponEntity)_entity).RequestDamagedCondition();
			}
			return result;
		}

		/// <summary>
		/// Takes the worst condition across chassis, engines and weapons by comparing enum values,
		/// so it relies on worse conditions having larger values.
		/// </summary>
		public BrokenVehiclePartUtils.DamagedCondition RequestMaximumDamagedCondition()
		{
			BrokenVehiclePartUtils.DamagedCondition result = BrokenVehiclePartUtils.GetDamagedCondition(this);
			foreach (var engine in GetAllEngines(true))
			{
				var rslt = BrokenVehiclePartUtils.GetDamagedCondition(engine);
				if (rslt > result) { result = rslt; }
			}
			foreach (var weapon in GetAllWeapons(true))
			{
				var rslt = BrokenVehiclePartUtils.GetDamagedCondition(weapon);
				if (rslt > result) { result = rslt; }
			}
			return result;
		}

		public void RequestRepair(BrokenVehiclePartUtils.DamagedCondition condition)
		{
			DamagedLevel = BrokenVehiclePartUtils.DamagedConditionToDamagedLevel(condition);
		}

		/// <summary>
		/// Parts break only once SP is zero: a lottery picks among the chassis if not largely
		/// broken and the non-largely-broken engines and weapons, and the chosen part is reported
		/// through selectedPart. With SP above zero nothing is selected and false is returned.
		/// </summary>
		public bool Damage(int damage, out BrokenVehiclePartUtils.IBrokenVhiclePart selectedPart)
		{
			bool isDamaged = false;
			if (Sp == 0)
			{
				var list = new List<BrokenVehiclePartUtils.IBrokenVhiclePart>();
				if (RequestDamagedCondition() != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
				{
					list.Add(this);
				}
				list.AddRange(GetAllEngines(false));
				list.AddRange(GetAllWeapons(false));

				selectedPart = BrokenVehiclePartUtils.BrokenLottery(list);
				if (selectedPart != null)
				{
					isDamaged = BrokenVehiclePartUtils.BrokenDamaged(selectedPart, damage);
				}
			}
			else
			{
				selectedPart = null;
			}

			return isDamaged;
		}

		public string GetName()
		{
			return VehicleName;
		}

		public int GetDefense()
		{
			return Defence;
		}

		public int GetDamagedLevel()
		{
			return DamagedLevel;
		}

		public void RepairParts(BrokenVehiclePartUtils.DamagedCondition repairLevel, object _entity)
		{
			if (_entity is VehicleEntity)
			{
				((VehicleEntity)_entity).RequestRepair(repairLevel);
			}
			else if (_entity is ItemVehicleEngineEntity)
			{
				((ItemVehicleEngineEntity)_entity).RequestRepair(repairLevel);
			}
			else if (_entity is ItemVehicleWeaponEntity)
			{
				((ItemVehicleWeaponEntity)_entity).RequestRepair(repairLevel);
			}
		}

		/// <summary>
		/// Sets the chassis and each installed engine and weapon, broken ones included, to the
		/// damage level for the given condition.
		/// </summary>
		public void RepairDamagedConditionAll(BrokenVehiclePartUtils.DamagedCondition repairLevel)
		{
			RequestRepair(repairLevel);
			foreach (var engine in GetAllEngines(true))
			{
				if (engine != null) { engine.RequestRepair(repairLevel); }
			}
			foreach (var weapon in GetAllWeapons(true))
			{
				if (weapon != null) { weapon.RequestRepair(repairLevel); }
			}
		}

		/// <summary>
		/// Positive steps are allowed while master defence plus the step bonus stays within
		/// DefenceMax; negative steps are checked against defence reduced by 20 percent, with all
		/// five sockets counted as open. For example defence 50 gives a base of 40. Step zero is
		/// always allowed.
		/// </summary>
		public bool IsReinforceableTo(int step)
		{
			if(step > 0)
			{
				int plus = step * Const.GetInt("REINFORCE+_DEFENCE");
				return MasterData.Defence + plus <= MasterData.DefenceMax;
			}
			else if(step < 0)
			{
				int plus = step * Const.GetInt("REINFORCE+_DEFENCE");
				// The cast truncates, so defence 47 loses 9 and the base is 38.
				int baseVal = MasterData.Defence - (int)(MasterData.Defence * 0.2f);

				var chassisMount = Pritavex.Core.Singleton<Core.MasterManager>.Instance.ChassisMounts.Find(ChassisId);
				int openCount = 5;
				return (baseVal + (openCount - chassisMount.MountRecords[0].TraitChips) * Const.GetInt("SOCKET_CUSTOM_DEFENCE_OPEN") + plus) >= 0;
			}

			return true;
		}

		/// <summary>
		/// An unreachable step is ignored silently; a reachable one replaces the step and marks
		/// caches dirty, since weight and defence both depend on it.
		/// </summary>
		public void Reinforce(int step)
		{
			if (IsReinforceableTo(step))
			{
				_reinforceStep = step;
				OnChangeReinforceStep();
			}
		}

		public float GetDirt()
		{
			return Dirt;
		}

		public bool IsCamouflagePaint()
		{
			return CamouflagePaint;
		}

		public string GetChassisId() 
		{
			return ChassisId;
		}

		public int GetColorIndex()
		{
			return ColorIndex;
		}

		public int PhysicalResistance
        {
			get
			{
				return 0;
			}
        }

		public int FireResistance
        {
			get
			{
				// Sums the first parameter of chips with the matching process type and rounds up,
				// e.g. 0.5 and 1.2 give 2; with no matching chip the result is 0.
				List<ItemVehicleTraitChipEntity> traitChips = GetAllTraitChip().Where(x => x.MasterData.ProcessType == ProcessType.NETU_BARRIER).ToList();
				return Mathf.CeilToInt(traitChips.Sum(x => x.MasterData.Params[0]));
			}
		}

		public int BeamResistance
		{
			get
			{
				List<ItemVehicleTraitChipEntity> traitChips = GetAllTraitChip().Where(x => x.MasterData.ProcessType == ProcessType.BEAM_BARRIER).ToList();
				return Mathf.CeilToInt(traitChips.Sum(x => x.MasterData.Params[0]));
			}
		}


		public int LightningResistance
		{
			get
            {
				List<ItemVehicleTraitChipEntity> traitChips = GetAllTraitChip().Where(x => x.MasterData.ProcessType == ProcessType.DENKI_BARRIER).ToList();
				return Mathf.CeilToInt(traitChips.Sum(x => x.MasterData.Params[0]));
			}
		}

		public int SonicResistance
		{
			get
			{
				List<ItemVehicleTraitChipEntity> traitChips = GetAllTraitChip().Where(x => x.MasterData.ProcessType == ProcessType.OTO_BARRIER).ToList();
				return Mathf.CeilToInt(traitChips.Sum(x => x.MasterData.Params[0]));
			}
		}


		public int ColdResistance
		{
			get
            {
				List<ItemVehicleTraitChipEntity> traitChips = GetAllTraitChip().Where(x => x.MasterData.ProcessType == ProcessType.REIKI_BARRIER).ToList();
				return  Mathf.CeilToInt(traitChips.Sum(x => x.MasterData.Params[0]));
            }
		}

		public int InstadeathResistance
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Raises all three cache flags, so the next read of ChassisWeight, TotalWeight or
		/// EngineLoadCapability recomputes.
		/// </summary>
		public void SetDirty()
		{
			_dirtyEngineLoadCapability = true;
			_dirtyChassisWeight = true;
			_dirtyTotalWeight = true;
		}

		private void OnChangeDamageLevel() { SetDirty(); }
		private void OnChangeReinforceStep() { SetDirty(); }
		private void OnChangeAnyEquipment() { SetDirty(); }
		private void OnChangeSocketState() { SetDirty(); }
		private void OnChangeMountType() { SetDirty(); }


		protected internal interface IVehicleOwnership
		{
			void SetOwner(VehicleEntity newOwner);
			VehicleEntity GetOwner();
		}
		protected internal interface IVehicleWeaponChange
		{
			void SetWeapon(ItemVehicleWeaponEntity weaponEntity);
		}


		#region ISerializationCallbackReceiver

		public void OnBeforeSerialize() { }

		/// <summary>
		/// Event listeners are not restored by serialization, so they are reattached here; without
		/// this, later mount-type and socket-state changes would leave stale cached weights and
		/// capacity.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (_mounts != null)
			{
				for (int i = 0; i < MOUNT_ARRAY_LENGTH; ++i)
				{
					if (_mounts.Length > i)
					{
						_mounts[i].OnChangeMountType.AddListener(OnChangeMountType);
					}
				}
			}
			if (_sockets != null)
			{
				for (int i = 0; i < SOCKET_ARRAY_LENGTH; ++i)
				{
					if (_sockets.Length > i)
					{
						_sockets[i].OnChangeSocketState.AddListener(OnChangeSocketState);
					}
				}
			}
		}

        #endregion
	}
}
