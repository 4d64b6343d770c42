/*
 * Adapts a vehicle to the battle system. Stats come from the vehicle entity cached at
 * instantiation and from the weapon last passed to PrepareCalculate, so Attack, Accuracy,
 * CriticalRate and Antiaircraft reflect the most recently prepared weapon. Buffs, the driver's
 * learned skills and installed trait chips add to or scale those base values. Incoming damage
 * flows through ReceiveDamageStatement, which breaks vehicle parts, lowers SP (exposed as Hp),
 * records achievement and tutorial flags and applies buffs. When an enemy targets the vehicle,
 * living party members without a target are rallied onto that enemy, and interceptable bullets may
 * be shot down by intercept-type weapons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Effect.Bullet;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI;
using UnityEngine;

namespace Pritavex.Character
{
	public class VehicleBattleBrain : BattleBrainBase
	{
		/// <summary>
		/// The cast throws if the attached brain is not a VehicleBrain.
		/// </summary>
		public VehicleBrain GetBrain()
		{
            return (VehicleBrain)base.GetBrain();
		}

		protected override void InitializeOnInstantiated()
		{
			// Cached once here; every stat getter and the damage handler read this field, so it
			// must be set before any of them run.
			_vehicleEntity = GetBrain().GetEntity();
		}

		/// <summary>
		/// Scales the base wait by a coefficient chosen from the vehicle's agility rank among party
		/// agilities. Being slower than the enemies' average agility increments the rank, so rank 2
		/// becomes 3 before RankToTimeCoef maps it. With no enemies the average is skipped, which
		/// also keeps Average from throwing on an empty sequence.
		/// </summary>
		protected override float CalcTimeToAction(float basis)
		{
			float[] pcAgilities = GetPcAgilities();
			int rank = GetAgilityRank(Agility);
			IReadOnlyList<EnemyBattleBrain> enemies = BattleManager.GetEnemies();
			if (enemies.Count > 0 && Agility < enemies.Average((EnemyBattleBrain x) => x.Agility))
			{
				rank++;
			}
			float time = RankToTimeCoef(rank, pcAgilities.Length);
			return basis * time;
		}

		/// <summary>
		/// Must run before reading Attack, Accuracy, CriticalRate, BulletType, AttackAttribute or
		/// Antiaircraft, which read the stored weapon directly.
		/// </summary>
		public void PrepareCalculate(VehicleWeaponBehavior weapon)
		{
			_currentWeapon = weapon.GetEntity();
		}

		/// <summary>
		/// For each party member with positive HP, picks the brain that fights for them: the
		/// vehicle's brain when riding, otherwise the human's own. Only brains with no current
		/// target are redirected, so existing targets are kept.
		/// </summary>
		public void EmergencyCall(EnemyBattleBrain target)
		{
			foreach (HumanEntity humanEntity in Singleton<GameManager>.Instance.GetAllPartyMembers(true))
			{
				if (humanEntity.Hp > 0)
				{
					BattleBrainBase component;
					if (humanEntity.IsRiding)
					{
						component = Singleton<GameManager>.Instance.FindVehicleGameObject(humanEntity.GetVehicle()).GetComponent<VehicleBattleBrain>();
					}
					else
					{
						component = Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity).GetComponent<HumanBattleBrain>();
					}
					if (component.GetTarget() == null)
					{
						component.SetTarget(target);
					}
				}
			}
		}

		public override bool IsDead
		{
			get
			{
				// Death depends only on the LARGE_BROKEN condition, not on SP reaching zero.
				return _vehicleEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN;
			}
		}

		protected override void ObserveTargetIsInvalidated(BattleBrainBase invalidated)
		{
			// Retargeting waits while an action sequence runs; the Unity null check skips a
			// destroyed object.
			if (base.gameObject != null && !IsInBattleActionSequence())
			{
				GetBrain().ChangeOtherTarget();
			}
		}

		public override void ObserveAllThreatsGone()
		{
			base.ObserveAllThreatsGone();
			// An action menu left open for input is closed once no threats remain.
			if (GetBrain().IsWaitingBattleActionMenu)
			{
				Singleton<ActionMenu>.Instance.ForceClose();
			}
		}

		protected override void OnTargeted(BattleBrainBase from)
		{
			// Only enemy attackers trigger the rally.
			if (from is EnemyBattleBrain enemyBattleBrain)
			{
				EmergencyCall(enemyBattleBrain);
			}
		}

		public override void OnFired(FX_BulletBehaviourBase bullet)
		{
			if (!bullet.Interceptable)
			{
				return;
			}
			// Weapons are tried in order; the first intercept-type weapon that can shoot and
			// passes its roll spends a bullet and intercepts, ending the loop. A failed roll moves
			// on to the next weapon.
			foreach (ItemVehicleWeaponEntity itemVehicleWeaponEntity in GetEntity().GetAllWeapons(false, false))
			{
			    if (itemVehicleWeaponEntity.MasterData.RangeShapeType == RangeShapeType.INTERCEPT && itemVehicleWeaponEntity.IsShotPossible())
				{
					// Sums the first parameter of every GEIGEKI chip as a multiplier on weapon
					// accuracy; with no such chips the sum is 0 and is replaced by 1 so accuracy
					// is used unchanged.
					float chipMultiplier = _vehicleEntity.GetAllTraitChip(false).
						Where((ItemVehicleTraitChipEntity traitChip) => traitChip.MasterData.ProcessType == ProcessType.GEIGEKI).ToArray<
							ItemVehicleTraitChipEntity>().Sum((ItemVehicleTraitChipEntity x) => x.MasterData.Params[0]);
					if (chipMultiplier == 0f)
					{
						chipMultiplier = 1f;
					}
					// Example: accuracy 40 with chips summing 1.5 gives 60. The roll is 0 to 99,
					// so 60 >= roll succeeds in 61 of 100 outcomes, and a chance of 99 or more
					// always succeeds.
					int hitChance = Mathf.CeilToInt(itemVehicleWeaponEntity.Accuracy * chipMultiplier);
					int roll = UnityEngine.Random.Range(0, 100);
					if (hitChance >= roll)
					{
						itemVehicleWeaponEntity.UseBullet();
						GetBrain().Intercept(bullet, itemVehicleWeaponEntity);
						return;
					}
				}
			}
		}

		protected override bool CanAdvanceActiveTime()
		{
			HumanEntity driver = _vehicleEntity.GetDriver();
			// Active time advances only while a driver is seated and alive, on top of the base
			// conditions.
			return driver != null && driver.Hp > 0 && base.CanAdvanceActiveTime();
		}

		public override int HpMax
		{
			get
			{
				// HP for battle purposes is the vehicle's SP.
				return _vehicleEntity.SpMax;
			}
		}

		public override int Hp
		{
			get
			{
				return _vehicleEntity.Sp;
			}
			set
			{
				// Writes are dropped while the event script engine is in exclusive mode, so SP
				// holds steady during such sequences.
				if (!Singleton<EventScriptEngine>.Instance.IsInExclusiveMode)
				{
					_vehicleEntity.Sp = value;
				}
			}
		}

		public override int Attack
		{
			get
			{
				// Each later bonus is a percentage of the skill-adjusted attack, not compounded.
				// Example: weapon 100 with SECRET_AIM parameter 10 gives 110; buffs summing 20 add
				// Floor(22)=22; a matching support chip of 15 adds Floor(16.5)=16; result 148 plus
				// any main cannon bonus, floored at 0.
				int attack = _currentWeapon.Attack;
				HumanEntity driver = _vehicleEntity.GetDriver();
				if (driver != null)
				{
					SkillEntity learnedSkill = driver.GetLearnedSkill("SECRET_AIM");
					if (learnedSkill != null)
					{
						attack += Mathf.CeilToInt(attack * (float)learnedSkill.GetParameter() / 100f);
					}
				}
				int buffBonus = Mathf.FloorToInt(attack * (Buffs.Sum((BuffEntity x) => x.GroupAttack) / 100f));
				int supportBonus = 0;
				// Support chips count only when their type matches the prepared weapon:
				// CANNON_SUPPORT with CANNON, VULCAN_SUPPORT with MACHINE_GUN, SE_SUPPORT with SE.
				// Parameters are truncated to int and summed as a percentage.
				foreach (ItemVehicleTraitChipEntity itemVehicleTraitChipEntity in _vehicleEntity.GetAllTraitChip(false))
				{
					if (itemVehicleTraitChipEntity.MasterData.ProcessType == ProcessType.CANNON_SUPPORT)
					{
						if (_currentWeapon.MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
						{
							supportBonus += (int)itemVehicleTraitChipEntity.MasterData.Params[0];
						}
					}
					else if (itemVehicleTraitChipEntity.MasterData.ProcessType == ProcessType.VULCAN_SUPPORT)
					{
						if (_currentWeapon.MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
						{
							supportBonus += (int)itemVehicleTraitChipEntity.MasterData.Params[0];
						}
					}
					else if (itemVehicleTraitChipEntity.MasterData.ProcessType == ProcessType.SE_SUPPORT && _currentWeapon.MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.SE)
					{
						supportBonus += (int)itemVehicleTraitChipEntity.MasterData.Params[0];
					}
				}
				supportBonus = Mathf.FloorToInt(attack * (float)supportBonus / 100f);
				float mainCannonPercent = 0f;
				// Every installed weapon with this ID adds the configured percentage once,
				// whichever weapon is firing, so two such weapons double it.
				foreach (ItemVehicleWeaponEntity itemVehicleWeaponEntity in _vehicleEntity.GetAllWeapons(false, false))
				{
					if (itemVehicleWeaponEntity.ItemId == "VWID_S_MAIN_CANNON_SUPPORT")
					{
						mainCannonPercent += Const.Get("MAIN_CANNON_SUPPORT_ENHANCEMENT");
					}
				}
				int mainCannonBonus = Mathf.FloorToInt(attack * mainCannonPercent / 100f);
				return Mathf.Max(attack + buffBonus + supportBonus + mainCannonBonus, 0);
			}
		}

		public override int Defence
		{
			get
			{
				int defence = _vehicleEntity.Defence;
				// Buff defence is a percentage: defence 50 with +30% gives 50+Floor(15)=65. Unlike
				// Attack and Agility, no clamp at zero.
				return defence + Mathf.FloorToInt(defence * (Buffs.Sum((BuffEntity x) => x.GroupDefence) / 100f));
			}
		}

		public override int Agility
		{
			get
			{
				int agility = _vehicleEntity.Agility;
				// Negative buff percentages lower agility, clamped at 0; 30 with -50% gives
				// 30+Floor(-15)=15.
				int buffBonus = Mathf.FloorToInt(agility * (Buffs.Sum((BuffEntity x) => x.GroupAgility) / 100f));
				return Mathf.Max(agility + buffBonus, 0);
			}
		}

		public override int Accuracy
		{
			get
			{
				int accuracy = _currentWeapon.Accuracy;
				// Buff accuracy adds flat points, not a percentage.
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupAccuracy);
				return accuracy + buffBonus;
			}
		}

		public override int CriticalRate
		{
			get
			{
				// Flat bonuses from weapon, buffs and the driver's SATISFACTION skill are summed,
				// then scaled by the product of every buff's CriticalCoef and the second parameter
				// of each KAISIN chip whose first parameter equals the weapon's mount index:
				// (10+5+5)*1.5*2 = 60. The cast truncates before the clamp at 0.
				int criticalRate = _currentWeapon.MasterData.CriticalRate;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupCriticalRate);
				float CriticalCoef = 1f;
				Buffs.ForEach(delegate(BuffEntity x)
				{
					CriticalCoef *= x.CriticalCoef;
				});
				int skillBonus = 0;
				HumanEntity driver = _vehicleEntity.GetDriver();
				if (driver != null)
				{
					SkillEntity learnedSkill = driver.GetLearnedSkill("SATISFACTION");
					if (learnedSkill != null)
					{
						skillBonus = learnedSkill.GetParameter();
					}
				}
				int equippingMountIndex = GetEntity().GetEquippingMountIndex(_currentWeapon);
				IReadOnlyList<ItemVehicleTraitChipEntity> allTraitChip = _vehicleEntity.GetAllTraitChip(false);
				float chipCoef = 1f;
				foreach (ItemVehicleTraitChipEntity itemVehicleTraitChipEntity in allTraitChip)
				{
					if (itemVehicleTraitChipEntity.MasterData.ProcessType == ProcessType.KAISIN && itemVehicleTraitChipEntity.MasterData.Params[0] == equippingMountIndex)
					{
						chipCoef *= itemVehicleTraitChipEntity.MasterData.Params[1];
					}
				}
				return Mathf.Max((int)((criticalRate + buffBonus + (float)skillBonus) * CriticalCoef * chipCoef), 0);
			}
		}

		public override int CriticalRateWeaponOnly
		{
			get
			{
				// Weapon rate alone, without buffs, skills or chips.
				return _currentWeapon.MasterData.CriticalRate;
			}
		}

		public override int DodgeRate
		{
			get
			{
				// Flat sum of vehicle dodge, buff dodge and the driver's DODGE_PLUS parameter,
				// with no clamp.
				int dodge = _vehicleEntity.Dodge;
				int skillBonus = 0;
				HumanEntity driver = _vehicleEntity.GetDriver();
				if (driver != null)
				{
					SkillEntity learnedSkill = driver.GetLearnedSkill("DODGE_PLUS");
					if (learnedSkill != null)
					{
						skillBonus = learnedSkill.GetParameter();
					}
				}
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupDodgeRate);
				return dodge + buffBonus + skillBonus;
			}
		}

		/// <summary>
		/// This getter and the two after it fall back to an empty string or zero when no weapon has
		/// been prepared.
		/// </summary>
		public override string AttackType
		{
			get
			{
				if (_currentWeapon != null)
				{
					return _currentWeapon.MasterData.AttackType;
				}
				return "";
			}
		}

		public override float AttackTypeParam1
		{
			get
			{
				if (_currentWeapon != null)
				{
					return _currentWeapon.MasterData.AttackTypeParam1;
				}
				return 0f;
			}
		}

		public override float AttackTypeParam2
		{
			get
			{
				if (_currentWeapon != null)
				{
					return _currentWeapon.MasterData.AttackTypeParam2;
				}
				return 0f;
			}
		}

		public override string BulletType
		{
			get
			{
				return _currentWeapon.MasterData.BulletType;
			}
		}

		public override AttackAttribute AttackAttribute
		{
			get
			{
				return _currentWeapon.MasterData.AttackAttribute;
			}
		}

		/// <summary>
		/// Fixed value, independent of vehicle and weapon.
		/// </summary>
		public override string DefenceType
		{
			get
			{
				return "地上";
			}
		}

		public override int PhysicalResistance
		{
			get
			{
				// Each resistance is the vehicle's value plus a flat buff sum, with no clamp.
				int physicalResistance = _vehicleEntity.PhysicalResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupPhysicalResistance);
				return physicalResistance + buffBonus;
			}
		}

		public override int FireResistance
		{
			get
			{
				int fireResistance = _vehicleEntity.FireResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupFireResistance);
				return fireResistance + buffBonus;
			}
		}

		public override int BeamResistance
		{
			get
			{
				int beamResistance = _vehicleEntity.BeamResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupBeamResistance);
				return beamResistance + buffBonus;
			}
		}

		public override int LightningResistance
		{
			get
			{
				int lightningResistance = _vehicleEntity.LightningResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupLightningResistance);
				return lightningResistance + buffBonus;
			}
		}

		public override int SonicResistance
		{
			get
			{
				int sonicResistance = _vehicleEntity.SonicResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupSonicResistance);
				return sonicResistance + buffBonus;
			}
		}

		public override int ColdResistance
		{
			get
			{
				int coldResistance = _vehicleEntity.ColdResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupColdResistance);
				return coldResistance + buffBonus;
			}
		}

		public override int InstadeathResistance
		{
			get
			{
				int instadeathResistance = _vehicleEntity.InstadeathResistance;
				int buffBonus = Buffs.Sum((BuffEntity x) => x.GroupInstadeathResistance);
				return instadeathResistance + buffBonus;
			}
		}

		public override string Species
		{
			get
			{
				return "機械";
			}
		}

		public override bool Antiaircraft
		{
			get
			{
				// A weapon not antiaircraft by itself counts as such if an ANTIAIRCRAFT chip's
				// first parameter equals its mount index. An exception during the lookup falls
				// through to the weapon's own false flag.
				if (!_currentWeapon.MasterData.Antiaircraft)
				{
					try
					{
						VehicleEntity vehicleEntity = GetBrain().GetEntity();
						int equippingMountIndex = vehicleEntity.GetEquippingMountIndex(_currentWeapon);
						IReadOnlyList<ItemVehicleTraitChipEntity> allTraitChip = vehicleEntity.GetAllTraitChip(false);
						for (int i = 0; i < allTraitChip.Count; i++)
						{
							ItemVehicleTraitChipEntity itemVehicleTraitChipEntity = allTraitChip[i];
							if (itemVehicleTraitChipEntity.MasterData.ProcessType == ProcessType.ANTIAIRCRAFT && equippingMountIndex == itemVehicleTraitChipEntity.MasterData.Params[0])
							{
								return true;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				return _currentWeapon.MasterData.Antiaircraft;
			}
		}

		public VehicleEntity GetEntity()
		{
			return _vehicleEntity;
		}

		/// <summary>
		/// Vehicles add nothing to the statement before it is received.
		/// </summary>
		protected override void CompleteDamageStatement(ref DamageStatement damageStatement)
		{
		}

		protected override void ReceiveDamageStatement(DamageStatement damageStatement)
		{
			BrokenVehiclePartUtils.IBrokenVhiclePart brokenPart;
			// Damage returns true when a part broke; only then is the break effect played and the
			// broken part and its condition recorded in the statement.
			if (_vehicleEntity.Damage(damageStatement.damage, out brokenPart))
			{
				base.GetComponent<VehicleBehavior>().EmitBrokenTriggerEffect(brokenPart);
				damageStatement.brokenSelectedPart = brokenPart;
				damageStatement.brokenDamagedCondition = brokenPart.RequestDamagedCondition();
				// Sets the tutorial flag on the first break once the IRONBASE_RELATION flag is
				// positive.
				if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_TUTORIAL_EVENT_0080_0010") == 0 && Singleton<GameManager>.Instance.GetIntegerFlag(Const.IRONBASE_RELATION) > 0)
				{
					Singleton<GameManager>.Instance.SetFlag("SF_TUTORIAL_EVENT_0080_0010", 1);
				}
			}
			// Tracks the largest damage dealt to the player; misses and non-damage hits are
			// excluded.
			if (!damageStatement.isMiss && !damageStatement.isNonDamage && damageStatement.damage > 0 && damageStatement.damage > Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_PLAYER"))
			{
				Singleton<GameManager>.Instance.SetFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_PLAYER", damageStatement.damage);
			}
			// A miss carrying positive damage counts toward the dodge achievement.
			if (damageStatement.isMiss && !damageStatement.isNonDamage && damageStatement.damage > 0)
			{
				Singleton<GameManager>.Instance.IncrementFlag("SF_ACHIEVEMENT_DODGE_COUNT");
			}
			// Clamped to 0..HpMax, so negative damage heals only up to the maximum.
			Hp = Mathf.Clamp(Hp - damageStatement.damage, 0, HpMax);
			GetComponentInChildren<DamagePopupSpawner>().BeAttackedListener(damageStatement, damageStatement.damage);
            // Checked after SP is updated so the flag is set on the hit that brings SP to zero.
            if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_TUTORIAL_EVENT_0060_0010") == 0 && Singleton<GameManager>.Instance.GetIntegerFlag(Const.IRONBASE_RELATION) > 0 && Hp <= 0)
            {
                Singleton<GameManager>.Instance.SetFlag("SF_TUTORIAL_EVENT_0060_0010", 1);
            }
			if (damageStatement.buff != null)
			{
				AddBuffAndEffect(damageStatement.buff, true);
			}
			// On a hit with special enabled, the attacker's special buff is run against this
			// defender's game object.
			if (!damageStatement.isMiss && damageStatement.actSpecialEnable)
			{
				((BattleBrainBase)damageStatement.Attacker).ActSpecialBuffHit(damageStatement.actionInfo, null, ReferenceHelper.Get(((BattleBrainBase)damageStatement.Defender).gameObject, true, true));
			}
		}

		/// <summary>
		/// Vehicle this brain fights for, set in InitializeOnInstantiated.
		/// </summary>
		private VehicleEntity _vehicleEntity;

		/// <summary>
		/// Weapon whose stats the getters report, set by PrepareCalculate.
		/// </summary>
		private ItemVehicleWeaponEntity _currentWeapon;
	}
}
