/*
 * Supplies a player character's battle stats and reactions to the shared battle logic in
 * BattleBrainBase. Stat getters combine the HumanEntity's base values, the item held in
 * _currentBattleCalculateSource (a weapon, or an other-item of DAMAGE or GRENADE type) and the
 * summed bonuses of active buffs. During a battle action sequence, Update writes a per-sequence
 * animation speed into the Animator every frame, and finishing the sequence resets it to 1. Being
 * targeted by an enemy rallies idle party members onto that enemy. Received damage updates HP,
 * achievement flags, the damage popup and buffs.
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
	public class HumanBattleBrain : BattleBrainBase
	{
		/// <summary>
		/// Caches the entity and behavior once; the stat getters, Update and the sequence reset
		/// read these fields and assume they are set.
		/// </summary>
		protected override void InitializeOnInstantiated()
		{
			this._pcEntity = GetBrain().GetEntity();
			this._humanBehavior = base.GetComponent<HumanBehavior>();
		}

		/// <summary>
		/// Resets both the stored speed and the Animator parameter, so the next sequence and normal
		/// animation both start at speed 1.
		/// </summary>
		protected override void OnFinishBattleActionSequence()
		{
			base.OnFinishBattleActionSequence();
			this._animationSpeedDuringThisBattleActionSequence = 1f;
			this._humanBehavior.Animator.SetFloat("AnimationSpeed", 1f);
		}

		/// <summary>
		/// Ignored outside an action sequence; a value set inside one lasts until
		/// OnFinishBattleActionSequence resets it.
		/// </summary>
		public void SetAnimationSpeedDuringThisBattleActionSequence(float speed)
		{
			if (IsInBattleActionSequence())
			{
				this._animationSpeedDuringThisBattleActionSequence = speed;
			}
		}

		/// <summary>
		/// Writes the stored speed every frame while a sequence runs; outside one, the
		/// AnimationSpeed parameter is left untouched.
		/// </summary>
		private void Update()
		{
			if (IsInBattleActionSequence())
			{
				this._humanBehavior.Animator.SetFloat("AnimationSpeed", this._animationSpeedDuringThisBattleActionSequence);
			}
		}

		protected override void IntoBattle()
		{
			base.IntoBattle();
		}

		protected override void ExitBattle()
		{
			base.ExitBattle();
			// Guard is cleared on leaving battle so the character does not keep guarding outside
			// it.
			this._humanBehavior.Guard = false;
		}

		/// <summary>
		/// Ranks this Agility among the party agilities, raises the rank by one if it is below the
		/// enemy average, then scales basis by RankToTimeCoef. Example: Agility 40 against enemies
		/// of 30 and 60 (average 45) adds 1 to the rank; with no enemies the rank is left
		/// unchanged.
		/// </summary>
		protected override float CalcTimeToAction(float basis)
		{
			float[] pcAgilities = base.GetPcAgilities();
			int rank = base.GetAgilityRank(this.Agility);
			IReadOnlyList<EnemyBattleBrain> enemies = BattleManager.GetEnemies();
			if (enemies.Count > 0)
			{
				if (this.Agility < enemies.Average((EnemyBattleBrain x) => (float)x.Agility))
				{
					rank++;
				}
			}
			return basis * base.RankToTimeCoef(rank, pcAgilities.Length);
		}

		protected override void OnTargeted(BattleBrainBase from)
		{
			// Only enemy attackers trigger the rally; targeting by any other kind of brain is
			// ignored.
			if (from is EnemyBattleBrain)
			{
				this.EmergencyCall((EnemyBattleBrain)from);
			}
		}

		public override void OnFired(FX_BulletBehaviourBase bullet)
		{
			// Interception needs an interceptable bullet, the BF_GEIGEKI_PG buff and a roll;
			// Random.Range(0, 100) returns 0 to 99, so a constant of 30 succeeds on 30 of 100
			// rolls.
			if (bullet.Interceptable && base.FindBuff("BF_GEIGEKI_PG") != null && Const.Get("SKILL_HUMAN_PATRIOT_ACCURACY") > UnityEngine.Random.Range(0, 100))
			{
				this.GetBrain().Intercept(bullet);
			}
		}

		/// <summary>
		/// Each party member with HP above 0 gets this enemy only if it has no target yet; a member
		/// who is riding is handled through its vehicle's VehicleBattleBrain instead of its own.
		/// </summary>
		public void EmergencyCall(EnemyBattleBrain target)
		{
			foreach (HumanEntity humanEntity in Singleton<GameManager>.Instance.GetAllPartyMembers(true))
			{
				if (humanEntity.Hp > 0)
				{
					BattleBrainBase battleBrainBase;
					if (humanEntity.IsRiding)
					{
						battleBrainBase = Singleton<GameManager>.Instance.FindVehicleGameObject(humanEntity.GetVehicle()).GetComponent<VehicleBattleBrain>();
					}
					else
					{
						battleBrainBase = Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity).GetComponent<HumanBattleBrain>();
					}
					if (battleBrainBase.GetTarget() == null)
					{
						battleBrainBase.SetTarget(target);
					}
				}
			}
		}

		protected override void ObserveTargetIsInvalidated(BattleBrainBase invalidated)
		{
			// Retargeting is skipped while an action sequence runs, so the current action keeps
			// its target.
			if (base.gameObject != null && !IsInBattleActionSequence())
			{
				GetBrain().ChangeOtherTarget();
			}
		}

		public override void ObserveAllThreatsGone()
		{
			base.ObserveAllThreatsGone();
			// Closes an action menu still waiting on this character, since there is nothing left
			// to act against.
			if (this.GetBrain().IsWaitingBattleActionMenu)
			{
				Singleton<ActionMenu>.Instance.ForceClose();
			}
		}

		public override int HpMax
		{
			get
			{
				return this._pcEntity.HpMax;
			}
		}

		public override int Hp
		{
			get
			{
				return this._pcEntity.Hp;
			}
			set
			{
				// Writes are dropped while the event script engine is in exclusive mode.
				if (!Singleton<EventScriptEngine>.Instance.IsInExclusiveMode)
				{
					int hp = this._pcEntity.Hp;
					this._pcEntity.Hp = value;
					// Going from 0 HP to above 0 asks GameManager to update the leader from the
					// current leader index.
					if (hp == 0 && this._pcEntity.Hp > 0)
					{
						Singleton<GameManager>.Instance.AutoUpdateLeader(Singleton<GameManager>.Instance.GetLeaderIndex(), false);
					}
				}
			}
		}

		public override int Attack
		{
			get
			{
				int strength = this._pcEntity.Strength;
				// Item attack comes from a weapon, or from an other-item only when its ProcessType
				// is DAMAGE or GRENADE; any other source, including none, adds 0.
				int itemAttack = (this._currentBattleCalculateSource as ItemHumanWeaponEntity != null) ? ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.Attack : ((this._currentBattleCalculateSource as ItemHumanOtherEntity == null || ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType != ProcessType.DAMAGE) ? ((this._currentBattleCalculateSource as ItemHumanOtherEntity == null || ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType != ProcessType.GRENADE) ? 0 : ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.Attack) : ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.Attack);
				int attack = strength + itemAttack;
				SkillEntity learnedSkill = this._pcEntity.GetLearnedSkill("SECRET_ARMS");
				if (learnedSkill != null)
				{
					// SECRET_ARMS adds its parameter as a percentage, rounded up: attack 50 with
					// parameter 15 gives 50 + ceil(7.5) = 58.
					attack += Mathf.CeilToInt(attack * (float)learnedSkill.GetParameter() / 100f);
				}
				// Buff GroupAttack values are summed as a percentage and rounded down, then the
				// total is clamped at 0: 58 with +10% gives 58 + floor(5.8) = 63.
				int buffBonus = Mathf.FloorToInt(attack * (this.Buffs.Sum((BuffEntity x) => x.GroupAttack) / 100f));
				attack = Mathf.Max(attack + buffBonus, 0);
				return attack;
			}
		}

		public override int Defence
		{
			get
			{
				int stamina = this._pcEntity.Stamina;
				// The buff percentage applies to stamina plus all protector Defence values, and
				// unlike Attack the result has no lower clamp.
				int protectorDefence = this._pcEntity.GetAllProtectors().Sum((ItemHumanProtectorEntity x) => x.MasterData.Defence);
				int defence = stamina + protectorDefence;
				int buffBonus = Mathf.FloorToInt(defence * (this.Buffs.Sum((BuffEntity x) => x.GroupDefence) / 100f));
				return defence + buffBonus;
			}
		}

		public override int Agility
		{
			get
			{
				int agility = this._pcEntity.Agility;
				// Agility buffs are percentages: 40 with -25% gives 40 + floor(-10) = 30, and the
				// result is clamped at 0.
				int buffBonus = Mathf.FloorToInt(agility * (this.Buffs.Sum((BuffEntity x) => x.GroupAgility) / 100f));
				return Mathf.Max(agility + buffBonus, 0);
			}
		}

		public override int Accuracy
		{
			get
			{
				int accuracy = this._pcEntity.Accuracy;
				int weaponAccuracy = (this._currentBattleCalculateSource as ItemHumanWeaponEntity != null) ? ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.Accuracy : 0;
				int withWeapon = accuracy + weaponAccuracy;
				// Accuracy buffs are flat points added to base plus weapon accuracy, not
				// percentages.
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupAccuracy);
				return Mathf.Max(withWeapon + buffBonus, 0);
			}
		}

		public override int CriticalRate
		{
			get
			{
				int criticalRate = this._pcEntity.CriticalRate;
				ItemHumanWeaponEntity itemHumanWeaponEntity = this._currentBattleCalculateSource as ItemHumanWeaponEntity;
				int weaponRate = (itemHumanWeaponEntity != null) ? itemHumanWeaponEntity.MasterData.CriticalRate : 0;
				int withWeapon = criticalRate + weaponRate;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupCriticalRate);
				int jobBonus = 0;
				// The job bonus applies only when the weapon's Profession equals the character's
				// JobId.
				if (itemHumanWeaponEntity != null && itemHumanWeaponEntity.MasterData.Profession == this.GetBrain().GetEntity().JobId)
				{
					jobBonus = itemHumanWeaponEntity.MasterData.CriticalRateJobBonus;
				}
				float CriticalCoef = 1f;
				// Every buff's CriticalCoef is multiplied together and scales the summed rate,
				// truncated toward zero: rate 20 with coefficients 1.5 and 0.5 gives (int)(20 ×
				// 0.75) = 15.
				this.Buffs.ForEach(delegate(BuffEntity x)
				{
					CriticalCoef *= x.CriticalCoef;
				});
				return Mathf.Max((int)((withWeapon + buffBonus + jobBonus) * CriticalCoef), 0);
			}
		}

		public override int CriticalRateWeaponOnly
		{
			// Only the weapon's own critical rate, without the base value, buffs or job bonus; 0
			// for any other source.
			get
			{
				if (!(this._currentBattleCalculateSource is ItemHumanWeaponEntity))
				{
					return 0;
				}
				return ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.CriticalRate;
			}
		}

		public override int DodgeRate
		{
			get
			{
				int dodge = this._pcEntity.Dodge;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupDodgeRate);
				return dodge + buffBonus;
			}
		}

		public override string AttackType
		{
			// An ItemHumanOtherEntity returns its AttackType whatever its ProcessType; a weapon
			// returns its own, and with neither the result is an empty string.
			get
			{
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackType;
				}
				if (this._currentBattleCalculateSource is ItemHumanWeaponEntity)
				{
					return ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.AttackType;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.DAMAGE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackType;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.GRENADE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackType;
				}
				return "";
			}
		}

		public override float AttackTypeParam1
		{
			// Same source order as AttackType, giving 0 when the source is neither item type.
			get
			{
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam1;
				}
				if (this._currentBattleCalculateSource is ItemHumanWeaponEntity)
				{
					return ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam1;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.DAMAGE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam1;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.GRENADE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam1;
				}
				return 0f;
			}
		}

		public override float AttackTypeParam2
		{
			get
			{
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam2;
				}
				if (this._currentBattleCalculateSource is ItemHumanWeaponEntity)
				{
					return ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam2;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.DAMAGE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam2;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.GRENADE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackTypeParam2;
				}
				return 0f;
			}
		}

		public override string BulletType
		{
			// Unlike AttackType, an other-item counts here only with ProcessType DAMAGE or
			// GRENADE; every other source falls back to a fixed bullet-type string.
			get
			{
				if (this._currentBattleCalculateSource is ItemHumanWeaponEntity)
				{
					return ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.BulletType;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.DAMAGE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.BulletType;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.GRENADE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.BulletType;
				}
				return "打撃";
			}
		}

		public override AttackAttribute AttackAttribute
		{
			// Falls back to PHYSICAL when the source is neither a weapon nor a DAMAGE or GRENADE
			// other-item.
			get
			{
				if (this._currentBattleCalculateSource is ItemHumanWeaponEntity)
				{
					return ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.AttackAttribute;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.DAMAGE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackAttribute;
				}
				if (this._currentBattleCalculateSource is ItemHumanOtherEntity && ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.ProcessType == ProcessType.GRENADE)
				{
					return ((ItemHumanOtherEntity)this._currentBattleCalculateSource).MasterData.AttackAttribute;
				}
				return AttackAttribute.PHYSICAL;
			}
		}

		public override string DefenceType
		{
			get
			{
				// Humans report the same fixed defence-type string in every case.
				return "地上";
			}
		}

		/// <summary>
		/// Each resistance is the entity's value plus flat buff points, with no clamp in either
		/// direction.
		/// </summary>
		public override int PhysicalResistance
		{
			get
			{
				int physicalResistance = this._pcEntity.PhysicalResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupPhysicalResistance);
				return physicalResistance + buffBonus;
			}
		}

		public override int FireResistance
		{
			get
			{
				int fireResistance = this._pcEntity.FireResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupFireResistance);
				return fireResistance + buffBonus;
			}
		}

		public override int BeamResistance
		{
			get
			{
				int beamResistance = this._pcEntity.BeamResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupBeamResistance);
				return beamResistance + buffBonus;
			}
		}

		public override int LightningResistance
		{
			get
			{
				int lightningResistance = this._pcEntity.LightningResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupLightningResistance);
				return lightningResistance + buffBonus;
			}
		}

		public override int SonicResistance
		{
			get
			{
				int sonicResistance = this._pcEntity.SonicResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupSonicResistance);
				return sonicResistance + buffBonus;
			}
		}

		public override int ColdResistance
		{
			get
			{
				int coldResistance = this._pcEntity.ColdResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupColdResistance);
				return coldResistance + buffBonus;
			}
		}

		public override int InstadeathResistance
		{
			get
			{
				int instadeathResistance = this._pcEntity.InstadeathResistance;
				int buffBonus = this.Buffs.Sum((BuffEntity x) => x.GroupInstadeathResistance);
				return instadeathResistance + buffBonus;
			}
		}

		public override string Species
		{
			get
			{
				return this._pcEntity.MasterData.Species;
			}
		}

		public override bool Antiaircraft
		{
			get
			{
				// True only when the source is a weapon whose master data has Antiaircraft set.
				return this._currentBattleCalculateSource is ItemHumanWeaponEntity && ((ItemHumanWeaponEntity)this._currentBattleCalculateSource).MasterData.Antiaircraft;
			}
		}

		public HumanBrain GetBrain()
		{
			return (HumanBrain)base.GetBrain();
		}

		public HumanEntity GetEntity()
		{
			return this._pcEntity;
		}

		protected override void CompleteDamageStatement(ref DamageStatement damageStatement)
		{
		}

		/// <summary>
		/// Records the largest hit taken and counts dodges in game flags, then applies the damage,
		/// shows the popup, adds any attached buff and lets the attacker run its special hit
		/// effect.
		/// </summary>
		protected override void ReceiveDamageStatement(DamageStatement damageStatement)
		{
			// The stored maximum changes only on a real hit larger than it: with the flag at 120,
			// a hit of 150 stores 150 and a hit of 90 changes nothing.
			if (!damageStatement.isMiss && !damageStatement.isNonDamage && damageStatement.damage > 0 && damageStatement.damage > Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_PLAYER"))
			{
				Singleton<GameManager>.Instance.SetFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_PLAYER", damageStatement.damage);
			}
			// A miss counts as a dodge only when it is not marked non-damage and carries a
			// positive damage value.
			if (damageStatement.isMiss && !damageStatement.isNonDamage && damageStatement.damage > 0)
			{
				Singleton<GameManager>.Instance.IncrementFlag("SF_ACHIEVEMENT_DODGE_COUNT");
			}
			// HP is clamped to 0..HpMax through the Hp setter, so the exclusive-mode check and the
			// leader update also apply here: 30 HP taking 50 becomes 0.
			this.Hp = Mathf.Clamp(this.Hp - damageStatement.damage, 0, this.HpMax);
			base.GetComponentInChildren<DamagePopupSpawner>().BeAttackedListener(damageStatement, damageStatement.damage);
			if (damageStatement.buff != null)
			{
				base.AddBuffAndEffect(damageStatement.buff, true);
			}
			// The attacker's special hit effect runs only on a hit with actSpecialEnable, aimed at
			// this defender's game object.
			if (!damageStatement.isMiss && damageStatement.actSpecialEnable)
			{
				((BattleBrainBase)damageStatement.Attacker).ActSpecialBuffHit(damageStatement.actionInfo, null, ReferenceHelper.Get(((BattleBrainBase)damageStatement.Defender).gameObject, true, true));
			}
		}

		/// <summary>
		/// Holds the base stats and HP that most getters read; set in InitializeOnInstantiated.
		/// </summary>
		private HumanEntity _pcEntity;

		private HumanBehavior _humanBehavior;

		/// <summary>
		/// Animator speed for the current action sequence; 1 is the value restored after each
		/// sequence.
		/// </summary>
		private float _animationSpeedDuringThisBattleActionSequence = 1f;
	}
}
