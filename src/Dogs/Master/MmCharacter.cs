/*
 * Defines character rows: per-language names, job, sex, level type, species, model and color, DLC
 * flag, level bounds, base stats with per-stat growth rates, starting weapon and protector ids,
 * and extra dodge, rash and HP values. Most fields are copied as passed, but sex and level type
 * arrive as strings and only their first character is parsed as the enum number. PublicName
 * chooses among the stored names by indexing with the current SystemConfig.Language value.
 * InitialSkill is a separate small pair of skill id and level.
 */
using System;
using UnityEngine;
using Garvaren.Master;
using Dogs.Core;

namespace Dogs.Master {
    
	public class MmCharacter : MasterData<MmCharacter.Param>{

		#region サブクラス
		/// <summary>
		/// 性別
		/// </summary>
		[Serializable]
		public enum Sex{
			/// <summary>男</summary>
			MAN,
			/// <summary>女</summary>
			WOMAN,
			/// <summary>犬</summary>
			DOG,
		}
		/// <summary>
		/// 初期スキル
		/// </summary>
		[Serializable]
		public class InitialSkill
		{
			/// <summary>
			/// A skill id and level as given to the constructor.
			/// </summary>
			[SerializeField] private string _skillId;
			[SerializeField] private int _level;

			public string SkillId { get { return this._skillId; } }
			public int Level { get { return this._level; } }

			/// <summary>
			/// スキルID
			/// </summary>
			/// <param name="skillId">初期スキルのスキルID</param>
			/// <param name="level">初期スキルのレベル</param>
			public InitialSkill( string skillId, int level )
			{
				this._skillId = skillId;
				this._level = level;
			}
		}
		/// <summary>
		/// パラメータ
		/// </summary>
		[Serializable]
		public class Param : IMasterDataParam {

			[SerializeField] private string _pcId;							// IDだと面倒なので
            /// <summary>
            /// One name per language, indexed by the numeric value of SystemConfig.Language.
            /// </summary>
            [SerializeField] private string[] _publicNames;
            [SerializeField] private string _jobId;
			[SerializeField] private Sex _sex;
			[SerializeField] private MmLevel.LevelType _levelType;
			[SerializeField] private string _species;
			[SerializeField] private string _charaModelId;
			/// <summary>
			/// Stored here as _colorId but exposed as ColorIndex.
			/// </summary>
			[SerializeField] private int _colorId;
			[SerializeField] private string _needDLCFlagId;
			[SerializeField] private int _selectable;
			[SerializeField] private int _baseLevelPeak;
			[SerializeField] private int _baseLevelMax;
			[SerializeField] private int _baseLevelMin;
			[SerializeField] private int _baseHp;
			[SerializeField] private int _baseStrength;
			[SerializeField] private int _baseStamina;
			[SerializeField] private int _baseAgility;
			[SerializeField] private int _baseAccuracy;
			[SerializeField] private int _baseCriticalRate;
			[SerializeField] private int _baseDodge;
			[SerializeField] private float _hpGrowth;
			[SerializeField] private float _strengthGrowth;
			[SerializeField] private float _staminaGrowth;
			[SerializeField] private float _agilityGrowth;
			[SerializeField] private float _accuracyGrowth;
			[SerializeField] private float _criticalRateGrowth;
            [SerializeField] private float _dodgeGrowth;
			[SerializeField] private string _baseWeapon1;
			[SerializeField] private string _baseWeapon2;
			[SerializeField] private string _baseWeapon3;
			[SerializeField] private string _baseProtectorBody;
			[SerializeField] private string _baseProtectorCollar;
			[SerializeField] private string _baseProtectorAcce1;
			[SerializeField] private string _baseProtectorAcce2;
            [SerializeField] private float _dodgeAdd;
            [SerializeField] private float _rashAdd;
            [SerializeField] private float _hpBoost;

            public string Id{ get{ return this._pcId; } }

			public string PcId { get { return this._pcId; } }
            
            /// <summary>
            /// Casts the language to int and indexes the array. For example, a Language value of 1
            /// returns _publicNames[1]. The array must have an entry for every language value in
            /// use; otherwise IndexOutOfRangeException is thrown.
            /// </summary>
            public string PublicName { get { return this._publicNames[ (int)SystemConfig.Language]; } }
			public string JobId { get { return this._jobId; } }
			public MmCharacter.Sex Sex { get { return this._sex; } }
			public MmLevel.LevelType LevelType { get { return this._levelType; } }
			public string Species { get { return this._species; } }
			public string CharaModelId { get { return this._charaModelId; } }
			public int ColorIndex { get { return this._colorId; } }
			public string NeedDLCFlagId { get { return this._needDLCFlagId; } }
			/// <summary>
			/// Exposed as the raw int from the constructor, not as a bool.
			/// </summary>
			public int Selectable { get { return this._selectable; } }
			public int BaseLevelPeak { get { return this._baseLevelPeak; } }
			public int BaseLevelMax { get { return this._baseLevelMax; } }
			public int BaseLevelMin { get { return this._baseLevelMin; } }
			public int BaseHp { get { return this._baseHp; } }
			public int BaseStrength { get { return this._baseStrength; } }
			public int BaseStamina { get { return this._baseStamina; } }
			public int BaseAgility { get { return this._baseAgility; } }
			public int BaseAccuracy { get { return this._baseAccuracy; } }
			public int BaseCriticalRate { get { return this._baseCriticalRate; } }
			public int BaseDodge { get { return this._baseDodge; } }
			public float HpGrowth { get { return this._hpGrowth; } }
			public float StrengthGrowth { get { return this._strengthGrowth; } }
			public float StaminaGrowth { get { return this._staminaGrowth; } }
			public float AgilityGrowth { get { return this._agilityGrowth; } }
			public float AccuracyGrowth { get { return this._accuracyGrowth; } }
			public float CriticalRateGrowth { get { return this._criticalRateGrowth; } }
            public float DodgeGrowth { get { return this._dodgeGrowth; } }
			public string BaseWeapon1 { get { return this._baseWeapon1; } }
			public string BaseWeapon2 { get { return this._baseWeapon2; } }
			public string BaseWeapon3 { get { return this._baseWeapon3; } }
			public string BaseProtectorBody { get { return this._baseProtectorBody; } }
			public string BaseProtectorCollar { get { return this._baseProtectorCollar; } }
			public string BaseProtectorAcce1 { get { return this._baseProtectorAcce1; } }
			public string BaseProtectorAcce2 { get { return this._baseProtectorAcce2; } }
            public float DodgeAdd { get { return this._dodgeAdd; } }
            public float RashAdd { get { return this._rashAdd; } }
            /// <summary>
            /// Filled from the constructor argument hpBoostAdd.
            /// </summary>
            public float HpBoost { get { return this._hpBoost; } }

            /// <summary>
            /// There are 37 positional arguments, assigned in the same order as the field
            /// declarations. A shifted argument silently lands in the wrong stat wherever the types
            /// still match.
            /// </summary>
            public Param( string pcId, string[] publicNames, string jobId, string sex, string levelType, string species, string charaModelId, int colorIndex, string needDLCFlagId, int selectable, 
					int baseLevelPeak, int baseLevelMax, int baseLevelMin, int baseHp, int baseStrength, int baseStamina, int baseAgility, int baseAccuracy, 
					int baseCriticalRate, int baseDodge, float hpGrowth, float strengthGrowth, float staminaGrowth, float agilityGrowth, float accuracyGrowth, 
					float criticalRateGrowth, float dodgeGrowth, string baseWeapon1, string baseWeapon2, string baseWeapon3, string baseProtectorBody, 
					string baseProtectorCollar, string baseProtectorAcce1, string baseProtectorAcce2, float dodgeAdd, float rashAdd, float hpBoostAdd ){
				
				this._pcId = pcId;
				// Stores the array reference itself, so later changes to the caller's array affect
				// PublicName.
				this._publicNames = publicNames;
				this._jobId = jobId;
				// Only the first character is parsed. For example, "2abc" → "2" → 2 → DOG. A null
				// string throws NullReferenceException, an empty one throws
				// ArgumentOutOfRangeException, and a non-digit throws FormatException. A digit
				// such as 7 is cast to Sex without any check.
				this._sex = (Sex)int.Parse( sex.Substring( 0, 1 ) );
				// Parsed in the same way as sex, so only single-digit LevelType values 0 to 9 can
				// be expressed.
				this._levelType = (MmLevel.LevelType)int.Parse( levelType.Substring( 0, 1 ) );
				this._species = species;
				this._charaModelId = charaModelId;
				this._colorId = colorIndex;
				this._needDLCFlagId = needDLCFlagId;
				this._selectable = selectable;
				this._baseLevelPeak = baseLevelPeak;
				this._baseLevelMax = baseLevelMax;
				this._baseLevelMin = baseLevelMin;
				this._baseHp = baseHp;
				this._baseStrength = baseStrength;
				this._baseStamina = baseStamina;
				this._baseAgility = baseAgility;
				this._baseAccuracy = baseAccuracy;
				this._baseCriticalRate = baseCriticalRate;
				this._baseDodge = baseDodge;
				this._hpGrowth = hpGrowth;
				this._strengthGrowth = strengthGrowth;
				this._staminaGrowth = staminaGrowth;
				this._agilityGrowth = agilityGrowth;
				this._accuracyGrowth = accuracyGrowth;
				this._criticalRateGrowth = criticalRateGrowth;
                this._dodgeGrowth = dodgeGrowth;
				this._baseWeapon1 = baseWeapon1;
				this._baseWeapon2 = baseWeapon2;
				this._baseWeapon3 = baseWeapon3;
				this._baseProtectorBody = baseProtectorBody;
				this._baseProtectorCollar = baseProtectorCollar;
				this._baseProtectorAcce1 = baseProtectorAcce1;
				this._baseProtectorAcce2 = baseProtectorAcce2;
                this._dodgeAdd = dodgeAdd;
                this._rashAdd = rashAdd;
                // The constructor argument is named hpBoostAdd, but the value lands in _hpBoost.
                this._hpBoost = hpBoostAdd;
			}
		}
		#endregion // サブクラス
	}
}
