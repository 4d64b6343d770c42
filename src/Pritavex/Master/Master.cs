/*
 * Defines master-data record types: each Mm class derives from MasterData and nests a Param built
 * from one flat table row by its constructor. The constructors turn the row's codes into typed
 * values as they store them: a leading digit or two becomes an enum, three floats become a Color
 * via HSV, Euler angles become a Quaternion, and numbered columns are packed into fixed-size
 * arrays. Localized text is picked at read time by indexing per-language arrays with the
 * GameManager language. MmFlag and MmItemHumanOther keep lists of column names whose positions
 * index into each row's arrays. Their lookups return a default value when the column name or the
 * row id is absent.
 */
using System;
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
	/// <summary>
	/// Enemy master data; one Param per enemy row, holding stats, resistances, sight and AI
	/// settings, drops and display-library placement.
	/// </summary>
	public class MmEnemy : MasterData<MmEnemy.Param>
	{
		/// <summary>
		/// The constructor maps a row's leading digit to these members by position, so KANZEN_R is
		/// 0 and KAHEN_R is 7; reordering or inserting members changes which pattern existing data
		/// selects.
		/// </summary>
		[Serializable]
		public enum ActPattern
		{
			KANZEN_R,
			SAKA_R,
			GAKE_R,
			HIMO_R,
			KANZEN_K,
			NIJYU_K,
			KANZEN_K2,
			KAHEN_R
		}

		[Serializable]
		public class Param : IMasterDataParam
		{
			[SerializeField]
			private string _enemyId;

			[SerializeField]
			private string _onenessId;

			[SerializeField]
			private string[] _names;

			[SerializeField]
			private string _assetName;

			[SerializeField]
			private float _scaleMin;

			[SerializeField]
			private float _scaleMax;

			/// <summary>
			/// Holds the RGB result of the constructor's HSV conversion, not the three raw inputs.
			/// </summary>
			[SerializeField]
			private Color _baseColor;

			[SerializeField]
			private string _effectId;

			[SerializeField]
			private string _battleBGM;

			[SerializeField]
			private int _hpMax;

			[SerializeField]
			private int _attack;

			[SerializeField]
			private int _defend;

			[SerializeField]
			private int _neutralizeAttackThreshold;

			[SerializeField]
			private int _agility;

			[SerializeField]
			private int _accuracy;

			[SerializeField]
			private int _criticalRate;

			[SerializeField]
			private int _dodge;

			[SerializeField]
			private string _species;

			[SerializeField]
			private string _defenceType;

			[SerializeField]
			private bool _sonz;

			[SerializeField]
			private int _physicalResistance;

			[SerializeField]
			private int _fireResistance;

			[SerializeField]
			private int _beamResistance;

			[SerializeField]
			private int _lightningResistance;

			[SerializeField]
			private int _sonicResistance;

			[SerializeField]
			private int _coldResistance;

			[SerializeField]
			private int _instadeathResistance;

			[SerializeField]
			private string _battleInAttackType;

			[SerializeField]
			private float _eyesightDistance;

			[SerializeField]
			private float _eyesightAngle;

			[SerializeField]
			private float _sightlessKeepTime;

			[SerializeField]
			private float _distancingLimit;

			[SerializeField]
			private float _cautionTimeBySecond;

			[SerializeField]
			private bool _neverBattle;

			[SerializeField]
			private bool _noncooperative;

			[SerializeField]
			private bool _seekHelp;

			[SerializeField]
			private MmEnemy.ActPattern _actPattern;

			/// <summary>
			/// Always six slots, filled from the constructor's enemyActId1 to enemyActId6 arguments
			/// in order.
			/// </summary>
			[SerializeField]
			private string[] _enemyActIds = new string[6];

			[SerializeField]
			private string _dynamicFlagId;

			/// <summary>
			/// Always five slots, filled from dynamicEnemyId0 to dynamicEnemyId4.
			/// </summary>
			[SerializeField]
			private string[] _dynamicEnemyIds = new string[5];

			[SerializeField]
			private int _exp;

			[SerializeField]
			private int _gold;

			/// <summary>
			/// Always three slots, filled from itemSupplierId1 to itemSupplierId3.
			/// </summary>
			[SerializeField]
			private string[] _itemSupplierId = new string[3];

			[SerializeField]
			private Vector3 _libraryPosition;

			[SerializeField]
			private float _libraryScale;

			/// <summary>
			/// Built from three Euler angles in the constructor rather than stored as four raw
			/// components.
			/// </summary>
			[SerializeField]
			private Quaternion _libraryRotation;

			[SerializeField]
			private string[] _descriptions;

			public string Id
			{
				get
				{
					return _enemyId;
				}
			}

			public string EnemyId => _enemyId;

			public string OnenessId => _onenessId;

			/// <summary>
			/// Re-reads the current language on every access, so a language change shows up without
			/// rebuilding the row; _names needs an entry at every index the language value can
			/// take, or the read throws.
			/// </summary>
			public string Name => _names[(int)Singleton<GameManager>.Instance.Language];

			public string AssetName => _assetName;

			public float ScaleMin => _scaleMin;

			public float ScaleMax => _scaleMax;

			public Color BaseColor => _baseColor;

			public string EffectId => _effectId;

			public string BattleBGM => _battleBGM;

			public int HpMax => _hpMax;

			public int Attack => _attack;

			public int Defend => _defend;

			public int NeutralizeAttackThreshold => _neutralizeAttackThreshold;

			public int Agility => _agility;

			public int Accuracy => _accuracy;

			public int CriticalRate => _criticalRate;

			public int Dodge => _dodge;

			public string Species => _species;

			public string DefenceType => _defenceType;

			public bool SoNz => _sonz;

			public int PhysicalResistance => _physicalResistance;

			public int FireResistance => _fireResistance;

			public int BeamResistance => _beamResistance;

			public int LightningResistance => _lightningResistance;

			public int SonicResistance => _sonicResistance;

			public int ColdResistance => _coldResistance;

			public int InstadeathResistance => _instadeathResistance;

			public string BattleInAttackType => _battleInAttackType;

			public float EyesightDistance => _eyesightDistance;

			public float EyesightAngle => _eyesightAngle;

			public float SightlessKeepTime => _sightlessKeepTime;

			public float DistancingLimit => _distancingLimit;

			public float CautionTimeBySecond => _cautionTimeBySecond;

			public bool NeverBattle => _neverBattle;

			public bool Noncooperative => _noncooperative;

			public bool SeekHelp => _seekHelp;

			public MmEnemy.ActPattern ActPattern => _actPattern;

			/// <summary>
			/// Returns the backing array itself through the read-only interface, so no copy is made
			/// and the length is always six.
			/// </summary>
			public IReadOnlyList<string> EnemyActIds
			{
				get
				{
					return _enemyActIds;
				}
			}

			public string DynamicFlagId => _dynamicFlagId;

			public IReadOnlyList<string> DynamicEnemyIds
			{
				get
				{
					return _dynamicEnemyIds;
				}
			}

			public int Exp => _exp;

			public int Gold => _gold;

			public IReadOnlyList<string> ItemSupplierId
			{
				get
				{
					return _itemSupplierId;
				}
			}

			public Vector3 LibraryPosition => _libraryPosition;

			public float LibraryScale => _libraryScale;

			public Quaternion LibraryRotation => _libraryRotation;

			/// <summary>
			/// Indexed the same way as Name, so _descriptions needs the same per-language layout.
			/// </summary>
			public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];

			/// <summary>
			/// Strips a leading "NO_ATK_" (seven characters) and otherwise passes the value
			/// through: "NO_ATK_FIRE" gives "FIRE", "FIRE" stays "FIRE", and null stays null.
			/// </summary>
			public string BattleInAttackTypeID
			{
				get
				{
					if (BattleInAttackType != null && BattleInAttackType.StartsWith("NO_ATK_"))
					{
						return BattleInAttackType.Substring(7);
					}
					return BattleInAttackType;
				}
			}

			/// <summary>
			/// Argument order follows the row's column order, and callers pass positionally, so it
			/// must stay in step with the data source; r, g and b are consumed as hue, saturation
			/// and value, not as red, green and blue.
			/// </summary>
			public Param(string enemyId, string onenessId, string[] names, string assetName, float scaleMin, float scaleMax, float r, float g, float b, string effectId, string battleBGM, int hpMax, int attack, int defend, int neutralizeAttackThreshold, int agility, int accuracy, int criticalRate, int dodge, string species, string defenceType, bool sonz, int physicalResistance, int fireResistance, int beamResistance, int lightningResistance, int sonicResistance, int coldResistance, int instadeathResistance, string battleInAttackType, float eyesightDistance, float eyesightAngle, float sightlessKeepTime, float distancingLimit, float cautionTimeBySecond, bool neverBattle, bool noncooperative, bool seekHelp, string actPattern, string enemyActId1, string enemyActId2, string enemyActId3, string enemyActId4, string enemyActId5, string enemyActId6, string dynamicFlagId, string dynamicEnemyId0, string dynamicEnemyId1, string dynamicEnemyId2, string dynamicEnemyId3, string dynamicEnemyId4, int exp, int gold, string itemSupplierId1, string itemSupplierId2, string itemSupplierId3, float libraryPositionX, float libraryPositionY, float libraryPositionZ, float libraryScale, float libraryRotationX, float libraryRotationY, float libraryRotationZ, string[] descriptions)
			{
				_enemyId = enemyId;
				_onenessId = onenessId;
				_names = names;
				_assetName = assetName;
				_scaleMin = scaleMin;
				_scaleMax = scaleMax;
				// Unity converts HSV components in the 0 to 1 range to RGB; for example inputs (0,
				// 1, 1) store pure red (1, 0, 0).
				_baseColor = Color.HSVToRGB(r, g, b);
				_effectId = effectId;
				_battleBGM = battleBGM;
				_hpMax = hpMax;
				_attack = attack;
				_defend = defend;
				_neutralizeAttackThreshold = neutralizeAttackThreshold;
				_agility = agility;
				_accuracy = accuracy;
				_criticalRate = criticalRate;
				_dodge = dodge;
				_species = species;
				_defenceType = defenceType;
				_sonz = sonz;
				_physicalResistance = physicalResistance;
				_fireResistance = fireResistance;
				_beamResistance = beamResistance;
				_lightningResistance = lightningResistance;
				_sonicResistance = sonicResistance;
				_coldResistance = coldResistance;
				_instadeathResistance = instadeathResistance;
				_battleInAttackType = battleInAttackType;
				_eyesightDistance = eyesightDistance;
				_eyesightAngle = eyesightAngle;
				_sightlessKeepTime = sightlessKeepTime;
				_distancingLimit = distancingLimit;
				_cautionTimeBySecond = cautionTimeBySecond;
				_neverBattle = neverBattle;
				_noncooperative = noncooperative;
				_seekHelp = seekHelp;
				// Only the first character is parsed, so "2..." selects GAKE_R whatever follows; a
				// null, empty or non-digit leading character makes construction throw.
				_actPattern = (MmEnemy.ActPattern)int.Parse(actPattern.Substring(0, 1));
				// Columns numbered 1 to 6 land in slots 0 to 5.
				_enemyActIds[0] = enemyActId1;
				_enemyActIds[1] = enemyActId2;
				_enemyActIds[2] = enemyActId3;
				_enemyActIds[3] = enemyActId4;
				_enemyActIds[4] = enemyActId5;
				_enemyActIds[5] = enemyActId6;
				_dynamicFlagId = dynamicFlagId;
				// These columns are already numbered from 0, so each maps straight to the slot of
				// the same number.
				_dynamicEnemyIds[0] = dynamicEnemyId0;
				_dynamicEnemyIds[1] = dynamicEnemyId1;
				_dynamicEnemyIds[2] = dynamicEnemyId2;
				_dynamicEnemyIds[3] = dynamicEnemyId3;
				_dynamicEnemyIds[4] = dynamicEnemyId4;
				_exp = exp;
				_gold = gold;
				_itemSupplierId[0] = itemSupplierId1;
				_itemSupplierId[1] = itemSupplierId2;
				_itemSupplierId[2] = itemSupplierId3;
				_libraryPosition = new Vector3(libraryPositionX, libraryPositionY, libraryPositionZ);
				_libraryScale = libraryScale;
				// Angles are in degrees, applied by Unity about Z, then X, then Y.
				_libraryRotation = Quaternion.Euler(libraryRotationX, libraryRotationY, libraryRotationZ);
				_descriptions = descriptions;
			}
		}
	}
	/// <summary>
	/// Enemy action master data; each Param describes one attack's range, aiming, firing and damage
	/// settings.
	/// </summary>
	public class MmEnemyAct : MasterData<MmEnemyAct.Param>
	{
		/// <summary>
		/// Implements IAttackRangeParam, so enemy actions can be handed to code that works on that
		/// interface.
		/// </summary>
		[Serializable]
		public class Param : IMasterDataParam, IAttackRangeParam
		{
			[SerializeField]
			private string _itemId;

			[SerializeField]
			private string _effectId;

			[SerializeField]
			private int _price;

			[SerializeField]
			private int _motionNumber;

			[SerializeField]
			private RangeException _rangeException;

			[SerializeField]
			private int _attack;

			[SerializeField]
			private RangeShapeType _rangeShapeType;

			[SerializeField]
			private float _rangeSize;

			[SerializeField]
			private RangePickType _rangePickType;

			[SerializeField]
			private int _aimCount;

			[SerializeField]
			private bool _aimEach;

			[SerializeField]
			private float _aimInterval;

			[SerializeField]
			private int _fireCount;

			[SerializeField]
			private float _fireInterval;

			[SerializeField]
			private AttackAttribute _attackAttribute;

			[SerializeField]
			private string _attackType;

			[SerializeField]
			private float _attackTypeParam1;

			[SerializeField]
			private float _attackTypeParam2;

			[SerializeField]
			private string _bulletType;

			[SerializeField]
			private float _rangeDistance;

			[SerializeField]
			private int _accuracy;

			[SerializeField]
			private bool _antiaircraft;

			[SerializeField]
			private bool _interceptable;

			[SerializeField]
			private string[] _variousActs;

			[SerializeField]
			private string _changeIdTo;

			public string Id
			{
				get
				{
					return _itemId;
				}
			}

			public string ItemId => _itemId;

			public string EffectId => _effectId;

			public int Price => _price;

			public int MotionNumber => _motionNumber;

			public RangeException RangeException => _rangeException;

			public int Attack => _attack;

			public RangeShapeType RangeShapeType => _rangeShapeType;

			public float RangeSize => _rangeSize;

			public RangePickType RangePickType => _rangePickType;

			public int AimCount => _aimCount;

			public bool AimEach => _aimEach;

			public float AimInterval => _aimInterval;

			public int FireCount => _fireCount;

			public float FireInterval => _fireInterval;

			public AttackAttribute AttackAttribute => _attackAttribute;

			public string AttackType => _attackType;

			public float AttackTypeParam1 => _attackTypeParam1;

			public float AttackTypeParam2 => _attackTypeParam2;

			public string BulletType => _bulletType;

			public float RangeDistance => _rangeDistance;

			public int Accuracy => _accuracy;

			public bool Antiaircraft => _antiaircraft;

			public bool Interceptable => _interceptable;

			public IReadOnlyList<string> VariousActs
			{
				get
				{
					return _variousActs;
				}
			}

			public string ChangeIdTo => _changeIdTo;

			/// <summary>
			/// Same prefix rule as the enemy's BattleInAttackTypeID: "NO_ATK_" is removed when
			/// present, and null passes through.
			/// </summary>
			public string AttackTypeID
			{
				get
				{
					if (AttackType != null && AttackType.StartsWith("NO_ATK_"))
					{
						return AttackType.Substring(7);
					}
					return AttackType;
				}
			}

			/// <summary>
			/// changeIdTo sits between attackTypeParam2 and bulletType in the argument list, unlike
			/// the field order, and aimEach arrives as a string; keep positional callers aligned
			/// with this order.
			/// </summary>
			public Param(string itemId, string effectId, int price, int motionNumber, string rangeException, int attack, string rangeShapeType, float rangeSize, string rangePickType, int aimCount, string aimEach, float aimInterval, int fireCount, float fireInterval, string attackAttribute, string attackType, float attackTypeParam1, float attackTypeParam2, string changeIdTo, string bulletType, float rangeDistance, int accuracy, bool antiaircraft, bool interceptable, string variousAct0, string variousAct1, string variousAct2)
			{
				_itemId = itemId;
				_effectId = effectId;
				_price = price;
				_motionNumber = motionNumber;
				// Each range and attribute code keeps only its first digit, e.g. "1..." casts to
				// value 1 of the enum; a null, empty or non-digit start throws.
				_rangeException = (RangeException)int.Parse(rangeException.Substring(0, 1));
				_attack = attack;
				_rangeShapeType = (RangeShapeType)int.Parse(rangeShapeType.Substring(0, 1));
				_rangeSize = rangeSize;
				_rangePickType = (RangePickType)int.Parse(rangePickType.Substring(0, 1));
				_aimCount = aimCount;
				// Any non-empty text counts as true, so "0" or "FALSE" both give true; only null
				// or "" gives false.
				_aimEach = !string.IsNullOrEmpty(aimEach);
				_aimInterval = aimInterval;
				_fireCount = fireCount;
				_fireInterval = fireInterval;
				_attackAttribute = (AttackAttribute)int.Parse(attackAttribute.Substring(0, 1));
				_attackType = attackType;
				_attackTypeParam1 = attackTypeParam1;
				_attackTypeParam2 = attackTypeParam2;
				_changeIdTo = changeIdTo;
				_bulletType = bulletType;
				_rangeDistance = rangeDistance;
				_accuracy = accuracy;
				_antiaircraft = antiaircraft;
				_interceptable = interceptable;
				// Always exactly three entries, in argument order.
				_variousActs = new string[3] { variousAct0, variousAct1, variousAct2 };
			}

			/// <summary>
			/// Returns the row itself, since it already satisfies IAttackRangeParam.
			/// </summary>
			public IAttackRangeParam GetWeaponParam()
			{
				return this;
			}
		}
	}

	/// <summary>
	/// Flag master data laid out as a grid: each row is a flag, each named setting pattern is a
	/// column, and a cell holds an int.
	/// </summary>
	public class MmFlag : MasterData<MmFlag.Param>
	{
		/// <summary>
		/// Column names; the position of a name here is the index into every row's FlagPatterns.
		/// </summary>
		[SerializeField]
		private List<string> _flagSettingPatterns = new List<string>();

		public IReadOnlyList<string> FlagSettingPatterns => _flagSettingPatterns;

		/// <summary>
		/// Collects the id of every row whose cell in the given pattern's column is zero or
		/// greater, in row order.
		/// </summary>
		public List<string> GetTargetFlags(string pattern)
		{
			List<string> list = new List<string>();
			foreach (Param item in List)
			{
				// pattern must be one of FlagSettingPatterns: IndexOf gives -1 otherwise, and the
				// indexer below throws.
				int index = _flagSettingPatterns.IndexOf(pattern);
				// A negative cell leaves the flag out; for cells -1, 0 and 3 only the last two
				// rows' ids are returned.
				if (item.FlagPatterns[index] >= 0)
				{
					list.Add(item.FlagId);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the cell for flagId in the pattern's column, or 0 when the pattern is not a
		/// known column or no row has that id; a stored 0 looks the same as these misses.
		/// </summary>
		public int GetFlagPatterns(string pattern, string flagId)
		{
			int result = 0;
			int column = _flagSettingPatterns.IndexOf(pattern);
			if (0 <= column)
			{
				try
				{
					// Only a missing id is absorbed; a row whose array is shorter than the column
					// index still throws.
					result = Find(flagId).FlagPatterns[column];
				}
				catch (IdNotFoundException)
				{
				}
			}
			return result;
		}

		[Serializable]
		public class Param : IMasterDataParam
		{
			[SerializeField]
			private string _flagId;

			/// <summary>
			/// One value per entry of the owner's FlagSettingPatterns, matched by position.
			/// </summary>
			[SerializeField]
			private int[] _flagPatterns;

			public string Id
			{
				get
				{
					return _flagId;
				}
			}

			public string FlagId => _flagId;

			public IReadOnlyList<int> FlagPatterns => _flagPatterns;

			public Param(string flagId, int[] flagPatterns)
			{
				_flagId = flagId;
				_flagPatterns = flagPatterns;
			}
		}
	}
	/// <summary>
	/// Maps an animation id to an integer motion code.
	/// </summary>
	public class MmHumanAnimation : MasterData<MmHumanAnimation.Param>
	{
		[Serializable]
		public class Param : IMasterDataParam
		{
			[SerializeField]
			private string _animationId;

			[SerializeField]
			private int _motionCode;

			public string Id
			{
				get
				{
					return _animationId;
				}
			}

			public string AnimationId => _animationId;

			public int MotionCode => _motionCode;

			public Param(string animationId, int motionCode)
			{
				_animationId = animationId;
				_motionCode = motionCode;
			}
		}
	}
	/// <summary>
	/// Master data for non-equipment human items; rows combine display text, usage settings and
	/// attack-range fields, plus named skill and AI-pattern columns.
	/// </summary>
	public class MmItemHumanOther : MasterData<MmItemHumanOther.Param>
	{
		/// <summary>
		/// Chosen from the first digit of the type column, so member order fixes the mapping, e.g.
		/// "2..." gives BATTLE.
		/// </summary>
		[Serializable]
		public enum OtherItemType
		{
			NONE,
			RECOVER,
			BATTLE,
			MATERIAL,
			VALUABLES,
			SALE_ONLY,
			OTHER
		}

		[Serializable]
		public class Param : IMasterDataParam, IItemMaster, IAttackRangeParam
		{
			[SerializeField]
			private string _itemId;

			[SerializeField]
			private string[] _publicNames;

			[SerializeField]
			private string[] _sortNames;

			[SerializeField]
			private string _proxyWeaponId;

			[SerializeField]
			private string _iconFocusName;

			[SerializeField]
			private string _iconDefocusName;

			[SerializeField]
			private string[] _descriptions;

			[SerializeField]
			private string _customFlag;

			[SerializeField]
			private string _effectId;

			[SerializeField]
			private float _effectScale;

			[SerializeField]
			private int _price;

			[SerializeField]
			private string _motionId;

			[SerializeField]
			private OtherItemType _type;

			[SerializeField]
			private TargetType _targetType;

			[SerializeField]
			private ProcessType _processType;

			/// <summary>
			/// Two slots, holding the constructor's param1 and param2.
			/// </summary>
			[SerializeField]
			private float[] _params = new float[2];

			[SerializeField]
			private int _attack;

			[SerializeField]
			private RangeShapeType _rangeShapeType;

			[SerializeField]
			private float _rangeSize;

			[SerializeField]
			private RangePickType _rangePickType;

			[SerializeField]
			private int _aimCount;

			[SerializeField]
			private bool _aimEach;

			[SerializeField]
			private float _aimInterval;

			[SerializeField]
			private int _fireCount;

			[SerializeField]
			private float _fireInterval;

			[SerializeField]
			private AttackAttribute _attackAttribute;

			[SerializeField]
			private string _attackType;

			[SerializeField]
			private float _attackTypeParam1;

			[SerializeField]
			private float _attackTypeParam2;

			[SerializeField]
			private string _bulletType;

			[SerializeField]
			private float _rangeDistance;

			[SerializeField]
			private int _accuracy;

			[SerializeField]
			private bool _interceptable;

			/// <summary>
			/// One flag per name in the owner's _useItemSkills list, matched by position.
			/// </summary>
			[SerializeField]
			private bool[] _skills;

			/// <summary>
			/// One value per name in the owner's _useItemAiPatterns list, matched by position.
			/// </summary>
			[SerializeField]
			private string[] _aiPatterns;

			public string Id
			{
				get
				{
					return _itemId;
				}
			}

			/// <summary>
			/// Both localized names re-read the current language on each access, so the arrays need
			/// an entry at every language index.
			/// </summary>
			public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];

			public string SortName => _sortNames[(int)Singleton<GameManager>.Instance.Language];

			public string CustomFlag => _customFlag;

			public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];

			public string IconFocusName => _iconFocusName;

			public string IconDefocusName => _iconDefocusName;

			public string ItemId => _itemId;

			public string ProxyWeaponId => _proxyWeaponId;

			public string EffectId => _effectId;

			public float EffectScale => _effectScale;

			public int Price => _price;

			public string MotionId => _motionId;

			public OtherItemType Type => _type;

			public TargetType TargetType => _targetType;

			public ProcessType ProcessType => _processType;

			public IReadOnlyList<float> Params => _params;

			public int Attack => _attack;

			public RangeShapeType RangeShapeType => _rangeShapeType;

			public float RangeSize => _rangeSize;

			public RangePickType RangePickType => _rangePickType;

			public int AimCount => _aimCount;

			public bool AimEach => _aimEach;

			public float AimInterval => _aimInterval;

			public int FireCount => _fireCount;

			public float FireInterval => _fireInterval;

			public AttackAttribute AttackAttribute => _attackAttribute;

			public string AttackType => _attackType;

			public float AttackTypeParam1 => _attackTypeParam1;

			public float AttackTypeParam2 => _attackTypeParam2;

			public string BulletType => _bulletType;

			public float RangeDistance => _rangeDistance;

			public int Accuracy => _accuracy;

			public bool Interceptable => _interceptable;

			public IReadOnlyList<bool> Skills => _skills;

			public IReadOnlyList<string> AiPatterns => _aiPatterns;

			/// <summary>
			/// Arguments are consumed positionally in column order; the type code reads one leading
			/// digit, and the target and process codes read two.
			/// </summary>
			public Param(string itemId, string[] publicNames, string[] sortNames, string proxyWeaponId, string iconFocusName, string iconDefocusName, string customFlag, string[] descriptions, string effectId, float effectScale, int price, string motionId, string type, string targetType, string processType, float param1, float param2, int attack, string rangeShapeType, float rangeSize, string rangePickType, int aimCount, string aimEach, float aimInterval, int fireCount, float fireInterval, string attackAttribute, string attackType, float attackTypeParam1, float attackTypeParam2, string bulletType, float rangeDistance, int accuracy, bool interceptable, bool[] skills, string[] aiPatterns)
			{
				_itemId = itemId;
				_publicNames = publicNames;
				_sortNames = sortNames;
				_proxyWeaponId = proxyWeaponId;
				_iconFocusName = iconFocusName;
				_iconDefocusName = iconDefocusName;
				_customFlag = customFlag;
				_descriptions = descriptions;
				_effectId = effectId;
				_effectScale = effectScale;
				_price = price;
				_motionId = motionId;
				_type = (OtherItemType)int.Parse(type.Substring(0, 1));
				// Two leading digits are parsed, so "03..." gives 3 and "12..." gives 12; null or
				// empty gives 0, but a one-character code throws because Substring needs two
				// characters.
				_targetType = (TargetType)(string.IsNullOrEmpty(targetType) ? 0 : int.Parse(targetType.Substring(0, 2)));
				_processType = (ProcessType)(string.IsNullOrEmpty(processType) ? 0 : int.Parse(processType.Substring(0, 2)));
				_params[0] = param1;
				_params[1] = param2;
				_attack = attack;
				_rangeShapeType = (RangeShapeType)int.Parse(rangeShapeType.Substring(0, 1));
				_rangeSize = rangeSize;
				_rangePickType = (RangePickType)int.Parse(rangePickType.Substring(0, 1));
				_aimCount = aimCount;
				// Any non-empty text counts as true, matching MmEnemyAct's handling.
				_aimEach = !string.IsNullOrEmpty(aimEach);
				_aimInterval = aimInterval;
				_fireCount = fireCount;
				_fireInterval = fireInterval;
				_attackAttribute = (AttackAttribute)int.Parse(attackAttribute.Substring(0, 1));
				_attackType = attackType;
				_attackTypeParam1 = attackTypeParam1;
				_attackTypeParam2 = attackTypeParam2;
				_bulletType = bulletType;
				_rangeDistance = rangeDistance;
				_accuracy = accuracy;
				_interceptable = interceptable;
				_skills = skills;
				_aiPatterns = aiPatterns;
			}

			/// <summary>
			/// Items of this kind always answer false.
			/// </summary>
			public bool IsInCar()
			{
				return false;
			}
		}

		/// <summary>
		/// Skill column names; a name's position is the index into each row's Skills.
		/// </summary>
		[SerializeField]
		private List<string> _useItemSkills = new List<string>();

		/// <summary>
		/// AI-pattern column names; a name's position is the index into each row's AiPatterns.
		/// </summary>
		[SerializeField]
		private List<string> _useItemAiPatterns = new List<string>();

		/// <summary>
		/// Looks up skillId's column, then reads that cell from itemId's row; it returns false when
		/// the skill name is unknown or the item id is missing, so false cannot tell a cleared flag
		/// from a miss.
		/// </summary>
		public bool GetSkillsValue(string itemId, string skillId)
		{
			bool result = false;
			int column = _useItemSkills.IndexOf(skillId);
			if (0 <= column)
			{
				try
				{
					result = Find(itemId).Skills[column];
				}
				catch (IdNotFoundException)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Same column lookup as GetSkillsValue, but on the AI-pattern columns; it returns the
		/// empty string when the pattern name or item id is not found.
		/// </summary>
		public string GetAiPatternsValue(string itemId, string aiPattern)
		{
			string result = "";
			int column = _useItemAiPatterns.IndexOf(aiPattern);
			if (0 <= column)
			{
				try
				{
					result = Find(itemId).AiPatterns[column];
				}
				catch (IdNotFoundException)
				{
				}
			}
			return result;
		}
	}
}
