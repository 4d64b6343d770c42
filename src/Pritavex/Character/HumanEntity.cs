/*
 * Holds the saved state of one playable human character and derives its live stats from character
 * master data, level bonuses, job bonuses, learned skills and equipped protectors. Create builds a
 * character from master data, equipping its base gear and initial skills. AddExp then grows the
 * per-level and per-job bonus fields, and DealSkillPoint spends skill points or nephtech material
 * items on skill-tree nodes. Equipment and vehicles are held as id strings and resolved through
 * the GameManager singleton on each read, so the stat getters recompute from scratch on every
 * call. The vehicle methods keep the riding id and the associated-vehicle id in step with the
 * vehicle's driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.Battle;

namespace Pritavex.Character
{
	/// <summary>
	/// Equipment and vehicle links are stored as entity id strings rather than references, with an
	/// empty or null string meaning an empty slot; the private constructor leaves construction to
	/// Create.
	/// </summary>
	[Serializable]
	public class HumanEntity : ICharacterEntity, GameManager.IHumanBreakaway
	{
		/// <summary>
		/// Slot count for _weapons; GetWeaponIndex scans exactly this many slots.
		/// </summary>
		public const int WEAPONS_ARRAY_LENGTH = 2;
		/// <summary>
		/// Matches the six ProtectorType values, which are cast directly to indices into
		/// _protectors.
		/// </summary>
		public const int PROTECTORS_ARRAY_LENGTH = 6;

		/// <summary>
		/// Declaration order fixes the _protectors index (HEAD = 0 through ACCESSORY_2 = 5) and the
		/// order in which GetAllProtectors returns items.
		/// </summary>
		public enum ProtectorType
		{
			HEAD,
			BODY,
			ARM,
			LEG,
			ACCESSORY_1,
			ACCESSORY_2
		}

		/// <summary>
		/// Implemented by weapon and protector items so the equip methods can point an item back at
		/// the character wearing it, and clear that link when the slot changes.
		/// </summary>
		protected internal interface IHumanOwnership
		{
			void SetOwner(HumanEntity newOwner);
			HumanEntity GetOwner();
		}

		/// <summary>
		/// Implemented by vehicles; IntoVehicle sets this character as driver and OutVehicle passes
		/// null to clear it.
		/// </summary>
		protected internal interface IHumanDrivable
		{
			void SetDriver(HumanEntity newDriver);
		}

		/// <summary>
		/// Starting gear created by Create when obtain is false, kept out of the inventory until
		/// ObtainInitialEquipments runs. It is null once handed over or when obtain was true, and
		/// because it is not serialized it is also null after a reload.
		/// </summary>
		[NonSerialized]
		List<Item.ItemEntityBase> _initialEquipments;

		[SerializeField]
		string _entityId;

		[SerializeField]
		string _pcId;

		[SerializeField]
		string _customName;

		/// <summary>
		/// Id of the vehicle being ridden; null or empty means on foot, which is what IsRiding
		/// checks.
		/// </summary>
		[SerializeField]
		string _ridingVehicleId;

		[SerializeField]
		string _lastVehicleId;

		[SerializeField]
		bool _breakaway;

		/// <summary>
		/// Raised by AddLikeabilityUpCount, which stops at int.MaxValue.
		/// </summary>
		[SerializeField]
		int _likeabilityUpCount;

		/// <summary>
		/// Random per-level gains from GetGrowth accumulated by AddExp; the Base* getters add these
		/// level bonuses to the master base value.
		/// </summary>
		[SerializeField]
		int _strengthLvBonus;

		[SerializeField]
		int _staminaLvBonus;

		[SerializeField]
		int _hpMaxLvBonus;

		[SerializeField]
		int _agilityLvBonus;

		[SerializeField]
		int _accuracyLvBonus;

		[SerializeField]
		int _criticalRateLvBonus;

		[SerializeField]
		int _dodgeLvBonus;

		// 職業補正 : レベルアップで成長する
		[SerializeField]
		float _strengthJobBonus;

		/// <summary>
		/// Job bonuses are floats so fractional per-level job growth can accumulate; the Base*
		/// getters floor them, e.g. 2.7 counts as 2 until another level brings it to 3.2, which
		/// counts as 3.
		/// </summary>
		[SerializeField]
		float _staminaJobBonus;

		[SerializeField]
		float _hpMaxJobBonus;

		[SerializeField]
		float _agilityJobBonus;

		[SerializeField]
		float _accuracyJobBonus;

		[SerializeField]
		float _criticalRateJobBonus;

		[SerializeField]
		float _dodgeJobBonus;

		/// <summary>
		/// Stored as an offset from 99: LevelMax reads _levelMax + 99 and writes value - 99, so the
		/// default of 0 caps the level at 99.
		/// </summary>
		[SerializeField]
		int _levelMax;

		/// <summary>
		/// Current HP. Create sets it to HpMax and ResetLearnedSkills clamps it down to HpMax, but
		/// the public setter applies no bound.
		/// </summary>
		[SerializeField]
		int _hp;

		[SerializeField]
		int _exp;

		/// <summary>
		/// Unspent points; AddExp adds to this for each level gained, and DealSkillPoint subtracts
		/// the cost of each normal skill step.
		/// </summary>
		[SerializeField]
		int _skillPoint;

		[SerializeField]
		string _lastSceneName;

		/// <summary>
		/// Saved position used by CanRide and IntoVehicle for their distance checks.
		/// </summary>
		[SerializeField]
		Vector3 _lastPosition;

		[SerializeField]
		Vector3 _lastRotation;


		// Entityの所持者が設定する
		[SerializeField]
		string[] _weapons;

		/// <summary>
		/// Entity ids indexed by (int)ProtectorType. In both slot arrays a null or empty string
		/// means an empty slot, and the Get methods resolve the ids through GameManager.
		/// </summary>
		[SerializeField]
		string[] _protectors;

		/// <summary>
		/// Looked up by SkillId; GetLearnedSkill returns the first entry with a matching id.
		/// </summary>
		[SerializeField]
		List<SkillEntity> _learnedSkills;

		/// <summary>
		/// Flat additions to Accuracy and Dodge, written from outside through the public setters.
		/// </summary>
		[SerializeField]
		int _accuracyImplant;

		[SerializeField]
		int _dodgeImplant;

		/// <summary>
		/// Totals spent on normal and on nephtech skill steps. ResetLearnedSkills refunds them as
		/// skill points, or as one HOID_NEPH_MATERIAL item per point.
		/// </summary>
		[SerializeField]
		int _skillPointUsed;

		[SerializeField]
		int _nephtechPointUsed;

		/// <summary>
		/// Cached master row, filled lazily by MasterData; AddExp reads it directly once
		/// ConvertExpToLevel has loaded it.
		/// </summary>
		MmCharacter.Param _masterData;



		public string EntityId
		{
			get { return _entityId; }
		}

		public string DefineId
		{
			get { return PcId; }
		}

		public string PcId
		{
			get { return _pcId; }
		}

		/// <summary>
		/// A null or empty custom name falls back to the master's public name.
		/// </summary>
		public string PublicName
		{
			get
			{
				if (string.IsNullOrEmpty(_customName))
				{
					return MasterData.PublicName;
				}
				else
				{
					return _customName;
				}
			}
		}

		public string JobId
		{
			get { return MasterData.JobId; }
		}

		public MmCharacter.Sex Sex
		{
			get { return MasterData.Sex; }
		}

		public bool Breakaway
		{
			get { return _breakaway; }
		}

		public int LikeabilityUpCount
		{
			get { return _likeabilityUpCount; }
		}

		public int LevelMax
		{
			get { return _levelMax + 99; }	// 少女救出で99固定だったものに、好感度システムが適用され、変動するようになった
			set { _levelMax = value - 99; }
		}

		public int Exp
		{
			get { return _exp; }
		}

		public int Hp
		{
			get { return _hp; }
			set { _hp = value; }
		}

		public int SkillPoint
		{
			get { return _skillPoint; }
		}

		public int AccuracyImplant
		{
			get { return _accuracyImplant; }
			set { _accuracyImplant = value; }
		}

		public int DodgeImplant
		{
			get { return _dodgeImplant; }
			set { _dodgeImplant = value; }
		}

		public string LastSceneName
		{
			get { return _lastSceneName; }
			set { _lastSceneName = value; }
		}

		public Vector3 LastPosition
		{
			get { return _lastPosition; }
			set { _lastPosition = value; }
		}

		public Vector3 LastRotation
		{
			get { return _lastRotation; }
			set { _lastRotation = value; }
		}

		private HumanEntity()
		{

		}

		/// <summary>
		/// obtain chooses where the starting gear goes: straight into the GameManager inventory, or
		/// into _initialEquipments for a later ObtainInitialEquipments call. Either way each item
		/// is equipped in its slot, so its owner is set here.
		/// </summary>
		public static HumanEntity Create(string entityId, string pcId, bool obtain)
		{
			HumanEntity instance = new HumanEntity();

			instance._weapons = new string[HumanEntity.WEAPONS_ARRAY_LENGTH];

			instance._protectors = new string[HumanEntity.PROTECTORS_ARRAY_LENGTH];

			instance._entityId = entityId;

			instance._pcId = pcId;

			// Read directly rather than through the MasterData cache; this local drives the gear
			// and skill setup below.
			MmCharacter.Param masterData = Singleton<MasterManager>.Instance.Characters.Find(pcId);


			instance._learnedSkills = new List<SkillEntity>();

			// Evaluated while _learnedSkills is still empty and every bonus field is zero, so this
			// is the master base HP with no HP_PLUS share; initial skills added further down do
			// not raise it.
			instance._hp = instance.HpMax;

			instance._breakaway = false;

			instance._likeabilityUpCount = 0;

			// Allocated only when gear must be held back; when obtain is true the list stays null
			// and ObtainInitialEquipments does nothing.
			instance._initialEquipments = obtain ? null : new List<Item.ItemEntityBase>();

			// Each base slot is skipped when the master leaves its id null or empty, and that slot
			// stays empty.
			if (string.IsNullOrEmpty(masterData.BaseWeapon1) == false)
			{
				Item.ItemHumanWeaponEntity itemHumanWeapon = Item.ItemHumanWeaponEntity.Create(masterData.BaseWeapon1);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanWeapon);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanWeapon);
				}
				instance.EquipWeapon(0, itemHumanWeapon);
			}


			if (string.IsNullOrEmpty(masterData.BaseWeapon2) == false)
			{
				Item.ItemHumanWeaponEntity itemHumanWeapon2 = Item.ItemHumanWeaponEntity.Create(masterData.BaseWeapon2);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanWeapon2);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanWeapon2);
				}
				instance.EquipWeapon(1, itemHumanWeapon2);
			}


			if (string.IsNullOrEmpty(masterData.BaseProtectorHead) == false)
			{
				Item.ItemHumanProtectorEntity itemHumanProtector = Item.ItemHumanProtectorEntity.Create(masterData.BaseProtectorHead);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanProtector);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanProtector);
				}
				instance.EquipProtector(ProtectorType.HEAD, itemHumanProtector);
			}


			if (string.IsNullOrEmpty(masterData.BaseProtectorBody) == false)
			{
				Item.ItemHumanProtectorEntity itemHumanProtector2 = Item.ItemHumanProtectorEntity.Create(masterData.BaseProtectorBody);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanProtector2);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanProtector2);
				}
				instance.EquipProtector(ProtectorType.BODY, itemHumanProtector2);
			}


			if (string.IsNullOrEmpty(masterData.BaseProtectorArm) == false)
			{
				Item.ItemHumanProtectorEntity itemHumanProtector3 = Item.ItemHumanProtectorEntity.Create(masterData.BaseProtectorArm);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanProtector3);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanProtector3);
				}
				instance.EquipProtector(ProtectorType.ARM, itemHumanProtector3);
			}


			if (string.IsNullOrEmpty(masterData.BaseProtectorLeg) == false)
			{
				Item.ItemHumanProtectorEntity itemHumanProtector4 = Item.ItemHumanProtectorEntity.Create(masterData.BaseProtectorLeg);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanProtector4);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanProtector4);
				}
				instance.EquipProtector(ProtectorType.LEG, itemHumanProtector4);
			}


			if (string.IsNullOrEmpty(masterData.BaseProtectorAcce1) == false)
			{
				Item.ItemHumanProtectorEntity itemHumanProtector5 = Item.ItemHumanProtectorEntity.Create(masterData.BaseProtectorAcce1);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanProtector5);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanProtector5);
				}
				instance.EquipProtector(ProtectorType.ACCESSORY_1, itemHumanProtector5);
			}


			if (string.IsNullOrEmpty(masterData.BaseProtectorAcce2) == false)
			{
				Item.ItemHumanProtectorEntity itemHumanProtector6 = Item.ItemHumanProtectorEntity.Create(masterData.BaseProtectorAcce2);
				if (obtain)
				{
					Singleton<GameManager>.Instance.AddItemIntoInventory(itemHumanProtector6);
				}
				else
				{
					instance._initialEquipments.Add(itemHumanProtector6);
				}
				instance.EquipProtector(ProtectorType.ACCESSORY_2, itemHumanProtector6);
			}


			// A listed level of N gets N - 1 IncreaseMasteringStep calls on top of the new
			// entity's starting step, e.g. level 3 gives two calls; level 1 or less gives none.
			foreach (MmCharacter.InitialSkill item in masterData.InitialSkills)
			{
				SkillEntity skillEntity = new SkillEntity(item.SkillId);
				instance._learnedSkills.Add(skillEntity);
				for (int i = 1; i < item.Level; i++)
				{
					skillEntity.IncreaseMasteringStep();
				}
			}

			return instance;
		}

		/// <summary>
		/// Hands the held-back starting gear to the inventory once; clearing the field afterwards
		/// makes any repeat call a no-op.
		/// </summary>
		public void ObtainInitialEquipments()
		{
			if (this._initialEquipments != null)
			{
				Singleton<GameManager>.Instance.AddItemsIntoInventory(this._initialEquipments.ToArray());
			}
			this._initialEquipments = null;
		}



		// Master /////////////////////////////////////////////////////////////

		public MmCharacter.Param MasterData
		{
			get
			{
				// Loaded on first use and reused afterwards; nothing in this class changes _pcId
				// after Create.
				if (_masterData == null)
				{
					_masterData = Singleton<MasterManager>.Instance.Characters.Find(_pcId);
				}
				return _masterData;
			}
		}

		// 取得経験値とマスタから「レベル」を取得します。
		public int Level
		{
			get
			{
				return ConvertExpToLevel();
			}
		}

		/// <summary>
		/// Each base stat adds the master value, the accumulated level bonus and the floored job
		/// bonus, e.g. master 12 + level bonus 3 + job 2.7 gives 12 + 3 + 2 = 17.
		/// </summary>
		public int BaseStrength
		{
			get
			{
				return MasterData.BaseStrength + _strengthLvBonus + UnityEngine.Mathf.FloorToInt(_strengthJobBonus);
			}
		}

		/// <summary>
		/// Percentage skills scale the base value and round up: with BaseStrength 17 and a
		/// MUSCLE_PLUS parameter of 10, Ceil(17 * 10 / 100) = Ceil(1.7) = 2. Stamina, HP and
		/// agility use the same rule.
		/// </summary>
		public int StrengthBySkill
		{
			get
			{
				int bySkill = 0;
				SkillEntity skill = GetLearnedSkill("MUSCLE_PLUS");
				if (skill != null)
				{
					bySkill = Mathf.CeilToInt(BaseStrength * (float)skill.GetParameter() / 100f);
				}
				return bySkill;
			}
		}

		/// <summary>
		/// Sums one growth field over every equipped protector. GetAllProtectors throws when a slot
		/// holds an id that GameManager cannot resolve, so every protector-based total throws as
		/// well.
		/// </summary>
		public int StrengthByProtector
		{
			get
			{
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.StrengthGrowth);
			}
		}

		public int Strength
		{
			get
			{
				return BaseStrength + StrengthBySkill + StrengthByProtector;
			}
		}

		public int BaseStamina
		{
			get
			{
				return MasterData.BaseStamina + _staminaLvBonus + UnityEngine.Mathf.FloorToInt(_staminaJobBonus);
			}
		}

		public int StaminaBySkill
		{
			get
			{
				int bySkill = 0;
				SkillEntity skill = GetLearnedSkill("VITALITY_PLUS");
				if (skill != null)
				{
					bySkill = Mathf.CeilToInt(BaseStamina * (float)skill.GetParameter() / 100f);
				}
				return bySkill;
			}
		}

		public int StaminaByProtector
		{
			get
			{
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.StaminaGrowth);
			}
		}

		public int Stamina
		{
			get
			{
				return BaseStamina + StaminaBySkill + StaminaByProtector;
			}
		}

		public int BaseHpMax
		{
			get
			{
				return MasterData.BaseHp + _hpMaxLvBonus + UnityEngine.Mathf.FloorToInt(_hpMaxJobBonus);
			}
		}

		/// <summary>
		/// Unlike the other stats, max HP has no protector term: it is the base value plus the
		/// HP_PLUS percentage share.
		/// </summary>
		public int HpMax
		{
			get
			{
				int bySkill = 0;
				SkillEntity skill = GetLearnedSkill("HP_PLUS");
				if (skill != null)
				{
					bySkill = Mathf.CeilToInt(BaseHpMax * (float)skill.GetParameter() / 100f);
				}

				return BaseHpMax + bySkill;
			}
		}

		public int BaseAgility
		{
			get
			{
				return MasterData.BaseAgility + _agilityLvBonus + UnityEngine.Mathf.FloorToInt(_agilityJobBonus);
			}
		}

		public int AgilityBySkill
		{
			get
			{
				int bySkill = 0;
				SkillEntity skill = GetLearnedSkill("NERVE_PLUS");
				if (skill != null)
				{
					bySkill = Mathf.CeilToInt(BaseAgility * (float)skill.GetParameter() / 100f);
				}
				return bySkill;
			}
		}

		public int AgilityByProtector
		{
			get
			{
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.AgilityGrowth);
			}
		}

		public int Agility
		{
			get
			{
				return BaseAgility + AgilityBySkill + AgilityByProtector;
			}
		}

		public int BaseAccuracy
		{
			get
			{
				return MasterData.BaseAccuracy + _accuracyLvBonus + UnityEngine.Mathf.FloorToInt(_accuracyJobBonus);
			}
		}

		/// <summary>
		/// The accuracy, critical-rate and dodge skills add their parameter as a flat amount
		/// instead of as a percentage of the base.
		/// </summary>
		public int AccuracyBySkill
		{
			get
			{
				int bySkill = 0;
				SkillEntity skill = GetLearnedSkill("HITRATE_PLUS");
				if (skill != null)
				{
					bySkill = skill.GetParameter();
				}
				return bySkill;
			}
		}

		public int AccuracyByProtector
		{
			get
			{
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.AccuracyGrowth);
			}
		}

		/// <summary>
		/// The implant values are added only to Accuracy and Dodge.
		/// </summary>
		public int Accuracy
		{
			get
			{
				return BaseAccuracy + _accuracyImplant + AccuracyBySkill + AccuracyByProtector;
			}
		}

		public int BaseCriticalRate
		{
			get
			{
				return MasterData.BaseCriticalRate + _criticalRateLvBonus + UnityEngine.Mathf.FloorToInt(_criticalRateJobBonus);
			}
		}

		public int CriticalRate
		{
			get
			{
				int sumProtector = GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.CriticalRateGrowth);
				SkillEntity skill = GetLearnedSkill("SATISFACTION");
				int bySkill = (skill != null) ? skill.GetParameter() : 0;
				return BaseCriticalRate + bySkill + sumProtector;
			}
		}

		public int BaseDodge
		{
			get
			{
				return MasterData.BaseDodge + _dodgeLvBonus + UnityEngine.Mathf.FloorToInt(_dodgeJobBonus);
			}
		}

		public int DodgeBySkill
		{
			get
			{
				int bySkill = 0;
				SkillEntity skill = GetLearnedSkill("SURVIVAL_INSTINCT");
				if (skill != null)
				{
					bySkill += skill.GetParameter();
				}
				return bySkill;
			}
		}

		/// <summary>
		/// Protector dodge reads the DodgeRate field, not a growth field as the other stat sums do.
		/// </summary>
		public int DodgeByProtector
		{
			get
			{
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.DodgeRate);
			}
		}

		public int Dodge
		{
			get
			{
				return BaseDodge + _dodgeImplant + DodgeBySkill + DodgeByProtector;
			}
		}

		/// <summary>
		/// Resistances come only from equipped protectors, summed per element; with nothing
		/// equipped each one is 0.
		/// </summary>
		public int PhysicalResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.PhysicalResistance) + sum;
			}
		}

		public int FireResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.FireResistance) + sum;
			}
		}

		public int BeamResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.BeamResistance) + sum;
			}
		}

		public int LightningResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.LightningResistance) + sum;
			}
		}

		public int SonicResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.SonicResistance) + sum;
			}
		}

		public int ColdResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.ColdResistance) + sum;
			}
		}

		public int InstadeathResistance
		{
			get
			{
				int sum = 0;
				return GetAllProtectors().Sum((Item.ItemHumanProtectorEntity x) => x.MasterData.InstadeathResistance) + sum;
			}
		}

		// 呼び出し側で GameManager.UpdateBreakaway() すること
		public void SetCustomName(string newName)
		{
			_customName = newName;
		}

		/// <summary>
		/// Takes the level from the master experience table for this character's level type and
		/// caps it at LevelMax; e.g. a table level of 105 with LevelMax 99 returns 99.
		/// </summary>
		public int ConvertExpToLevel()
		{
			MmCharacter.Param masterData = Singleton<MasterManager>.Instance.Characters.Find(_pcId);
			return Mathf.Min(Singleton<MasterManager>.Instance.Levels.GetLevel(MasterData.LevelType, _exp), LevelMax);
		}

		/// <summary>
		/// Applies one round of stat growth, job growth and skill points for each level crossed.
		/// When useMetafin is positive it replaces the current level as the starting point, so
		/// every level above it, up to the new level, counts as gained.
		/// </summary>
		public void AddExp(int exp, int useMetafin = -1)
		{
			int oldLevelByMetafin = (useMetafin > 0) ? useMetafin : ConvertExpToLevel();
			_exp += exp;
			// The new level is capped by LevelMax, so experience beyond the cap adds no growth.
			int newLevel = ConvertExpToLevel();
			// Level upped if newExp >= nextExp
			if (oldLevelByMetafin < newLevel)
			{
				// Levels are processed one at a time so that GetGrowth sees the level being
				// reached and a stat total that includes earlier iterations' gains; e.g. going
				// from 4 to 6 runs growth for 5 and then for 6.
				while (oldLevelByMetafin < newLevel)
				{
					oldLevelByMetafin++;
					// _masterData is loaded by this point because ConvertExpToLevel read
					// MasterData above. The current value passed in leaves out the job bonus, so
					// random level growth tracks the master curve alone.
					_strengthLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseStrength, _masterData.StrengthGrowth, MasterData.BaseStrength + _strengthLvBonus);
					_staminaLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseStamina, _masterData.StaminaGrowth, MasterData.BaseStamina + _staminaLvBonus);
					_hpMaxLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseHp, _masterData.HpGrowth, MasterData.BaseHp + _hpMaxLvBonus);
					_agilityLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseAgility, _masterData.AgilityGrowth, MasterData.BaseAgility + _agilityLvBonus);
					_accuracyLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseAccuracy, _masterData.AccuracyGrowth, MasterData.BaseAccuracy + _accuracyLvBonus);
					_criticalRateLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseCriticalRate, _masterData.CriticalRateGrowth, MasterData.BaseCriticalRate + _criticalRateLvBonus);
					_dodgeLvBonus += GetGrowth(oldLevelByMetafin, _masterData.BaseDodge, _masterData.DodgeGrowth, MasterData.BaseDodge + _dodgeLvBonus);

					// Job growth adds fixed fractional amounts each level, with no randomness.
					MmJob.Param job = Singleton<MasterManager>.Instance.Jobs.Find(MasterData.JobId);
					_strengthJobBonus += job.StrengthGrowth;
					_staminaJobBonus += job.StaminaGrowth;
					_hpMaxJobBonus += job.HpGrowth;
					_agilityJobBonus += job.AgilityGrowth;
					_accuracyJobBonus += job.AccuracyGrowth;
					_criticalRateJobBonus += job.CriticalRateGrowth;
					_dodgeJobBonus += job.DodgeGrowth;

					// DOG and PC009 earn 1 skill point per level; every other character earns 2.
					AddSkillPoint((_pcId == "DOG" || _pcId == "PC009") ? 1 : 2);
				}
			}

			// トロフィー解除執行
			if (newLevel >= 91)
			{
				// This is checked on every call, not only when a level was gained, so any
				// experience gain at level 91 or above requests this unlock again.
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_X13IRT8S");
			}
		}

		/// <summary>
		/// Returns the random gain that moves currentValue toward the curve baseValue + (nextLevel
		/// - 1) * avgGrouth. Example: nextLevel 5, base 10, growth 2.5 and current 18 give max 20
		/// and min Floor(19) = 19. Random.Range(18, 21) picks 18 to 20, and anything below 19 is
		/// raised to 19, so the gain is 1 or 2.
		/// </summary>
		private int GetGrowth(
			int nextLevel,
			int baseValue,
			float avgGrouth,
			int currentValue)
		{
			int max = UnityEngine.Mathf.FloorToInt((nextLevel - 1) * avgGrouth + baseValue);
			// The floor is 90% of the expected growth, so a stat that has fallen behind is raised
			// to at least this value.
			int min = UnityEngine.Mathf.FloorToInt((nextLevel - 1) * avgGrouth * 0.9f + baseValue);
			// Unity's integer Random.Range excludes its upper bound, hence max + 1.
			int val = UnityEngine.Random.Range(currentValue, max + 1);
			int nextValue = ((val < min) ? min : val);
			return nextValue - currentValue;
		}


		// SkillTrees /////////////////////////////////////////////////////////

		public IReadOnlyList<MmSkillTree.TreeNode> GetLearnableSkills()
		{
			List<MmSkillTree.TreeNode> result = new List<MmSkillTree.TreeNode>();

			foreach (MmSkillTree.Param master in Singleton<MasterManager>.Instance.SkillTrees.List)
			{
				result.AddRange(master.Nodes.Where
				(
					x =>
					{
						if (x.RestrictType == MmSkillTree.SkillTreeRestrictType.NONE) return true;
						if (x.RestrictType == MmSkillTree.SkillTreeRestrictType.JOB && x.RestrictedTo == MasterData.JobId) return true;
						// int.Parse throws a FormatException if a SEX restriction does not start
						// with a digit.
						if (x.RestrictType == MmSkillTree.SkillTreeRestrictType.SEX && int.Parse(x.RestrictedTo.Substring(0, 1)) == (int)MasterData.Sex) return true;
						if (x.RestrictType == MmSkillTree.SkillTreeRestrictType.CHARACTER && x.RestrictedTo == MasterData.PcId) return true;
						return false;
					}
				));
			}

			return result;
		}

		public void AddSkillPoint(int point)
		{
			_skillPoint += point;
		}

		/// <summary>
		/// Raises a skill by one step, learning it if absent. The cost is checked against skill
		/// points, or against the count of HOID_NEPH_MATERIAL items when nephtechFlag is set, or
		/// against a budget of 1 when forceDeal is set; forceDeal also skips deducting the cost. An
		/// unmet requirement throws InvalidProgramException before the skill list or step is
		/// changed.
		/// </summary>
		public void DealSkillPoint(string skillId, bool nephtechFlag = false, bool forceDeal = false)
		{
			IReadOnlyList<MmSkillTree.TreeNode> learnables = GetLearnableSkills();

			MmSkillTree.TreeNode[] result;
			// DC001 and PC009 use only nodes restricted to their own id, so a skill with the same
			// id from a general or job tree is ignored for them.
			if (PcId == "DC001")
			{
				result = learnables.Where(x => x.SkillId == skillId && x.RestrictedTo == "DC001").ToArray();
			}
			else if (PcId == "PC009")
			{
				result = learnables.Where(x => x.SkillId == skillId && x.RestrictedTo == "PC009").ToArray();
			}
			else
			{
				result = learnables.Where(x => x.SkillId == skillId).ToArray();
			}

			MmSkillTree.TreeNode node;
			// When several trees offer the skill, the first match wins, in skill-tree list order
			// and then node order.
			if (result.Length > 1)
			{
				// 検索結果が２つ以上の場合は、最初の１つを採択する
				node = result[0];
			}
			else if (result.Length == 1)
			{
				// 検索結果が1つだけの場合はそれを採択する
				node = result[0];
			}
			else
			{
				// 検索結果が無い場合は、何もしない
				return;
			}

			SkillEntity entity = GetLearnedSkill(skillId);
			int requiredSkillPoint;
			int setSkillPoint = this._skillPoint;
			if(forceDeal) {
				setSkillPoint = 1;
			}else
			if(nephtechFlag) {
				// The material count doubles as the budget; with none held it is 0, so any step
				// costing a point throws.
				setSkillPoint = Singleton<Core.GameManager>.Instance.HasItem("HOID_NEPH_MATERIAL") ? (int)Singleton<Core.GameManager>.Instance.GetItemCount("HOID_NEPH_MATERIAL") : 0;
			}
			if (entity == null)
			{
				//スキルを修得したことがない
				if (setSkillPoint < node.RequiredPoints[0])
				{
					throw new System.InvalidProgramException(
						string.Format(
							"not enough skillPoint. _skillPoint={0} required={1}", setSkillPoint, node.RequiredPoints[0]));
				}


				if (Level < node.RequiredLevels[0])
				{
					throw new System.InvalidProgramException(
						string.Format(
							"not enough pc level. Level={0} required={1}", Level, node.RequiredLevels[0]));
				}

				// 新規登録
				entity = new SkillEntity(skillId);
				this._learnedSkills.Add(entity);

				requiredSkillPoint = node.RequiredPoints[0];
			}
			else
			{
				//スキルを以前修得していた
				int nextStep = entity.GetMasteringStep() + 1;

				// nextStep indexes RequiredPoints and RequiredLevels for the step being bought,
				// while node.MasteringStep is the step count. With 3 steps, a skill at step 2
				// gives nextStep 3 and is rejected as fully mastered.
				if (nextStep >= node.MasteringStep)
				{
					throw new System.InvalidProgramException(
						string.Format(
							"already mastered skill. nextStep(index)={0} node.MasteringStep={1}", nextStep, node.MasteringStep));
				}

				if (setSkillPoint < node.RequiredPoints[nextStep])
				{
					throw new System.InvalidProgramException(
						string.Format(
							"not enough skillPoint. _skillPoint={0} required={1}", _skillPoint, node.RequiredPoints[nextStep]));
				}

				if (Level < node.RequiredLevels[nextStep])
				{
					throw new System.InvalidProgramException(
						string.Format(
							"not enough pc level. Level={0} required={1}", Level, node.RequiredLevels[nextStep]));
				}

				requiredSkillPoint = node.RequiredPoints[nextStep];

				// Incremented only after every check has passed.
				entity.IncreaseMasteringStep();
			}

			if (!forceDeal)
			{
				if (nephtechFlag)
				{
					// インベントリからアイテムを減らす
					IReadOnlyList<Item.ItemEntityBase> entities = Singleton<GameManager>.Instance.GetInventoryItems("HOID_NEPH_MATERIAL");
					// Removes one material item per point from the start of the inventory list;
					// the budget check above compared the cost with GetItemCount.
					for (int i = 0; i < requiredSkillPoint; i++)
					{
						Singleton<GameManager>.Instance.RemoveItemFromInventory(entities[i]);
					}

					this._nephtechPointUsed += requiredSkillPoint;
				}
				else
				{
					this._skillPoint -= requiredSkillPoint;
					this._skillPointUsed += requiredSkillPoint;
				}
			}

			// Trophy checks run even for forced deals, but the nephtech trophy is requested only
			// for a paid nephtech step.
			this.UpdateTrophiesRelatedSkill(nephtechFlag && !forceDeal);
		}

		/// <summary>
		/// Returns null when the skill was never learned; otherwise returns the first entry with
		/// that id.
		/// </summary>
		public SkillEntity GetLearnedSkill(string skillId)
		{
			var result = _learnedSkills.Where(x => x.SkillId == skillId).ToArray();
			if (result.Length == 0) return null;

			return result[0];
		}

		/// <summary>
		/// Returns the field's own list, not a copy, so later learning or resets are visible
		/// through it.
		/// </summary>
		public IReadOnlyList<SkillEntity> GetAllLearnedSkills()
		{
			return _learnedSkills;
		}

		/// <summary>
		/// Undoes either normal skills (normalSkill true) or nephtech skills (false). It removes
		/// learned skills of that kind, re-adds the character's initial skills of that kind at
		/// their listed level, and refunds what was spent. A skill counts as nephtech when its id
		/// appears in the STID_NEPHTECH tree.
		/// </summary>
		public void ResetLearnedSkills(bool normalSkill)
		{
			var nephtechList = Singleton<MasterManager>.Instance.SkillTrees.Find("STID_NEPHTECH").Nodes.Select(x => x.SkillId).ToList();

			// Iterates backwards so that RemoveAt does not shift entries still to be visited.
			for (int i = this._learnedSkills.Count - 1; i >= 0; i--)
			{
				var skill = this._learnedSkills[i];
				if (normalSkill)
				{
					if (!nephtechList.Contains(skill.SkillId)) this._learnedSkills.RemoveAt(i);
				}
				else
				{
					if (nephtechList.Contains(skill.SkillId)) this._learnedSkills.RemoveAt(i);
				}
			}

			foreach (var skill in MasterData.InitialSkills)
			{
				if (normalSkill)
				{
					if (!nephtechList.Contains(skill.SkillId))
					{
						var ss = new SkillEntity(skill.SkillId);
						this._learnedSkills.Add(ss);
						for (int j = 1; j < skill.Level; j++)
						{
							ss.IncreaseMasteringStep();
						}
					}
				}
				else
				{
					if (nephtechList.Contains(skill.SkillId))
					{
						var ss = new SkillEntity(skill.SkillId);
						this._learnedSkills.Add(ss);
						for (int j = 1; j < skill.Level; j++)
						{
							ss.IncreaseMasteringStep();
						}
					}
				}
			}

			if (normalSkill)
			{
				this._skillPoint += this._skillPointUsed;
				this._skillPointUsed = 0;
			}
			else
			{
				// Refunds one newly created material item for each nephtech point spent.
				for (int i = 0; i < this._nephtechPointUsed; i++)
				{
					Singleton<Core.GameManager>.Instance.AddItemIntoInventory(
						Item.ItemHumanOtherEntity.Create("HOID_NEPH_MATERIAL"));
				}
				this._nephtechPointUsed = 0;
			}

			// Removing HP_PLUS can lower HpMax, so current HP is clamped down; it is never raised
			// here.
			this.Hp = System.Math.Min(this.Hp, this.HpMax);
		}



		// Weapons, Protectors ////////////////////////////////////////////////

		public void EquipWeapon(int index, Item.ItemHumanWeaponEntity entity)
		{
			(GetWeapon(index) as IHumanOwnership)?.SetOwner(null);
			// The previous item's owner is cleared before the id is overwritten, because
			// afterwards GetWeapon would resolve to the new item.
			_weapons[index] = entity.EntityId;
			(entity as IHumanOwnership).SetOwner(this);
		}

		public void EquipWeapon(int index, string entityId)
		{
			Item.ItemHumanWeaponEntity entity = Singleton<GameManager>.Instance.GetHumanWeaponEntity(entityId);
			EquipWeapon(index, entity);
		}

		public void UnEquipWeapon(int index)
		{
			(GetWeapon(index) as IHumanOwnership)?.SetOwner(null);
			// Clears the slot with an empty string, which GetWeapon treats as empty.
			_weapons[index] = "";
		}

		public void EquipProtector(ProtectorType type, Item.ItemHumanProtectorEntity entity)
		{
			(GetProtector(type) as IHumanOwnership)?.SetOwner(null);
			_protectors[(int)type] = entity.EntityId;
			(entity as IHumanOwnership).SetOwner(this);
		}

		public void EquipProtector(ProtectorType type, string entityId)
		{
			Item.ItemHumanProtectorEntity entity = Singleton<GameManager>.Instance.GetHumanProtectorEntity(entityId);
			EquipProtector(type, entity);
		}

		public void UnEquipProtector(ProtectorType type)
		{
			(GetProtector(type) as IHumanOwnership)?.SetOwner(null);
			_protectors[(int)type] = "";
		}

		/// <summary>
		/// An empty slot gives null without a lookup; a set id goes straight to GameManager, whose
		/// result is returned as is.
		/// </summary>
		public Item.ItemHumanWeaponEntity GetWeapon(int index)
		{
			if (string.IsNullOrEmpty(_weapons[index])) return null;

			return Singleton<GameManager>.Instance.GetHumanWeaponEntity(_weapons[index]);
		}

		/// <summary>
		/// Compares the selection's data1, cast to a weapon, against both slots with ==; returns -1
		/// when neither matches.
		/// </summary>
		public int GetWeaponIndex(UI.SelectionInfo actionInfo)
		{
			Item.ItemHumanWeaponEntity selected = (Item.ItemHumanWeaponEntity)actionInfo.data1;

			//weapon0
			if (this.GetWeapon(0) == selected)
			{
				return 0;
			}

			//weapon1
			if (this.GetWeapon(1) == selected)
			{
				return 1;
			}
			return -1;
		}

		/// <summary>
		/// A null argument matches the first empty slot, because GetWeapon returns null for empty
		/// slots.
		/// </summary>
		public int GetWeaponIndex(Item.ItemHumanWeaponEntity select)
		{
			for (int i = 0; i < HumanEntity.WEAPONS_ARRAY_LENGTH; i++)
			{
				if (this.GetWeapon(i) == select)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Unlike GetWeapon, a set id that GameManager cannot resolve throws instead of returning
		/// null.
		/// </summary>
		public Item.ItemHumanProtectorEntity GetProtector(ProtectorType type)
		{
			if (string.IsNullOrEmpty(_protectors[(int)type])) return null;

			Item.ItemHumanProtectorEntity entity = Singleton<GameManager>.Instance.GetHumanProtectorEntity(_protectors[(int)type]);
			if (entity == null) throw new Exception(string.Format("_protectors[{0}] ItemHumanProtectorEntity '{1}' not exists.", type, _protectors[(int)type]));

			return entity;
		}

		public Item.ItemHumanProtectorEntity GetProtectorHead()
		{
			return GetProtector(ProtectorType.HEAD);
		}

		public Item.ItemHumanProtectorEntity GetProtectorBody()
		{
			return GetProtector(ProtectorType.BODY);
		}

		public Item.ItemHumanProtectorEntity GetProtectorHand()
		{
			return GetProtector(ProtectorType.ARM);
		}

		public Item.ItemHumanProtectorEntity GetProtectorFoot()
		{
			return GetProtector(ProtectorType.LEG);
		}

		/// <summary>
		/// Index 0 selects ACCESSORY_1; any other value selects ACCESSORY_2.
		/// </summary>
		public Item.ItemHumanProtectorEntity GetProtectorAccessory(int index)
		{
			return GetProtector((index == 0) ? ProtectorType.ACCESSORY_1 : ProtectorType.ACCESSORY_2);
		}

		/// <summary>
		/// Builds a fresh list of equipped protectors in ProtectorType order, skipping empty slots.
		/// </summary>
		public IReadOnlyList<Item.ItemHumanProtectorEntity> GetAllProtectors()
		{
			List<Item.ItemHumanProtectorEntity> result = new List<Item.ItemHumanProtectorEntity>();

			foreach (ProtectorType index in Enum.GetValues(typeof(ProtectorType)))
			{
				Item.ItemHumanProtectorEntity entity = GetProtector(index);
				if (entity != null) result.Add(entity);
			}

			return result;
		}



		// Vehicle ////////////////////////////////////////////////////////////

		public VehicleEntity GetVehicle()
		{
			// Resolves the vehicle currently being ridden; null when on foot.
			if (string.IsNullOrEmpty(_ridingVehicleId)) return null;

			return Singleton<GameManager>.Instance.GetVehicleEntity(_ridingVehicleId, false);
		}

		/// <summary>
		/// _lastVehicleId is the vehicle associated with this character. It survives OutVehicle and
		/// changes only through IntoVehicle, ChangeVehicleAssociation or DisAssociationVehicle.
		/// </summary>
		public VehicleEntity GetLastVehicle()
		{
			if (string.IsNullOrEmpty(_lastVehicleId)) return null;

			return Singleton<GameManager>.Instance.GetVehicleEntity(_lastVehicleId, false);
		}

		public bool IsRiding
		{
			get
			{
				return string.IsNullOrEmpty(_ridingVehicleId) == false;
			}
		}

		/// <summary>
		/// True only when the associated vehicle exists, is in the current scene and has a game
		/// object, and some exit point has a NavMesh path to the character no longer than
		/// RIDE_DISTANCE_LIMIT. Any exception along the way results in false.
		/// </summary>
		public bool CanRide
		{
			get
			{
				if (string.IsNullOrEmpty(_lastVehicleId)) return false;

				try
				{
					// ロスト
					VehicleEntity vehicle = Singleton<GameManager>.Instance.GetVehicleEntity(_lastVehicleId, false);
					if (vehicle == null) return false;

					// 別シーン
					if (vehicle.LastSceneName != Singleton<GameManager>.Instance.LastSceneName) return false;

					// 車両実体なし
					VehicleBrain brain = Singleton<GameManager>.Instance.FindVehicleGameObject(vehicle);
					if (brain == null) return false;

					Vector3 dest = vehicle.LastPosition;

					Vector3 human = this.LastPosition;

					// 降りていて、リーダーでなく、戦闘行動中でなければ、リーダーの位置で判定する
					if (this.IsRiding == false && Singleton<GameManager>.Instance.GetLeaderHumanEntity(false) != this && this.Hp > 0 && Singleton<GameManager>.Instance.FindHumanGameObject(this).GetComponent<BattleBrainBase>().IsInBattleActionSequence() == false)
					{
						// FindHumanGameObject is reached only for a non-leader who is on foot with
						// HP above 0; if that lookup or its component fails, the catch below turns
						// it into false.
						human = Singleton<GameManager>.Instance.GetLeaderHumanEntity(false).LastPosition;
					}

					// Exit points are locator transforms under __EXIT_POINTS on the vehicle
					// object; the first one within range returns true.
					foreach (Transform point in LocatorFinder.Find(brain.gameObject, "__EXIT_POINTS", true, 0))
					{
						UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
						// The area mask -1 allows every NavMesh area; a failed path moves on to
						// the next exit point.
						if (UnityEngine.AI.NavMesh.CalculatePath(point.position, human, -1, path))
						{
							float distance = 0;
							// Starts from the exit point where the path begins, so the first leg
							// measures from the exit point to the first corner.
							Vector3 prevCorner = point.position;

							for (int i = 0; i < path.corners.Length; i++)
							{
								distance += Vector3.Distance(prevCorner, path.corners[i]);
								prevCorner = path.corners[i];
							}

							// This uses the float Const.Get on path length, while IntoVehicle
							// compares straight-line distance with Const.GetInt of the same key.
							if (distance <= Const.Get("RIDE_DISTANCE_LIMIT"))
							{
								return true;
							}
						}
					}
				}
				catch (Exception)
				{
					// 試す分には問題ないので、エラーは潰す。
				}

				return false;
			}
		}

		/// <summary>
		/// Associates this character with a vehicle and returns the vehicle's previous owner, if
		/// any. When another character held it, the two swap: e.g. A with V1 taking V2 from B ends
		/// with A on V2 and B on V1, each getting out first if riding. An empty id clears the
		/// association without a swap and without getting out.
		/// </summary>
		public HumanEntity ChangeVehicleAssociation(string vehicleEntityId)
		{
			HumanEntity prevOwner = null;

			if (string.IsNullOrEmpty(vehicleEntityId) == false)
			{
				VehicleEntity vehicle = Singleton<GameManager>.Instance.GetVehicleEntity(vehicleEntityId, false);

				// 既に他の人物に紐付いている車両の場合
				prevOwner = Singleton<GameManager>.Instance.FindVehicleGetOwner(vehicleEntityId);
				if (prevOwner != null)
				{
					// Saved before DisAssociationVehicle clears it so it can be handed to the
					// previous owner; if it is empty, that owner ends up with no vehicle.
					string prevPartnerVehicleId = this._lastVehicleId;
					if (prevOwner.GetLastVehicle() != null)
					{
						prevOwner.DisAssociationVehicle();
					}
					if (!string.IsNullOrEmpty(this._lastVehicleId))
					{
						DisAssociationVehicle();
					}
					// 自分の車両を前の所有者に付け替える
					prevOwner.ChangeVehicleAssociation(prevPartnerVehicleId);
				}
			}

			_lastVehicleId = vehicleEntityId;

			return prevOwner;
		}

		/// <summary>
		/// Unless force is set, this refuses when the saved positions are farther apart than
		/// RIDE_DISTANCE_LIMIT in a straight line. On success it sets the driver, records both the
		/// riding and the associated vehicle, and marks the player transform dirty.
		/// </summary>
		public bool IntoVehicle(string vehicleEntityId, bool force = false)
		{
			VehicleEntity vehicle = Singleton<GameManager>.Instance.GetVehicleEntity(vehicleEntityId, false);
			if (force == false)
			{
				if ((this.LastPosition - vehicle.LastPosition).magnitude > Const.GetInt("RIDE_DISTANCE_LIMIT"))
				{
					return false;
				}
			}
			(vehicle as IHumanDrivable).SetDriver(this);
			this._ridingVehicleId = vehicleEntityId;
			this._lastVehicleId = vehicleEntityId;

			Singleton<GameManager>.Instance.SetDirtyPlayerTransform();

			return true;
		}

		/// <summary>
		/// Clears only the riding id; the association in _lastVehicleId stays, and CanRide checks
		/// it later.
		/// </summary>
		public bool OutVehicle()
		{
			(Singleton<GameManager>.Instance.GetVehicleEntity(_ridingVehicleId, false) as IHumanDrivable).SetDriver(null);
			this._ridingVehicleId = "";

			Singleton<GameManager>.Instance.SetDirtyPlayerTransform();

			return true;
		}

		/// <summary>
		/// Gets out first if riding, then drops the association.
		/// </summary>
		public bool DisAssociationVehicle()
		{
			if (IsRiding)
			{
				OutVehicle();
			}
			this._lastVehicleId = "";
			return true;
		}


		/// <summary>
		/// As an explicit interface implementation, this is callable only through a
		/// GameManager.IHumanBreakaway reference, so Breakaway stays read-only to other callers.
		/// </summary>
		void GameManager.IHumanBreakaway.SetBreakaway(bool breakaway)
		{
			_breakaway = breakaway;
		}

		/// <summary>
		/// Stops incrementing at int.MaxValue so the counter cannot overflow, and then also skips
		/// UpdateLikeability; returns the count either way.
		/// </summary>
		public int AddLikeabilityUpCount()
		{
			if (int.MaxValue > _likeabilityUpCount)
			{
				_likeabilityUpCount++;
				LikeabilityUtils.UpdateLikeability(_pcId);
			}
			return _likeabilityUpCount;
		}

		/// <summary>
		/// Rechecks skill trophies across the whole roster, not just this character: self-learned
		/// skill totals of 10, 30 and 50, a per-tree mastery sum threshold, and a trophy for a paid
		/// nephtech step.
		/// </summary>
		private void UpdateTrophiesRelatedSkill(bool isDealToNephtech)
		{
			var allHumans = Singleton<GameManager>.Instance.GetAllHumanEntities(true);

			// トロフィー解除執行（総合スキル習得数）
			int skillLearnSum = 0;
			foreach (var human in allHumans)
			{
				// Initial skills are left out of the count, even if they were raised further
				// later.
				int learnedCount = GetLearnedSkillsByPlayerself(human).Count;
				skillLearnSum += learnedCount;
			}

			if (skillLearnSum >= 10) Singleton<GameManager>.Instance.UnlockTrophy("MMXR_6OE2ER8C");
			if (skillLearnSum >= 30) Singleton<GameManager>.Instance.UnlockTrophy("MMXR_T2T9OXH9");
			if (skillLearnSum >= 50) Singleton<GameManager>.Instance.UnlockTrophy("MMXR_RFNRAH7E");


			foreach (var human in allHumans)
			{
				var allMmNodesList = Singleton<MasterManager>.Instance.SkillTrees.List;
				foreach (var tree in allMmNodesList)
				{
					// そのキャラが修得目指して良いスキル一覧の抽出に成功したら
					List<MmSkillTree.TreeNode> restrictionAreaDecided = new List<MmSkillTree.TreeNode>();
					// Uses the same restriction rules as GetLearnableSkills, applied to the human
					// being checked rather than to this character.
					foreach (var node in tree.Nodes)
					{
						if (node.RestrictType == MmSkillTree.SkillTreeRestrictType.NONE)
						{
							restrictionAreaDecided.Add(node);
						}
						else if (node.RestrictType == MmSkillTree.SkillTreeRestrictType.JOB && human.JobId == node.RestrictedTo)
						{
							restrictionAreaDecided.Add(node);
						}
						else if (node.RestrictType == MmSkillTree.SkillTreeRestrictType.CHARACTER && human.PcId == node.RestrictedTo)
						{
							restrictionAreaDecided.Add(node);
						}
						else if (node.RestrictType == MmSkillTree.SkillTreeRestrictType.SEX && (int)human.Sex == int.Parse(node.RestrictedTo.Substring(0, 1)))
						{
							restrictionAreaDecided.Add(node);
						}
					}

					if (restrictionAreaDecided.Count > 0)
					{
						// 少なくともその条件下において、習得目指して良いスキルがあるならば
						var skillEntities = restrictionAreaDecided.Where(x => human.GetLearnedSkill(x.SkillId) != null);
						// Each learned node contributes its step + 1; e.g. skills at steps 0 and 2
						// in one tree sum to 1 + 3 = 4, which is compared with the
						// UNLOCK_TROPHY_SYWN9WU4_LV_THREHOLD constant.
						if (skillEntities.Count() > 0)
						{
							// 少なくともその条件下において、習得済みのスキルが一つ以上あり、その習得段階の総和が指定値を上回った場合
							if (skillEntities.Sum(x => human.GetLearnedSkill(x.SkillId).GetMasteringStep() + 1) >= Const.GetInt("UNLOCK_TROPHY_SYWN9WU4_LV_THREHOLD"))
							{
								Singleton<GameManager>.Instance.UnlockTrophy("MMXR_SYWN9WU4");
								// Leaves only this human's tree loop after the unlock; the
								// remaining humans are still checked.
								break;
							}
						}
					}
				}
			}

			if (isDealToNephtech) Singleton<GameManager>.Instance.UnlockTrophy("MMXR_KH9G2T3S");
		}

		/// <summary>
		/// Returns the learned skills whose id is not among the character's initial skills in
		/// master data.
		/// </summary>
		private static List<SkillEntity> GetLearnedSkillsByPlayerself(HumanEntity human)
		{
			var initialSkillMaster = Singleton<MasterManager>.Instance.Characters.Find(human.PcId);
			var allSkillEntities = human.GetAllLearnedSkills();

			List<string> initialSkills = initialSkillMaster.InitialSkills.Select(x => x.SkillId).ToList();
			return allSkillEntities.Where(x => !initialSkills.Contains(x.SkillId)).ToList();
		}

	}
}
