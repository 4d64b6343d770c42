/*
 * Defines per-character master rows: identity, localized public names, job, sex, level type,
 * species, model id, base level range, base stats with growth rates, starting equipment ids and
 * starting skills. The constructor takes the raw row form. It parses sex and level type from the
 * first character of their strings and compacts five parallel skill-id and level slots into
 * InitialSkill pairs. The localized name is chosen on each read from the GameManager singleton's
 * current language.
 */
using Pritavex.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{
	public class MmCharacter : MasterData<MmCharacter.Param>
	{
		[System.Serializable]
		public enum Sex
		{
			MAN, WOMAN, DOG,
		}

		/// <summary>
		/// Pairs a skill id with a level; the Param constructor creates these only for slots with a
		/// nonempty id and a positive level.
		/// </summary>
		[System.Serializable]
		public class InitialSkill
		{
			[SerializeField]
			private string _skillId;

			[SerializeField]
			private int _level;

			public string SkillId { get { return _skillId; } }
			public int Level { get { return _level; } }

			public InitialSkill(string skillId, int level)
			{
				_skillId = skillId;
				_level = level;
			}
		}

		[System.Serializable]
		public class Param : IMasterDataParam
		{
			[SerializeField]
			private string _pcId;

			/// <summary>
			/// One name per language, indexed by the language value cast to int.
			/// </summary>
			[SerializeField]
			private string[] _publicNames;

			[SerializeField]
			private string _jobId;

			[SerializeField]
			private Sex _sex;

			[SerializeField]
			private MmLevel.LevelType _levelType;

			[SerializeField]
			private string _species;

			[SerializeField]
			private string _charaModelId;

			[SerializeField]
			private int _baseLevelPeak;

			[SerializeField]
			private int _baseLevelMax;

			[SerializeField]
			private int _baseLevelMin;

			[SerializeField]
			private int _baseHp;

			[SerializeField]
			private int _baseStrength;

			[SerializeField]
			private int _baseStamina;

			[SerializeField]
			private int _baseAgility;

			[SerializeField]
			private int _baseAccuracy;

			[SerializeField]
			private int _baseCriticalRate;

			[SerializeField]
			private int _baseDodge;

			[SerializeField]
			private float _hpGrowth;

			[SerializeField]
			private float _strengthGrowth;

			[SerializeField]
			private float _staminaGrowth;

			[SerializeField]
			private float _agilityGrowth;

			[SerializeField]
			private float _accuracyGrowth;

			[SerializeField]
			private float _criticalRateGrowth;

			[SerializeField]
			private float _dodgeGrowth;

			[SerializeField]
			private string _baseWeapon1;

			[SerializeField]
			private string _baseWeapon2;

			[SerializeField]
			private string _baseProtectorHead;

			[SerializeField]
			private string _baseProtectorBody;

			[SerializeField]
			private string _baseProtectorArm;

			[SerializeField]
			private string _baseProtectorLeg;

			[SerializeField]
			private string _baseProtectorAcce1;

			[SerializeField]
			private string _baseProtectorAcce2;

			/// <summary>
			/// Holds only the skills kept from the constructor's five slots, so it may be empty.
			/// </summary>
			[SerializeField]
			private InitialSkill[] _initialSkillIds;

			public string Id => _pcId;
			public string PcId => _pcId;
			/// <summary>
			/// Reads the current language on every access, so the result follows language changes.
			/// An array with no entry at that language's int value throws IndexOutOfRangeException.
			/// </summary>
			public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];
			public string JobId => _jobId;
			public Sex Sex => _sex;
			public MmLevel.LevelType LevelType => _levelType;
			public string Species => _species;
			public string CharaModelId => _charaModelId;
			public int BaseLevelPeak => _baseLevelPeak;
			public int BaseLevelMax => _baseLevelMax;
			public int BaseLevelMin => _baseLevelMin;
			public int BaseHp => _baseHp;
			public int BaseStrength => _baseStrength;
			public int BaseStamina => _baseStamina;
			public int BaseAgility => _baseAgility;
			public int BaseAccuracy => _baseAccuracy;
			public int BaseCriticalRate => _baseCriticalRate;
			public int BaseDodge => _baseDodge;
			public float HpGrowth => _hpGrowth;
			public float StrengthGrowth => _strengthGrowth;
			public float StaminaGrowth => _staminaGrowth;
			public float AgilityGrowth => _agilityGrowth;
			public float AccuracyGrowth => _accuracyGrowth;
			public float CriticalRateGrowth => _criticalRateGrowth;
			public float DodgeGrowth => _dodgeGrowth;
			public string BaseWeapon1 => _baseWeapon1;
			public string BaseWeapon2 => _baseWeapon2;
			public string BaseProtectorHead => _baseProtectorHead;
			public string BaseProtectorBody => _baseProtectorBody;
			public string BaseProtectorArm => _baseProtectorArm;
			public string BaseProtectorLeg => _baseProtectorLeg;
			public string BaseProtectorAcce1 => _baseProtectorAcce1;
			public string BaseProtectorAcce2 => _baseProtectorAcce2;
			/// <summary>
			/// Positions follow the compacted order, not the original slots: if the second slot is
			/// dropped, the third slot's skill appears at index 1.
			/// </summary>
			public IReadOnlyList<InitialSkill> InitialSkills => _initialSkillIds;

			public Param(
				string pcId,
				string[] publicNames,
				string jobId,
				string sex,
				string levelType,
				string species,
				string charaModelId,
				int baseLevelPeak,
				int baseLevelMax,
				int baseLevelMin,
				int baseHp,
				int baseStrength,
				int baseStamina,
				int baseAgility,
				int baseAccuracy,
				int baseCriticalRate,
				int baseDodge,
				float hpGrowth,
				float strengthGrowth,
				float staminaGrowth,
				float agilityGrowth,
				float accuracyGrowth,
				float criticalRateGrowth,
				float dodgeGrowth,
				string baseWeapon1,
				string baseWeapon2,
				string baseProtectorHead,
				string baseProtectorBody,
				string baseProtectorArm,
				string baseProtectorLeg,
				string baseProtectorAcce1,
				string baseProtectorAcce2,
				string[] initialSkillIds,
				int[] initialSkillLevels
			)
			{
				_pcId = pcId;
				_publicNames = publicNames;
				_jobId = jobId;
				// Only the first character is parsed, so "1" gives WOMAN. An empty string throws
				// from Substring, and a non-digit throws FormatException. A digit past the enum's
				// range casts to an unnamed value.
				_sex = (Sex)int.Parse(sex.Substring(0, 1));
				// Uses the same first-digit parse as sex, cast to MmLevel.LevelType.
				_levelType = (MmLevel.LevelType)int.Parse(levelType.Substring(0, 1));
				_species = species;
				_charaModelId = charaModelId;
				_baseLevelPeak = baseLevelPeak;
				_baseLevelMax = baseLevelMax;
				_baseLevelMin = baseLevelMin;
				_baseHp = baseHp;
				_baseStrength = baseStrength;
				_baseStamina = baseStamina;
				_baseAgility = baseAgility;
				_baseAccuracy = baseAccuracy;
				_baseCriticalRate = baseCriticalRate;
				_baseDodge = baseDodge;
				_hpGrowth = hpGrowth;
				_strengthGrowth = strengthGrowth;
				_staminaGrowth = staminaGrowth;
				_agilityGrowth = agilityGrowth;
				_accuracyGrowth = accuracyGrowth;
				_criticalRateGrowth = criticalRateGrowth;
				_dodgeGrowth = dodgeGrowth;
				_baseWeapon1 = baseWeapon1;
				_baseWeapon2 = baseWeapon2;
				_baseProtectorHead = baseProtectorHead;
				_baseProtectorBody = baseProtectorBody;
				_baseProtectorArm = baseProtectorArm;
				_baseProtectorLeg = baseProtectorLeg;
				_baseProtectorAcce1 = baseProtectorAcce1;
				_baseProtectorAcce2 = baseProtectorAcce2;

				var addData = new List<InitialSkill>();
				// Exactly five slots are read from both arrays, so either array with fewer than
				// five entries throws.
				for (int i = 0; i < 5; ++i)
				{
					// A slot is kept only with a nonempty id and a level above zero. For example,
					// ids {"a","","b",…} with levels {1,3,0,…} keep just ("a",1): the second slot
					// has no id and the third has level 0.
					if (!string.IsNullOrEmpty(initialSkillIds[i]) && initialSkillLevels[i] > 0)
					{
						var skill = new InitialSkill(initialSkillIds[i], initialSkillLevels[i]);
						addData.Add(skill);
					}
				}

				// Always set to an array, empty when no slot qualifies, never null.
				_initialSkillIds = addData.ToArray();
			}
		}
	}
}
