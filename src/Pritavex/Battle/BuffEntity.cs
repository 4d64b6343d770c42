/*
 * Represents one applied buff or debuff: a master row looked up by ID supplies every default, and
 * optional per-instance overrides passed to Create take precedence stat by stat. Create resolves
 * that row, picks a lasting count (random within the row's Min..Max when none is given) and starts
 * a group list holding only the new entity. The Group* properties fold one stat over that list in
 * order through the nested GROUP_CALC accumulator, dividing entries by 1, 2, then 3 for every
 * later one. Attack, Defence and Agility compound as percentages, DamageCoef compounds as a
 * multiplier, and the other stats add up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Battle
{
	/// <summary>バフ（＆デバフ）エンティティ</summary>
	[Serializable]
	public class BuffEntity
	{	
		public int Counter;

		/// <summary>バフ、デバフ検知用のEffectgameobject管理List 実行コード処理用</summary>
		public List<GameObject> ContinuousEffectList;
		public float CriticalCoef = 1.0f;
		public float AttackDamageCoef = 1.0f;

		/// <summary>
		/// Entities whose stats the Group* properties combine; position sets each entry's weight,
		/// so reordering the list changes the results. Create seeds it with the entity itself, and
		/// it is excluded from serialization, so a deserialized entity has no list until one is
		/// assigned.
		/// </summary>
		[NonSerialized]
		public List<BuffEntity> _groupList;
		/// <summary>
		/// Only the ID and count are kept by serialization here; the overrides below are all
		/// excluded, so a restored entity falls back to master values for every stat.
		/// </summary>
		[SerializeField]
		string _buffId;
		[SerializeField]
		int _count;
		/// <summary>
		/// A null override means the master value applies; each matching public property resolves
		/// that with ??.
		/// </summary>
		[NonSerialized]
		int? _attack;
		[NonSerialized]
		int? _defence;
		[NonSerialized]
		int? _agility;
		[NonSerialized]
		int? _accuracy;
		[NonSerialized]
		int? _criticalRate;
		[NonSerialized]
		int? _dodgeRate;
		[NonSerialized]
		int? _physicalResistance;
		[NonSerialized]
		int? _fireResistance;
		[NonSerialized]
		int? _beamResistance;
		[NonSerialized]
		int? _lightningResistance;
		[NonSerialized]
		int? _sonicResistance;
		[NonSerialized]
		int? _coldResistance;
		[NonSerialized]
		int? _instadeathResistance;
		[NonSerialized]
		float? _damageCoef;
		[NonSerialized]
		int? _damageAdd;
		[NonSerialized]
		int? _physicalDamageMin;
		[NonSerialized]
		int? _physicalDamageMax;
		[NonSerialized]
		int? _fireDamageMin;
		[NonSerialized]
		int? _fireDamageMax;
		[NonSerialized]
		int? _beamDamageMin;
		[NonSerialized]
		int? _beamDamageMax;
		[NonSerialized]
		int? _lightningDamageMin;
		[NonSerialized]
		int? _lightningDamageMax;
		[NonSerialized]
		int? _sonicDamageMin;
		[NonSerialized]
		int? _sonicDamageMax;
		[NonSerialized]
		int? _coldDamageMin;
		[NonSerialized]
		int? _coldDamageMax;
		[NonSerialized]
		int? _instadeathDamageMin;
		[NonSerialized]
		int? _instadeathDamageMax;
		/// <summary>
		/// Has no master counterpart, so it only ever holds what Create was given.
		/// </summary>
		[NonSerialized]
		int? _systemParam;

		/// <summary>
		/// Filled by Create, or on the first read of MasterData, which finds the row by _buffId and
		/// keeps it, so an entity that has only _buffId resolves its row lazily.
		/// </summary>
		MmBuff.Param _masterData;

		public string	BuffId		=> _buffId;
		public int		Count		{ get => _count; set => _count = value; }

		// Masterデータから取得する項目
		public string BuffGroup			=> MasterData.BuffGroup;
		public string Text				=> MasterData.Text;
		public string TextColorId		=> MasterData.TextColorId;
		/// <summary>
		/// Casts the master's raw integer; a value other than 20 or 21 gives an unnamed enum value
		/// rather than an error.
		/// </summary>
		public DuplicateRuleType DuplicateRule => (DuplicateRuleType)MasterData.DuplicateRule;
		/// <summary>
		/// Inclusive bounds Create draws the lasting count from when no count is passed.
		/// </summary>
		public int	Min					=> MasterData.Min;
		public int	Max					=> MasterData.Max;
		/// <summary>
		/// Example: Create(id, attack: 15) reads 15 here whatever the master row says, while
		/// Create(id) reads the master Attack.
		/// </summary>
		public int	Attack				=> _attack ?? MasterData.Attack;
		public int	Defence				=> _defence ?? MasterData.Defence;
		public int	Agility				=> _agility ?? MasterData.Agility;
		public int	Accuracy			=> _accuracy ?? MasterData.Accuracy;
		public int	CriticalRate		=> _criticalRate ?? MasterData.CriticalRate;
		public int	DodgeRate			=> _dodgeRate ?? MasterData.DodgeRate;
		public int	PhysicalResistance	=> _physicalResistance ?? MasterData.PhysicalResistance;
		public int	FireResistance		=> _fireResistance ?? MasterData.FireResistance;
		public int	BeamResistance		=> _beamResistance ?? MasterData.BeamResistance;
		public int	LightningResistance	=> _lightningResistance ?? MasterData.LightningResistance;
		public int	SonicResistance		=> _sonicResistance ?? MasterData.SonicResistance;
		public int	ColdResistance		=> _coldResistance ?? MasterData.ColdResistance;
		public int	InstadeathResistance	=> _instadeathResistance ?? MasterData.InstadeathResistance;
		public float DamageCoef			=> _damageCoef ?? MasterData.DamageCoef;
		public int	DamageAdd			=> _damageAdd ?? MasterData.DamageAdd;
		public int	PhysicalDamageMin	=> _physicalDamageMin ?? MasterData.PhysicalDamageMin;
		public int	PhysicalDamageMax	=> _physicalDamageMax ?? MasterData.PhysicalDamageMax;
		public int	FireDamageMin		=> _fireDamageMin ?? MasterData.FireDamageMin;
		public int	FireDamageMax		=> _fireDamageMax ?? MasterData.FireDamageMax;
		public int	BeamDamageMin		=> _beamDamageMin ?? MasterData.BeamDamageMin;
		public int	BeamDamageMax		=> _beamDamageMax ?? MasterData.BeamDamageMax;
		public int	LightningDamageMin	=> _lightningDamageMin ?? MasterData.LightningDamageMin;
		public int	LightningDamageMax	=> _lightningDamageMax ?? MasterData.LightningDamageMax;
		public int	SonicDamageMin		=> _sonicDamageMin ?? MasterData.SonicDamageMin;
		public int	SonicDamageMax		=> _sonicDamageMax ?? MasterData.SonicDamageMax;
		public int	ColdDamageMin		=> _coldDamageMin ?? MasterData.ColdDamageMin;
		public int	ColdDamageMax		=> _coldDamageMax ?? MasterData.ColdDamageMax;
		public int	InstadeathDamageMin	=> _instadeathDamageMin ?? MasterData.InstadeathDamageMin;
		public int	InstadeathDamageMax	=> _instadeathDamageMax ?? MasterData.InstadeathDamageMax;
		/// <summary>
		/// Compounds percentages: each entry becomes the factor 1 + value% divided by its weight,
		/// the factors multiply, and the product is turned back into a percentage. Example with 20
		/// and 20: 1.2 × 1.1 = 1.32, giving 32.
		/// </summary>
		public int	GroupAttack			{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.NextP(entity.Attack);
			}
			return calc.ResultIntP();
		} }
		public int	GroupDefence		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.NextP(entity.Defence);
			}
			return calc.ResultIntP();
		} }
		public int	GroupAgility		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.NextP(entity.Agility);
			}
			return calc.ResultIntP();
		} }
		/// <summary>
		/// Additive with falloff: each magnitude is divided by its weight (1, 2, then 3) and
		/// summed. Example 10, 10, 10: 10 + 5 + 3.33 = 18.33, rounded to 18. Every later Group*
		/// property folds this way except GroupDamageCoef.
		/// </summary>
		public int	GroupAccuracy		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.Accuracy);
			}
			return calc.ResultInt();
		} }
		public int	GroupCriticalRate	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.CriticalRate);
			}
			return calc.ResultInt();
		} }
		public int	GroupDodgeRate		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.DodgeRate);
			}
			return calc.ResultInt();
		} }
		public int	GroupPhysicalResistance	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.PhysicalResistance);
			}
			return calc.ResultInt();
		} }
		public int	GroupFireResistance		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.FireResistance);
			}
			return calc.ResultInt();
		} }
		public int	GroupBeamResistance		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.BeamResistance);
			}
			return calc.ResultInt();
		} }
		public int	GroupLightningResistance	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.LightningResistance);
			}
			return calc.ResultInt();
		} }
		public int	GroupSonicResistance	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.SonicResistance);
			}
			return calc.ResultInt();
		} }
		public int	GroupColdResistance		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.ColdResistance);
			}
			return calc.ResultInt();
		} }
		public int	GroupInstadeathResistance	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.InstadeathResistance);
			}
			return calc.ResultInt();
		} }
		/// <summary>
		/// Compounds multipliers: each coefficient's distance from 1 is divided by its weight and
		/// the resulting factors multiply. Example 1.5 and 1.5: 1.5 × 1.25 = 1.875. No sign is
		/// tracked, so a coefficient below 1 shrinks the product directly.
		/// </summary>
		public float GroupDamageCoef		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.NextM(entity.DamageCoef);
			}
			return calc.ResultFloatM();
		} }
		public int	GroupDamageAdd		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.DamageAdd);
			}
			return calc.ResultInt();
		} }
		public int	GroupPhysicalDamageMin	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.PhysicalDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupPhysicalDamageMax	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.PhysicalDamageMax);
			}
			return calc.ResultInt();
		} }
		public int	GroupFireDamageMin		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.FireDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupFireDamageMax		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.FireDamageMax);
			}
			return calc.ResultInt();
		} }
		public int	GroupBeamDamageMin		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.BeamDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupBeamDamageMax		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.BeamDamageMax);
			}
			return calc.ResultInt();
		} }
		public int	GroupLightningDamageMin	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.LightningDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupLightningDamageMax	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.LightningDamageMax);
			}
			return calc.ResultInt();
		} }
		public int	GroupSonicDamageMin		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.SonicDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupSonicDamageMax		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.SonicDamageMax);
			}
			return calc.ResultInt();
		} }
		public int	GroupColdDamageMin		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.ColdDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupColdDamageMax		{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.ColdDamageMax);
			}
			return calc.ResultInt();
		} }
		public int	GroupInstadeathDamageMin	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.InstadeathDamageMin);
			}
			return calc.ResultInt();
		} }
		public int	GroupInstadeathDamageMax	{ get
		{
			GROUP_CALC calc = new GROUP_CALC(false);
			foreach(var entity in _groupList)
			{
				calc.Next(entity.InstadeathDamageMax);
			}
			return calc.ResultInt();
		} }
		/// <summary>
		/// There is no master fallback: reading this when Create received no systemParam throws
		/// InvalidOperationException from Nullable.Value.
		/// </summary>
		public int SystemParam => _systemParam.Value;
		public string ContinuousEffect	=> MasterData.ContinuousEffect;
		public string InvokeEffect		=> MasterData.InvokeEffect;
		public string UiEffect			=> MasterData.UiEffect;

		/// <summary>バフの増減を制御する方法の指定</summary>
		public enum DuplicateRuleType
		{
			// 上書き（解除されてからかかる）
			OVERWRITE = 20,
			// 重複（合算する）
			PILE_UP = 21,
		}

		/// <summary>バフのマスター情報</summary>
		MmBuff.Param MasterData => _masterData = _masterData ?? Singleton<Core.MasterManager>.Instance.Buffs.Find(_buffId);

		/// <summary>
		/// Builds an entity for buffId; every stat argument left null keeps the master value.
		/// Returns null when anything in the setup throws ArgumentException, so callers have to
		/// check the result.
		/// </summary>
		public static BuffEntity Create(string buffId,
			int? lastingCount = null,
			int? attack = null,
			int? defence = null,
			int? agility = null,
			int? accuracy = null,
			int? criticalRate = null,
			int? dodgeRate = null,
			int? physicalResistance = null,
			int? fireResistance = null,
			int? beamResistance = null,
			int? lightningResistance = null,
			int? sonicResistance = null,
			int? coldResistance = null,
			int? instadeathResistance = null,
			float? damageCoef = null,
			int? damageAdd = null,
			int? physicalDamageMin = null,
			int? physicalDamageMax = null,
			int? fireDamageMin = null,
			int? fireDamageMax = null,
			int? beamDamageMin = null,
			int? beamDamageMax = null,
			int? lightningDamageMin = null,
			int? lightningDamageMax = null,
			int? sonicDamageMin = null,
			int? sonicDamageMax = null,
			int? coldDamageMin = null,
			int? coldDamageMax = null,
			int? instadeathDamageMin = null,
			int? instadeathDamageMax = null,
			int? systemParam = null)
		{
			var entity = new BuffEntity();

			try
			{
				var masterData = Singleton<MasterManager>.Instance.Buffs.Find(buffId);

				// A fresh entity is its own group of one, so each Group* property returns its
				// plain stat. Example: a lone Attack of -15 gives factor 1.15 with sign -1, so
				// GroupAttack returns -15.
				entity._groupList = new List<BuffEntity>();
				entity._groupList.Add(entity);

				// Priming the cache here spares MasterData a second lookup by ID.
				entity._masterData = masterData;

				entity._buffId	= buffId;
				// The int overload of Random.Range excludes its upper bound, hence Max + 1; with
				// Min 2 and Max 4 the count is 2, 3 or 4. An explicit lastingCount, 0 included, is
				// used as given.
				entity._count	= !lastingCount.HasValue ? UnityEngine.Random.Range(masterData.Min, masterData.Max + 1) : lastingCount.Value;

				entity._attack					= attack;
				entity._defence					= defence;
				entity._agility					= agility;
				entity._accuracy				= accuracy;
				entity._criticalRate			= criticalRate;
				entity._dodgeRate				= dodgeRate;
				entity._physicalResistance		= physicalResistance;
				entity._fireResistance			= fireResistance;
				entity._beamResistance			= beamResistance;
				entity._lightningResistance		= lightningResistance;
				entity._sonicResistance			= sonicResistance;
				entity._coldResistance			= coldResistance;
				entity._instadeathResistance	= instadeathResistance;
				entity._damageCoef				= damageCoef;
				entity._damageAdd				= damageAdd;
				entity._physicalDamageMin		= physicalDamageMin;
				entity._physicalDamageMax		= physicalDamageMax;
				entity._fireDamageMin			= fireDamageMin;
				entity._fireDamageMax			= fireDamageMax;
				entity._beamDamageMin			= beamDamageMin;
				entity._beamDamageMax			= beamDamageMax;
				entity._lightningDamageMin		= lightningDamageMin;
				entity._lightningDamageMax		= lightningDamageMax;
				entity._sonicDamageMin			= sonicDamageMin;
				entity._sonicDamageMax			= sonicDamageMax;
				entity._coldDamageMin			= coldDamageMin;
				entity._coldDamageMax			= coldDamageMax;
				entity._instadeathDamageMin		= instadeathDamageMin;
				entity._instadeathDamageMax		= instadeathDamageMax;
				entity._systemParam = systemParam;
			}
			catch(ArgumentException)
			{
				// Discards the partly initialised object instead of returning it.
				entity = null;
			}

			return entity;
		}

		/// <summary>
		/// Accumulator for one Group* fold. rate is the divisor for the next entry: it starts at 1,
		/// doubles to 2, then is capped at 3 for all later entries. rate still being 1 marks the
		/// first call, which sets ret instead of combining with it. sign comes from the last value
		/// only, while magnitudes use absolute values.
		/// </summary>
		struct GROUP_CALC
		{
			private float ret;
			private float rate;
			private float sign;
			/// <summary>
			/// Results for an empty list follow from these starting values: ResultInt gives 0,
			/// ResultFloatM gives 0 and ResultIntP gives -100.
			/// </summary>
			public GROUP_CALC(bool opt)
			{
				ret = 0f;
				rate = 1f;
				sign = 1f;
			}

			// パーセンテージ
			public void NextP(float val)
			{
				// Turns the percentage into a factor; 30 at weight 2 gives 1 + 30 / 2 × 0.01 =
				// 1.15.
				float r = 1f + Mathf.Abs(val) / rate * .01f;
				ret = rate != 1f ? ret * r : r;
				sign = val < 0f ? -1f : 1f;
				rate *= 2f;
				rate = rate > 3f ? 3f : rate;
			}

			// 乗算
			public void NextM(float val)
			{
				// Only the part above or below 1 is weighted: 0.8 at weight 2 gives 1 - 0.2 / 2 =
				// 0.9.
				float rate2 = val - 1f;
				float r = 1f + rate2 / rate;
				ret = rate != 1f ? ret * r : r;
				rate *= 2f;
				rate = rate > 3f ? 3f : rate;
			}

			// 加算
			public void Next(float val)
			{
				float r = Mathf.Abs(val) / rate;
				ret = rate != 1f ? ret + r : r;
				sign = val < 0f ? -1f : 1f;
				rate *= 2f;
				rate = rate > 3f ? 3f : rate;
			}
			/// <summary>
			/// Maps the compounded factor back to a percentage: 1.32 becomes 32.
			/// </summary>
			public int ResultIntP() => Mathf.RoundToInt((ret - 1f) * 100f * sign);
			public int ResultInt() => Mathf.RoundToInt(ret * sign);
			public float ResultFloatM() => ret;
		}
	}
}
