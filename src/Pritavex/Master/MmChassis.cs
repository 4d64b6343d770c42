/*
 * Holds per-chassis item rows: localized public, sort and description text; hole pattern, asset,
 * icon and broken-effect names; weight, combat stats and default colour. Slot lists hold base
 * engines, weapons and trait chips. The constructor takes each slot as its own argument and writes
 * it by position into a fixed-length array. Localized text is chosen at read time from the
 * GameManager singleton's language.
 */
using Pritavex.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{ 
public class MmChassis : MasterData<MmChassis.Param>
{
	[System.Serializable]
	public class Param : IMasterDataParam, IItemMaster
	{
		#region Property
		[SerializeField]
		private string _chassisId;

		/// <summary>
		/// _publicNames, _sortNames and _descriptions each need one entry per language, indexed by
		/// the language value cast to int.
		/// </summary>
		[SerializeField]
		private string[] _publicNames;

		[SerializeField]
		private string[] _sortNames;

		[SerializeField]
		private string _holePatternId;

		[SerializeField]
		private string _assetName;

		[SerializeField]
		private string _iconFocusName;

		[SerializeField]
		private string _iconDefocusName;

		[SerializeField]
		private string[] _descriptions;

		[SerializeField]
		private string _brokenEffectId;

		[SerializeField]
		private float _weight;

		[SerializeField]
		private int _baseHp;

		[SerializeField]
		private int _defence;

		[SerializeField]
		private int _defenceMax;

		[SerializeField]
		private int _agility;

		[SerializeField]
		private int _dodge;

		[SerializeField]
		private int _speed;

		/// <summary>
		/// The initializer allocates two engine slots, and the constructor fills both; null or
		/// empty ids pass through as given.
		/// </summary>
		[SerializeField]
		private string[] _baseEngine = new string[2];

		/// <summary>
		/// Five weapon slots, filled from baseWeapon1 to baseWeapon5 at indices 0 to 4.
		/// </summary>
		[SerializeField]
		private string[] _baseWeapon = new string[5];

		/// <summary>
		/// Five trait chip slots, filled the same way as the weapons.
		/// </summary>
		[SerializeField]
		private string[] _baseTraitChip = new string[5];

		[SerializeField]
		private int _defaultColor;

		#endregion

		#region Getter

		/// <summary>
		/// Id and ChassisId return the same field.
		/// </summary>
		public string Id => _chassisId;
		/// <summary>
		/// Language is read on every access, so PublicName, SortName and Description follow the
		/// current setting; an array without an entry at that index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];
		public string SortName => _sortNames[(int)Singleton<GameManager>.Instance.Language];
		public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];
		public string IconFocusName => _iconFocusName;
		public string IconDefocusName => _iconDefocusName;
		public string ChassisId => _chassisId;
		/// <summary>穴あきパターンID</summary>
		public string HolePatternId => _holePatternId;
		public string AssetName => _assetName;
		public string BrokenEffectId => _brokenEffectId;
		/// <summary>重量</summary>
		public float Weight => _weight;
		/// <summary>基礎耐久力</summary>
		public int BaseHp => _baseHp;
		/// <summary>装甲値</summary>
		public int Defence => _defence;
		public int DefenceMax => _defenceMax;
		/// <summary>敏捷性</summary>
		public int Agility => _agility;
		/// <summary>回避力</summary>
		public int Dodge => _dodge;
		/// <summary>基礎移動速度</summary>
		public int Speed => _speed;
		/// <summary>基礎エンジン</summary>
		public IReadOnlyList<string> BaseEngine => _baseEngine;
		/// <summary>基礎ウェポン</summary>
		public IReadOnlyList<string> BaseWeapon => _baseWeapon;
		/// <summary>基礎特性チップ</summary>
		public IReadOnlyList<string> BaseTraitChip => _baseTraitChip;
		/// <summary>初期装甲色</summary>
		public int DefaultColor => _defaultColor;

		#endregion

		/// <summary>
		/// Numbered arguments map to their number minus one, so baseEngine2 lands in BaseEngine[1].
		/// Other values are stored as given without checks.
		/// </summary>
		public Param(
			string chassisId,
			string[] publicNames,
			string[] sortNames,
			string holePatternId,
			string assetName,
			string iconFocusName,
			string iconDefocusName,
			string[] descriptions,
			string brokenEffectId,
			float weight,
			int baseHp,
			int defence,
			int defenceMax,
			int agility,
			int dodge,
			int speed,
			string baseEngine1,
			string baseEngine2,
			string baseWeapon1,
			string baseWeapon2,
			string baseWeapon3,
			string baseWeapon4,
			string baseWeapon5,
			string baseTraitChip1,
			string baseTraitChip2,
			string baseTraitChip3,
			string baseTraitChip4,
			string baseTraitChip5,
			int defaultColor
		)
		{
			_chassisId = chassisId;
			_publicNames = publicNames;
			_sortNames = sortNames;
			_holePatternId = holePatternId;
			_assetName = assetName;
			_iconFocusName = iconFocusName;
			_iconDefocusName = iconDefocusName;
			_descriptions = descriptions;
			_brokenEffectId = brokenEffectId;
			_weight = weight;
			_baseHp = baseHp;
			_defence = defence;
			_defenceMax = defenceMax;
			_agility = agility;
			_dodge = dodge;
			_speed = speed;
			// Writes into the arrays created by the field initializers rather than new ones, so
			// constructor-built rows keep slot counts of 2, 5 and 5.
			_baseEngine[0] = baseEngine1;
			_baseEngine[1] = baseEngine2;
			_baseWeapon[0] = baseWeapon1;
			_baseWeapon[1] = baseWeapon2;
			_baseWeapon[2] = baseWeapon3;
			_baseWeapon[3] = baseWeapon4;
			_baseWeapon[4] = baseWeapon5;
			_baseTraitChip[0] = baseTraitChip1;
			_baseTraitChip[1] = baseTraitChip2;
			_baseTraitChip[2] = baseTraitChip3;
			_baseTraitChip[3] = baseTraitChip4;
			_baseTraitChip[4] = baseTraitChip5;
			_defaultColor = defaultColor;
		}
	}
}
}
