/*
 * Works out battle results as DamageStatement objects and applies per-turn buff effects. Calculate
 * is the entry point: it picks a branch from the attacker's attack type, an item source, a skill
 * source, or an ordinary weapon hit. Non-damage items go to CalculateItem, and weapon hits pass
 * through a hit roll and a critical roll before reaching DamageToAttributeResistance, which slip
 * damage also uses. Negative damage means recovery throughout. TurnStartPhase and TurnEndPhase are
 * coroutines that apply CURE heals and damage-over-time buffs, and they read the GameManager,
 * MasterManager and MapJumpManager singletons and Unity's shared random generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pritavex.UI;
using Pritavex.Master;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Character;

namespace Pritavex.Battle
{
	public static class BattleCalculator
	{
		/// <summary>
		/// Adjusts raw damage for the attacker's attribute skill, the defender's resistance to the
		/// attribute, and group and attack buffs, in that order. A damage of 0 or less after these
		/// steps is kept, and a negative value comes out when resistance exceeds 100.
		/// </summary>
		public static int DamageToAttributeResistance(BattleBrainBase defender, BattleBrainBase attacker, AttackAttribute attackAttribute, int damage, int damageWidth, bool buffOff, bool isCritical)
		{
			// Enemy attackers and a null attacker (slip damage) get no attribute skill bonus, and
			// buffOff skips it too.
			if (!buffOff && attacker != null && !(attacker is EnemyBattleBrain))
			{
				// A vehicle attacker takes its driver's skills, so a driven vehicle gains the
				// driver's attribute bonus.
				HumanEntity humanEntity = (attacker is HumanBattleBrain) ? ((HumanBattleBrain)attacker).GetEntity() : ((attacker is VehicleBattleBrain) ? ((VehicleBattleBrain)attacker).GetEntity().GetDriver() : null);
				if (humanEntity != null)
				{
					SkillEntity skillEntity = null;
					switch (attackAttribute)
					{
					case AttackAttribute.BEAM:
						skillEntity = humanEntity.GetLearnedSkill("BEAM_IQ");
						break;
					case AttackAttribute.FIRE:
						skillEntity = humanEntity.GetLearnedSkill("FIRE_IQ");
						break;
					case AttackAttribute.COLD:
						skillEntity = humanEntity.GetLearnedSkill("FROST_IQ");
						break;
					case AttackAttribute.LIGHTNING:
						skillEntity = humanEntity.GetLearnedSkill("SHOCK_IQ");
						break;
					case AttackAttribute.SONIC:
						skillEntity = humanEntity.GetLearnedSkill("SOUND_WAVE_IQ");
						break;
					}
					if (skillEntity != null)
					{
						// The skill parameter is a percentage bonus rounded up, for example damage
						// 50 with parameter 10 gives 50 + ceil(5.0) = 55.
						damage += Mathf.CeilToInt(damage * (float)skillEntity.GetParameter() / 100f);
					}
				}
			}
			float attributeResistance = defender.GetAttributeResistance(attackAttribute);
			if (!isCritical)
			{
				// Resistance is a percentage taken off damage, and damageWidth is added up to 100
				// resistance and subtracted above it. Damage 100, resistance 20, width 3 gives 100
				// - 20 + 3 = 83; resistance 150 gives 100 - 150 - 3 = -53, which recovers HP.
				damage = (int)(damage - damage * (attributeResistance / 100f) + ((attributeResistance <= 100f) ? damageWidth : ((float)(-(float)damageWidth))));
			}
			else if (attributeResistance >= 101f)
			{
				// Critical hits ignore ordinary resistance and damageWidth, and only resistance of
				// 101 or more (absorption) still applies.
				damage = (int)(damage - damage * (attributeResistance / 100f));
			}
			if (!buffOff)
			{
				float damageCoef = 1f;
				// GroupDamageAdd values are summed, while the coefficients on the defender's and
				// the attacker's buffs multiply together.
				int groupDamageAdd = defender.Buffs.Sum((BuffEntity x) => x.GroupDamageAdd);
				defender.Buffs.ForEach(delegate(BuffEntity x)
				{
					damageCoef *= x.GroupDamageCoef;
				});
				float damageCoefAttack = 1f;
				if (attacker != null)
				{
					attacker.Buffs.ForEach(delegate(BuffEntity x)
					{
						damageCoefAttack *= x.AttackDamageCoef;
					});
				}
				// Example: damage 80, group add 5, defender coefficient 0.5, attacker coefficient
				// 1.2 gives floor(85 * 0.6) = 51.
				damage = Mathf.FloorToInt((damage + groupDamageAdd) * damageCoef * damageCoefAttack);
			}
			if (damage == 0)
			{
				// A zero result becomes a random 0 to 3 (Random.Range with ints excludes 4),
				// negated when resistance exceeds 100 so that absorbing defenders still recover a
				// little.
				damage = UnityEngine.Random.Range(0, 4) * ((attributeResistance <= 100f) ? 1 : -1);
			}
			return damage;
		}

		/// <summary>
		/// Fills the statement from the item's ProcessType. isNonDamage starts true and is cleared
		/// only by the cases that change HP, and isMiss marks a use that had nothing to act on.
		/// </summary>
		public static void CalculateItem(DamageStatement statement, BattleBrainBase attacker, BattleBrainBase defender, ItemHumanOtherEntity item)
		{
			statement.itemProcessType = item.MasterData.ProcessType;
			statement.isNonDamage = true;
			switch (item.MasterData.ProcessType)
			{
			case ProcessType.KAIFUKU:
				statement.isNonDamage = false;
				if (!defender.IsDead && defender is HumanBattleBrain)
				{
					// Random.Range with ints excludes the upper bound, so the +1 makes Params[1]
					// reachable, for example Params 20 and 30 give 20 to 30 inclusive.
					int recovery = UnityEngine.Random.Range((int)item.MasterData.Params[0], (int)item.MasterData.Params[1] + 1);
					if (attacker is HumanBattleBrain)
					{
						SkillEntity medicineSkill = ((HumanBattleBrain)attacker).GetEntity().GetLearnedSkill("MEDICINE_IQ");
						if (medicineSkill != null)
						{
							// The user's MEDICINE_IQ parameter adds that percentage rounded up,
							// for example 40 recovery with parameter 25 becomes 50.
							recovery += Mathf.CeilToInt(recovery * (float)medicineSkill.GetParameter() / 100f);
						}
					}
					// Recovery is stored as negative damage.
					statement.damage = -recovery;
					return;
				}
				statement.isMiss = true;
				return;
			case ProcessType.MANTAN:
				statement.isNonDamage = false;
				if (!defender.IsDead && defender is HumanBattleBrain)
				{
					// Restores the full HpMax as negative damage.
					statement.damage = -defender.HpMax;
					return;
				}
				statement.isMiss = true;
				return;
			case ProcessType.FUKKATU:
				statement.isNonDamage = false;
				if (defender.IsDead && defender is HumanBattleBrain)
				{
					// -1 on a dead human target is the revive amount.
					statement.damage = -1;
					return;
				}
				statement.isMiss = true;
				return;
			case ProcessType.INUNOESA:
				statement.isNonDamage = false;
				// Any target that is alive and is not a vehicle qualifies, enemies included.
				if (!defender.IsDead && !(defender is VehicleBattleBrain))
				{
					statement.damage = -UnityEngine.Random.Range((int)item.MasterData.Params[0], (int)item.MasterData.Params[1] + 1);
					return;
				}
				statement.isMiss = true;
				return;
			case ProcessType.NEMURI_KAIFUKU:
				// The group-removal cases leave isNonDamage true and report a miss only when no
				// matching buff was found.
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "SLEEP", ref statement.isMiss);
				return;
			case ProcessType.MAHI_KAIFUKU:
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "PARALYZE", ref statement.isMiss);
				return;
			case ProcessType.MOE_KAIFUKU:
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "FIRE_DAMAGE", ref statement.isMiss);
				return;
			case ProcessType.HIE_KAIFUKU:
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "COLD_DAMAGE", ref statement.isMiss);
				return;
			case ProcessType.MEICYUU_KAIFUKU:
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "ACC_DWN", ref statement.isMiss);
				return;
			case ProcessType.KAIHI_KAIFUKU:
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "DOD_DWN", ref statement.isMiss);
				return;
			case ProcessType.DOKU_KAIFUKU:
				BattleCalculator.RemoveGroupBuffsFromBothVehicleAndDriver(defender, "POISON_DAMAGE", ref statement.isMiss);
				return;
			case ProcessType.KURUMA_KAIFUKU:
				statement.isNonDamage = false;
				if (!defender.IsDead && defender is VehicleBattleBrain)
				{
					// Vehicle repair uses only Params[0] and raises it by the user's ARMOR_MASTER
					// percentage, rounded up.
					int repair = (int)item.MasterData.Params[0];
					if (attacker is HumanBattleBrain)
					{
						SkillEntity armorSkill = ((HumanBattleBrain)attacker).GetEntity().GetLearnedSkill("ARMOR_MASTER");
						if (armorSkill != null)
						{
							repair += Mathf.CeilToInt(repair * (float)armorSkill.GetParameter() / 100f);
						}
					}
					statement.damage = -repair;
					return;
				}
				statement.isMiss = true;
				return;
			case ProcessType.DANYAKU_KAIFUKU:
			case ProcessType.SE_DANYAKU_KAIFUKU:
			{
				((ItemVehicleWeaponEntity)statement.actionInfo.data2).ReloadBullets((int)item.MasterData.Params[0]);
				string textId = (item.MasterData.ProcessType == ProcessType.DANYAKU_KAIFUKU) ? "HOID_SPARE_AMMUNITION_010" : "HOID_SPARE_GUNPOWDER_010";
				DamagePopup parent = DamagePopupSpawner.BattleBrainTextIdPopup(defender, textId, "BUFFCOLOR_010_10_0180", null);
				string amountText = ((int)item.MasterData.Params[0]).ToString();
				DamagePopupSpawner.BattleBrainTextPopup(defender, amountText, "BUFFCOLOR_010_10_0180", parent);
				return;
			}
			case ProcessType.HASON_SYUURI:
				statement.isMiss = true;
				if (defender is VehicleBattleBrain)
				{
					VehicleEntity damagedVehicle = ((VehicleBattleBrain)defender).GetEntity();
					statement.isMiss = false;
					DamagePopupSpawner.BattleBrainTextIdPopup(defender, "HOID_DAMAGE_REPAIR_KIT", "BUFFCOLOR_010_10_0180", null);
					// Repairs the part named by actionInfo.data2 only when its condition is worse
					// than NORMAL and no worse than MEDIUM_BROKEN in enum order. Otherwise the
					// popup still shows and isMiss stays false.
					if (damagedVehicle.RequestDamagedCondition(statement.actionInfo.data2) != BrokenVehiclePartUtils.DamagedCondition.NORMAL && damagedVehicle.RequestDamagedCondition(statement.actionInfo.data2) <= BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
					{
						damagedVehicle.RepairParts(BrokenVehiclePartUtils.DamagedCondition.NORMAL, statement.actionInfo.data2);
						return;
					}
				}
				// A non-vehicle target leaves isMiss true, and the switch ends without changing
				// HP.
				break;
			case ProcessType.TAIHA_SYUURI:
				statement.isMiss = true;
				if (defender is VehicleBattleBrain)
				{
					VehicleEntity wreckedVehicle = ((VehicleBattleBrain)defender).GetEntity();
					statement.isMiss = false;
					DamagePopupSpawner.BattleBrainTextIdPopup(defender, "HOID_WRECK_REPAIR_KIT", "BUFFCOLOR_010_10_0180", null);
					// The wreck kit accepts anything up to LARGE_BROKEN, a wider range than the
					// damage kit.
					if (wreckedVehicle.RequestDamagedCondition(statement.actionInfo.data2) != BrokenVehiclePartUtils.DamagedCondition.NORMAL && wreckedVehicle.RequestDamagedCondition(statement.actionInfo.data2) <= BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
					{
						wreckedVehicle.RepairParts(BrokenVehiclePartUtils.DamagedCondition.NORMAL, statement.actionInfo.data2);
						return;
					}
				}
				break;
			case ProcessType.DAMAGE:
			case ProcessType.GRENADE:
				statement.isNonDamage = false;
				// This case is reached from CalculateItem only through BIZARRE_FOOD_BITES or a
				// direct call, because Calculate sends DAMAGE and GRENADE items down the
				// weapon-hit branch instead.
				statement.damage = UnityEngine.Random.Range((int)item.MasterData.Params[0], (int)item.MasterData.Params[1] + 1);
				if (item.MasterData.ProcessType == ProcessType.GRENADE)
				{
					int grenadeDamage = statement.damage;
					if (attacker is HumanBattleBrain)
					{
						SkillEntity bombSkill = ((HumanBattleBrain)attacker).GetEntity().GetLearnedSkill("SECRET_BOM");
						if (bombSkill != null)
						{
							// SECRET_BOM raises grenade damage by its parameter as a percentage,
							// rounded up.
							grenadeDamage += Mathf.CeilToInt(grenadeDamage * (float)bombSkill.GetParameter() / 100f);
						}
					}
					statement.damage = grenadeDamage;
					return;
				}
				break;
			case ProcessType.KOUGEKI_UP:
				// Params[1] fills the turn-count slot (the one ROAR fills with its turns) and
				// Params[0] fills the stat slot BARK uses for Attack. The other *_UP cases follow
				// the same pattern with their own stat slot.
				defender.AddBuff(BuffEntity.Create("BF_ATK_UP_PG", new int?((int)item.MasterData.Params[1]), new int?((int)item.MasterData.Params[0]), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null), true);
				return;
			case ProcessType.SYUBI_UP:
				defender.AddBuff(BuffEntity.Create("BF_DEF_UP_PG", new int?((int)item.MasterData.Params[1]), null, new int?((int)item.MasterData.Params[0]), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null), true);
				return;
			case ProcessType.SUBAYASA_UP:
				defender.AddBuff(BuffEntity.Create("BF_SPD_UP_PG", new int?((int)item.MasterData.Params[1]), null, null, new int?((int)item.MasterData.Params[0]), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null), true);
				return;
			case ProcessType.MEICYUU_UP:
				defender.AddBuff(BuffEntity.Create("BF_ACC_UP_PG", new int?((int)item.MasterData.Params[1]), null, null, null, new int?((int)item.MasterData.Params[0]), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null), true);
				return;
			case ProcessType.KAIHI_UP:
				defender.AddBuff(BuffEntity.Create("BF_DOD_UP_PG", new int?((int)item.MasterData.Params[1]), null, null, null, null, null, new int?((int)item.MasterData.Params[0]), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null), true);
				return;
			case ProcessType.KAISIN_UP:
				defender.AddBuff(BuffEntity.Create("BF_CRT_UP_PG", new int?((int)item.MasterData.Params[1]), null, null, null, null, new int?((int)item.MasterData.Params[0]), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null), true);
				return;
			case ProcessType.TEKIYOKE:
				// The chaff cases only activate a map-wide effect with Params[0] and leave the
				// statement as a non-damage action.
				Singleton<GameManager>.Instance.ActivateTekiyokeChaff(item.MasterData.Params[0]);
				return;
			case ProcessType.TEKIYOSE:
				Singleton<GameManager>.Instance.ActivateTekiyoseChaff(item.MasterData.Params[0]);
				return;
			case ProcessType.SKILL_RESET:
				((HumanBattleBrain)defender).GetEntity().ResetLearnedSkills(true);
				return;
			case ProcessType.LV_METAFIN:
			{
				HumanEntity levelHuman = ((HumanBattleBrain)defender).GetEntity();
				// The level is captured before the cap changes so that AddExp can start from the
				// old level.
				int currentLevel = levelHuman.ConvertExpToLevel();
				if (levelHuman.LevelMax >= 999)
				{
					statement.isMiss = true;
					return;
				}
				// The cap rises by Params[0] and is clamped to 999, for example 995 + 10 gives
				// 999, and a cap already at 999 counts as a miss.
				int newLevelMax = Mathf.Min(levelHuman.LevelMax + (int)item.MasterData.Params[0], 999);
				levelHuman.LevelMax = newLevelMax;
				levelHuman.AddExp(0, currentLevel);
				return;
			}
			case ProcessType.WANWAN_GURUME:
				((HumanBattleBrain)defender).GetEntity().AddSkillPoint((int)item.MasterData.Params[0]);
				return;
			case ProcessType.NEFUTEKURI_SETTA:
				((HumanBattleBrain)defender).GetEntity().ResetLearnedSkills(false);
				return;
			case ProcessType.KAIHI_IMPLANT:
			{
				HumanEntity dodgeHuman = ((HumanBattleBrain)defender).GetEntity();
				if (dodgeHuman.DodgeImplant >= 99)
				{
					statement.isMiss = true;
					return;
				}
				// Implants are capped at 99, for example 95 + 10 gives 99, and a value already at
				// 99 is a miss.
				dodgeHuman.DodgeImplant = Mathf.Min(dodgeHuman.DodgeImplant + (int)item.MasterData.Params[0], 99);
				return;
			}
			case ProcessType.MEICYUU_IMPLANT:
			{
				HumanEntity accuracyHuman = ((HumanBattleBrain)defender).GetEntity();
				if (accuracyHuman.AccuracyImplant >= 99)
				{
					statement.isMiss = true;
					return;
				}
				accuracyHuman.AccuracyImplant = Mathf.Min(accuracyHuman.AccuracyImplant + (int)item.MasterData.Params[0], 99);
				return;
			}
			default:
				// Any ProcessType without a case throws.
				throw new NotImplementedException(string.Format("CalculateItem() 未対応:" + item.MasterData.ProcessType, Array.Empty<object>()));
			}
		}

		/// <summary>
		/// Removes one buff of the given group from the target and from its linked unit, and sets
		/// isMiss only when nothing was removed anywhere.
		/// </summary>
		private static void RemoveGroupBuffsFromBothVehicleAndDriver(BattleBrainBase target, string group, ref bool isMiss)
		{
			try
			{
				bool removed = false;
				BuffEntity buffEntity = target.FindGroupBuffs(group);
				if (buffEntity != null)
				{
					target.RemoveGroupBuffs(buffEntity);
					removed = true;
				}
				if (target is HumanBattleBrain)
				{
					// For a human, the last vehicle counts only when it is in the current scene,
					// and its brain is looked up through GameManager.
					VehicleEntity lastVehicle = ((HumanBattleBrain)target).GetEntity().GetLastVehicle();
					if (lastVehicle != null && lastVehicle.LastSceneName == Singleton<MapJumpManager>.Instance.CurrentSceneName)
					{
						VehicleBrain vehicleBrain = Singleton<GameManager>.Instance.FindVehicleGameObject(lastVehicle);
						buffEntity = vehicleBrain.GetBattleBrain().FindGroupBuffs(group);
						if (buffEntity != null)
						{
							vehicleBrain.GetBattleBrain().RemoveGroupBuffs(buffEntity);
							removed = true;
						}
					}
				}
				if (target is VehicleBattleBrain)
				{
					VehicleEntity entity = ((VehicleBattleBrain)target).GetEntity();
					// For a vehicle, every party member whose last vehicle is this entity is
					// checked, and the loop stops after the first removal, so at most one crew
					// member is cleared.
					foreach (HumanEntity humanEntity in Singleton<GameManager>.Instance.GetAllPartyMembers(false))
					{
						if (humanEntity.GetLastVehicle() == entity)
						{
							HumanBrain humanBrain = Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity);
							buffEntity = humanBrain.GetBattleBrain().FindGroupBuffs(group);
							if (buffEntity != null)
							{
								humanBrain.GetBattleBrain().RemoveGroupBuffs(buffEntity);
								removed = true;
								break;
							}
						}
					}
				}
				// An exception thrown anywhere in the try ends the search and leaves isMiss as it
				// was.
				if (!removed)
				{
					isMiss = true;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds one DamageStatement for an attacker acting on a defender. Only the first branch
		/// that matches runs, so the order of the checks matters: attack-type specials come first,
		/// then IsNoAttack, then non-damage items, then skills, then an ordinary hit when a
		/// defender exists.
		/// </summary>
		public static DamageStatement Calculate(BattleBrainBase attacker, BattleBrainBase defender, SelectionInfo actionInfo, BattleBrainBase.IBattleCalculateSource source = null, object work = null, bool buff_off = false, bool ignoreNeutralizeAttackThreshold = false)
		{
			// buff_off is passed inverted, and it is also forwarded later so that buff
			// coefficients are skipped.
			DamageStatement damageStatement = new DamageStatement(attacker, defender, attacker.AttackAttribute, actionInfo, !buff_off);
			// A missing source or work falls back to the attacker's own, and work later holds a
			// food item for BIZARRE_FOOD_BITES or a SkillEntity for HIJACK.
			source = ((source == null) ? attacker.GetCalculateSource() : source);
			work = ((work == null) ? attacker.GetCalculateWork() : work);
			damageStatement.sorce = source;
			if (attacker.AttackTypeID == "AT_RECOVER_MACHINE")
			{
				// Recovers a random amount from AttackTypeParam1 to AttackTypeParam2 inclusive.
				damageStatement.damage = -UnityEngine.Random.Range((int)attacker.AttackTypeParam1, (int)attacker.AttackTypeParam2 + 1);
			}
			else if (attacker.AttackTypeID == "AT_POLI_RECOVER")
			{
				// Heals half the attacker's HpMax plus up to 8% more, rounded up, for example
				// HpMax 200 gives 100 to 116 of recovery.
				damageStatement.damage = -Mathf.CeilToInt(attacker.HpMax / 2f + UnityEngine.Random.Range(0f, attacker.HpMax * 8f / 100f));
			}
			else if (attacker.IsNoAttack)
			{
				damageStatement.isNonDamage = true;
			}
			else if (attacker.AttackTypeID == "AT_SUICIDE_BOMB" && attacker == defender)
			{
				// Applies only when the bomber targets itself, and the damage equals its current
				// Hp.
				damageStatement.damage = attacker.Hp;
			}
			else if (attacker.AttackTypeID == "AT_HEDO_UNITE")
			{
				damageStatement.damage = -attacker.Hp;
			}
			else if (source is ItemHumanOtherEntity && ((ItemHumanOtherEntity)source).MasterData.ProcessType != ProcessType.DAMAGE && ((ItemHumanOtherEntity)source).MasterData.ProcessType != ProcessType.GRENADE)
			{
				ItemHumanOtherEntity item = (ItemHumanOtherEntity)source;
				BattleCalculator.CalculateItem(damageStatement, attacker, defender, item);
			}
			else if (source is SkillEntity)
			{
				SkillEntity skill = (SkillEntity)source;
				// Skills default to non-damage, and healing and attack skills clear the flag
				// themselves.
				damageStatement.isNonDamage = true;
				switch (skill.MasterData.Id)
				{
				case "LOOSENS":
					if (!defender.IsDead && defender.IsMachine())
					{
						// Only a living machine is affected, and parameter 25 gives a coefficient
						// of 1.25.
						float looseCoef = 1f + skill.GetParameter() * 0.01f;
						damageStatement.buff = BuffEntity.Create(skill.MasterData.TargetsBuff, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new float?(looseCoef), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "MAINT_MAGIC":
					if (!defender.IsDead && defender.IsMachine())
					{
						float attackCoef = 1f + skill.GetParameter() * 0.01f;
						damageStatement.buff = BuffEntity.Create(skill.MasterData.TargetsBuff, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
						// The coefficient is set on the buff after creation as AttackDamageCoef,
						// the value DamageToAttributeResistance multiplies for attackers.
						damageStatement.buff.AttackDamageCoef = attackCoef;
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "FIRST_AID":
				case "AID":
					if (!defender.IsDead && defender is HumanBattleBrain)
					{
						damageStatement.isNonDamage = false;
						// Heals the parameter times a random 1.0 to 1.2, for example parameter 50
						// gives 50 to 60 of recovery.
						damageStatement.damage = -attacker.SkillParameterToInt(skill.GetParameter() * UnityEngine.Random.Range(1f, 1.2f));
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "HEALING_DUTY":
					if (!defender.IsDead && defender is HumanBattleBrain)
					{
						damageStatement.isNonDamage = false;
						damageStatement.damage = -attacker.SkillParameterToInt(skill.GetParameter() * UnityEngine.Random.Range(1f, 1.2f));
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "SMOKE_BOMB":
					if (!defender.IsDead)
					{
						// Puts the negated parameter into the slot BARK uses for Accuracy.
						damageStatement.buff = BuffEntity.Create(skill.MasterData.TargetsBuff, null, null, null, null, new int?(-skill.GetParameter()), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "ROAR":
					if (!defender.IsDead && defender is HumanBattleBrain)
					{
						if (defender != attacker)
						{
							// On another target the buff keeps the master duration. On the user
							// itself the turn count is rolled from the master Min to Max
							// inclusive, plus one.
							damageStatement.buff = BuffEntity.Create(skill.MasterData.TargetsBuff, null, new int?(skill.GetParameter()), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
							break;
						}
						MmBuff.Param buffParam = Singleton<MasterManager>.Instance.Buffs.Find(skill.MasterData.TargetsBuff);
						int turns = UnityEngine.Random.Range(buffParam.Min, buffParam.Max + 1) + 1;
						damageStatement.buff = BuffEntity.Create(skill.MasterData.TargetsBuff, new int?(turns), new int?(skill.GetParameter()), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "RABID_GUARD":
					if (!defender.IsDead && defender is HumanBattleBrain)
					{
						damageStatement.isNonDamage = false;
						damageStatement.damage = -attacker.SkillParameterToInt(skill.GetParameter() * UnityEngine.Random.Range(1f, 1.2f));
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "HANDMADE_CHAFF":
					// Needs no target check and stays a non-damage action.
					Singleton<GameManager>.Instance.ActivateTekiyokeChaff(skill.GetParameter());
					break;
				case "BANNED_SYRINGE":
					damageStatement.isMiss = true;
					if (defender.IsDead || !defender.IsBio())
					{
						break;
					}
					// Succeeds with chance parameter / 8, for example parameter 4 gives a 50%
					// chance.
					if (skill.GetParameter() / 8f < UnityEngine.Random.value)
					{
						break;
					}
					// The INSTADEATH resistance is compared with a roll from 0 to 99, so
					// resistance 100 or more always blocks.
					if (defender.GetAttributeResistance(AttackAttribute.INSTADEATH) >= UnityEngine.Random.Range(0, 100))
					{
						break;
					}
					damageStatement.isNonDamage = false;
					damageStatement.damage = defender.Hp;
					damageStatement.isMiss = false;
					damageStatement.isInstantDeath = true;
					break;
				case "BATTLEFIELD_AED":
					if (!defender.IsDead || !(defender is HumanBattleBrain))
					{
						damageStatement.isMiss = true;
						break;
					}
					int aedRate = skill.GetParameter();
					// aedRate is both the percent chance and the base heal percentage, for example
					// rate 30 gives a 30% chance to restore 30% to 40% of HpMax.
					if (defender.Hp <= 0 && aedRate > UnityEngine.Random.Range(0, 100))
					{
						damageStatement.damage = -defender.SkillParameterToInt(UnityEngine.Random.Range(aedRate, aedRate + 10f) * defender.HpMax / 100f);
						damageStatement.isNonDamage = false;
						break;
					}
					damageStatement.isMiss = true;
					break;
				case "BARK":
					if (defender.IsDead)
					{
						damageStatement.isMiss = true;
						break;
					}
					// Picks one of five stats (0 to 4), copies only that stat's amount from a
					// template buff built from TargetsBuff, and zeroes the rest.
					int statIndex = UnityEngine.Random.Range(0, 5);
					BuffEntity barkBuff = BuffEntity.Create(skill.MasterData.TargetsBuff, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
					int attackUp = (statIndex == 0) ? barkBuff.Attack : 0;
					int defenceUp = (statIndex == 1) ? barkBuff.Defence : 0;
					int agilityUp = (statIndex == 2) ? barkBuff.Agility : 0;
					int accuracyUp = (statIndex == 3) ? barkBuff.Accuracy : 0;
					int dodgeUp = (statIndex == 4) ? barkBuff.DodgeRate : 0;
					damageStatement.buff = BuffEntity.Create(skill.MasterData.TargetsBuff, null, new int?(attackUp), new int?(defenceUp), new int?(agilityUp), new int?(accuracyUp), null, new int?(dodgeUp), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
					break;
				case "BIZARRE_FOOD_BITES":
					if (defender.IsDead || !(defender is HumanBattleBrain))
					{
						damageStatement.isMiss = true;
						break;
					}
					ItemHumanOtherEntity food = (ItemHumanOtherEntity)work;
					// Applies the food item first, then adds bonusRate percent of the item's
					// result, and that added value carries the same sign as the item's damage.
					BattleCalculator.CalculateItem(damageStatement, attacker, defender, food);
					int bonusRate = skill.GetParameter();
					damageStatement.isNonDamage = false;
					damageStatement.damage += attacker.SkillParameterToInt(damageStatement.damage * (float)bonusRate / 100f);
					break;
				case "AMOROUSNESS_KICK":
				case "MASCULINITY_FIST":
					float hpRate = skill.GetParameter();
					// The HP percentage is converted through SkillParameterToInt twice, once here
					// and once on assignment.
					float hpDamage = attacker.SkillParameterToInt(hpRate * attacker.HpMax / 100f);
					damageStatement.isNonDamage = false;
					damageStatement.damage = attacker.SkillParameterToInt(hpDamage);
					break;
				case "OVER_DRIP":
					// The turn count is a random 0.3 to 0.8 of the parameter, for example
					// parameter 10 gives 3 to 8. The negated parameter fills two slots of a buff
					// built from SelfBuff.
					int cureTurns = attacker.SkillParameterToInt(UnityEngine.Random.Range(0.3f, 0.8f) * skill.GetParameter());
					damageStatement.buff = BuffEntity.Create(skill.MasterData.SelfBuff, new int?(cureTurns), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int?(-skill.GetParameter()), new int?(-skill.GetParameter()), null, null, null, null, null, null, null, null, null, null, null, null, null);
					// Damage is rolled once now from the new buff's range, and later turns use
					// TurnStartPhaseBuffCalc.
					damageStatement.damage = BattleCalculator.CureBuffCalc(defender, damageStatement.buff);
					damageStatement.isNonDamage = false;
					break;
				case "DAMAGED_REPAIR":
				case "WRECK_REPAIR":
					int repairRate = skill.GetParameter();
					damageStatement.isMiss = true;
					// Succeeds when the roll from 0 to 99 is below the rate, for example rate 40
					// succeeds 40% of the time. The defender must be a vehicle for the cast below.
					if (repairRate <= UnityEngine.Random.Range(0, 100))
					{
						break;
					}
					VehicleEntity vehicle = ((VehicleBattleBrain)defender).GetEntity();
					// DAMAGED_REPAIR fixes parts up to MEDIUM_BROKEN and WRECK_REPAIR up to
					// LARGE_BROKEN, the same limits as the two repair kit items.
					BrokenVehiclePartUtils.DamagedCondition damagedCondition = (skill.MasterData.Id == "DAMAGED_REPAIR") ? BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN : BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN;
					if (damagedCondition == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
					{
						DamagePopupSpawner.BattleBrainTextIdPopup(defender, "HOID_DAMAGE_REPAIR_KIT", "BUFFCOLOR_010_10_0180", null);
					}
					else
					{
						DamagePopupSpawner.BattleBrainTextIdPopup(defender, "HOID_WRECK_REPAIR_KIT", "BUFFCOLOR_010_10_0180", null);
					}
					damageStatement.isMiss = false;
					if (vehicle.RequestDamagedCondition(damageStatement.actionInfo.data2) != BrokenVehiclePartUtils.DamagedCondition.NORMAL && vehicle.RequestDamagedCondition(damageStatement.actionInfo.data2) <= damagedCondition)
					{
						vehicle.RepairParts(BrokenVehiclePartUtils.DamagedCondition.NORMAL, damageStatement.actionInfo.data2);
					}
					break;
				}
			}
			else if (defender != null)
			{
				int attack = attacker.Attack;
				int defence = defender.Defence;
				AttackAttribute attribute = attacker.AttackAttribute;
				// The master value is a percentage by bullet type and species, for example 120
				// becomes a multiplier of 1.2.
				float damageRate = 0.01f * Singleton<MasterManager>.Instance.BulletDamageBySpecies.GetValue(attacker.BulletType, defender.Species, defender.IsSonz());
				float accuracyRate = Singleton<MasterManager>.Instance.BulletAccuracyByDefenceTypes.GetValue(attacker.BulletType, defender.DefenceType, defender.IsGround());
				damageStatement.isNonDamage = false;
				// Antiaircraft attackers get a full accuracy rate against this one defence type.
				if (defender.DefenceType == "飛行" && attacker.Antiaircraft)
				{
					accuracyRate = 100f;
				}
				// Example: accuracy rate 100 with base plus accuracy minus dodge of 120 gives
				// hitRate 120. The floor is 3, so a hit stays possible even against high dodge.
				int hitRate = (int)(accuracyRate * (Const.GetInt("ACCURACY_BASE") + attacker.Accuracy - defender.DodgeRate) / 100f);
				hitRate = ((hitRate < 3) ? 3 : hitRate);
				// Hit rates above 100 scale attack up, for example 120 makes attack 1.2 times
				// larger, while lower rates leave attack unchanged.
				int attackRate = (hitRate > 100) ? hitRate : 100;
				attack = attack * attackRate / 100;
				// A roll from 0 to 100 above hitRate misses, so hitRate 3 hits about 3% of the
				// time.
				damageStatement.isMiss = (UnityEngine.Random.Range(0f, 100f) > hitRate);
				if (!damageStatement.isMiss)
				{
					bool neutralized = false;
					// An enemy whose threshold exceeds the scaled attack takes 0, and this skips
					// the critical roll and the resistance step, so the random 0 to 3 floor never
					// applies.
					if (!ignoreNeutralizeAttackThreshold && defender is EnemyBattleBrain && ((EnemyBattleBrain)defender).GetEntity().MasterData.NeutralizeAttackThreshold > attack)
					{
						damageStatement.damage = 0;
						neutralized = true;
					}
					if (attribute == AttackAttribute.INSTADEATH)
					{
						// The chance is the weapon-only critical rate minus the defender's
						// instadeath resistance, and it works only on Bio targets.
						int instadeathRate = attacker.CriticalRateWeaponOnly - defender.InstadeathResistance;
						if (defender.IsBio() && instadeathRate > UnityEngine.Random.Range(0, 100))
						{
							damageStatement.damage = defender.HpMax;
							damageStatement.isCritical = false;
							damageStatement.isInstantDeath = true;
						}
						// The attribute is reset to INVALID after the instadeath check whether or
						// not it succeeded, so any normal damage uses INVALID resistance.
						attribute = AttackAttribute.INVALID;
						damageStatement.attribute = attribute;
					}
					defender.GetAttributeResistance(attribute);
					int damageWidth = 0;
					if (!damageStatement.isInstantDeath && !neutralized)
					{
						damageStatement.isCritical = (UnityEngine.Random.Range(0, 100) < attacker.CriticalRate);
						if (damageStatement.isCritical)
						{
							int variance = UnityEngine.Random.Range(-5, 6);
							// Criticals ignore defence and vary attack by -5% to +5% before the
							// species rate, and damageWidth stays 0.
							damageStatement.damage = (int)((attack + attack * (float)variance / 100f) * damageRate);
						}
						else
						{
							// Normal hits subtract half the defence and never go below 0.
							damageStatement.damage = Mathf.Max(0, (int)((attack - defence / 2f) * damageRate));
							float widthMax = damageStatement.damage / 16f + 1f;
							float width = UnityEngine.Random.Range(0f, widthMax);
							float fraction = width % 1f;
							// The width is a random 0 to damage/16 + 1, rounded half up, for
							// example damage 64 allows up to 5, and 2.6 becomes 3.
							damageWidth = (int)(width + ((fraction >= 0.5f) ? 1f : 0f));
						}
						// Grenade items reach this branch instead of CalculateItem, so the
						// SECRET_BOM bonus is applied here before resistance.
						if (source is ItemHumanOtherEntity && ((ItemHumanOtherEntity)source).MasterData.ProcessType == ProcessType.GRENADE)
						{
							int grenadeDamage = damageStatement.damage;
							if (attacker is HumanBattleBrain)
							{
								SkillEntity bombSkill = ((HumanBattleBrain)attacker).GetEntity().GetLearnedSkill("SECRET_BOM");
								if (bombSkill != null)
								{
									grenadeDamage += Mathf.CeilToInt(grenadeDamage * (float)bombSkill.GetParameter() / 100f);
								}
							}
							damageStatement.damage = grenadeDamage;
						}
						damageStatement.damage = BattleCalculator.DamageToAttributeResistance(defender, attacker, attribute, damageStatement.damage, damageWidth, buff_off, damageStatement.isCritical);
					}
					foreach (BuffEntity attackerBuff in attacker.Buffs)
					{
						if (attackerBuff.BuffGroup == "HIJACK")
						{
							// Hijack needs work to be a SkillEntity and uses its parameter as the
							// percent chance.
							int hijackRate = ((SkillEntity)work).GetParameter();
							if (!attacker.Hijack && !defender.Hijack && defender is EnemyBattleBrain && hijackRate > UnityEngine.Random.Range(0, 100))
							{
								((HumanBattleBrain)attacker).GetComponent<HumanBattleBrain>();
								EnemyBrain enemyBrain = ((EnemyBattleBrain)defender).GetComponent<EnemyBrain>();
								// Only the first decided target can be hijacked, and both sides
								// are flagged so neither can be hijacked again.
								if (enemyBrain == actionInfo.decidedTargets[0].CharacterBrain)
								{
									attacker.Hijack = true;
									string supplierId = enemyBrain.GetSupplierId(true);
									int amount;
									ItemEntityBase[] suppliedItems;
									ItemSupplier.Supply(supplierId, out amount, out suppliedItems, true, 1f);
									MmItemSupplier.Param supplierParam = Singleton<MasterManager>.Instance.ItemSuppliers.Find(supplierId);
									ItemEntityBase itemEntity = ItemSupplier.GetItemEntity(supplierParam.ItemLots[0].ItemId, out amount);
									bool found = false;
									// The item is given only when the lookup for the first lot's
									// item returns amount 0 and a non-null entity, and that item
									// also appears among the supplied items. Otherwise gold is
									// given.
									if (amount == 0 && itemEntity != null)
									{
										for (int index = 0; index < suppliedItems.Length; index++)
										{
											if (supplierParam.ItemLots[0].ItemId == suppliedItems[index].ItemId)
											{
												found = true;
												break;
											}
										}
									}
									if (found)
									{
										ItemEntityBase[] items = new ItemEntityBase[]
										{
											itemEntity
										};
										ItemSupplier.Accept(0, items, false);
									}
									else
									{
										EnemyEntity enemyEntity = enemyBrain.GetEntity();
										ItemEntityBase[] noItems = new ItemEntityBase[0];
										// Gold is a tenth of the enemy's gold, with a minimum of 1
										// when it has any, for example 7 gives 1 and 35 gives 3.
										amount = enemyEntity.MasterData.Gold / 10;
										if (amount == 0 && enemyEntity.MasterData.Gold > 0)
										{
											amount = 1;
										}
										ItemSupplier.Accept(amount, noItems, false);
									}
									defender.Hijack = true;
								}
							}
						}
					}
				}
			}
			else
			{
				damageStatement.isMiss = true;
			}
			// Drain adds a self-healing statement of one eighth of the dealt damage, truncated
			// toward zero, for example 50 damage heals 6.
			if (attacker.AttackTypeID == "AT_HP_DRAIN" && !damageStatement.isMiss)
			{
				DamageStatement drainStatement = new DamageStatement(attacker, attacker, AttackAttribute.PHYSICAL, actionInfo, false);
				drainStatement.damage = -damageStatement.damage / 8;
				damageStatement.addDamageStatement.Add(drainStatement);
			}
			return damageStatement;
		}

		/// <summary>
		/// Heals or damages by a random percentage of HpMax taken from the buff's
		/// GroupPhysicalDamage range.
		/// </summary>
		private static int CureBuffCalc(BattleBrainBase chara, BuffEntity buff)
		{
			float rate = UnityEngine.Random.Range(buff.GroupPhysicalDamageMin, buff.GroupPhysicalDamageMax);
			return chara.SkillParameterToInt(chara.HpMax * rate / 100f);
		}

		private static IEnumerator PlayBuffEffect(BattleBrainBase chara, string effectId)
		{
			// The effect is loaded before it is played, so playback waits for the load.
			yield return chara.GetBrain().GetFxListener().LoadEffect(effectId);
			chara.GetBrain().GetFxListener().EffectPlay(ReferenceHelper.Get(chara.gameObject, true, true), effectId, null, null);
			yield break;
		}

		/// <summary>
		/// Applies every CURE buff as slip-style HP change and reports whether any was applied.
		/// </summary>
		public static bool TurnStartPhaseBuffCalc(BattleBrainBase chara)
		{
			bool result = false;
			foreach (BuffEntity buffEntity in chara.Buffs)
			{
				if (buffEntity.BuffGroup == "CURE")
				{
					chara.StartCoroutine(BattleCalculator.PlayBuffEffect(chara, buffEntity.InvokeEffect));
					new DamageStatement(chara, chara, AttackAttribute.PHYSICAL, null, false)
					{
						damage = BattleCalculator.CureBuffCalc(chara, buffEntity),
						isSlipDamage = true
					}.Apply();
					result = true;
				}
			}
			return result;
		}

		public static IEnumerator TurnStartPhase(BattleBrainBase chara)
		{
			// Pauses for a second only when a CURE buff acted, so turns without one start
			// immediately.
			if (BattleCalculator.TurnStartPhaseBuffCalc(chara))
			{
				yield return new WaitForSeconds(1f);
			}
			yield break;
		}

		private static DamageStatement CreateSlipDamage(BattleBrainBase defender, int DamageMin, int DamageMax, AttackAttribute attribute)
		{
			// Random.Range with ints excludes DamageMax, so equal bounds always give DamageMin. A
			// null attacker skips the skill bonus and attacker coefficients, but the defender's
			// buffs still apply.
			int damage = UnityEngine.Random.Range(DamageMin, DamageMax);
			return new DamageStatement(defender, defender, attribute, null, false)
			{
				damage = BattleCalculator.DamageToAttributeResistance(defender, null, attribute, damage, 0, false, false),
				isSlipDamage = true
			};
		}

		public static IEnumerator TurnEndPhase(BattleBrainBase defender)
		{
			// Loops over a copied list so that changes to defender.Buffs while statements apply or
			// during the waits do not disturb the loop.
			List<BuffEntity> list = new List<BuffEntity>(defender.Buffs);
			foreach (BuffEntity buffEntity in list)
			{
				DamageStatement statement = null;
				// The default voice is kept for the poison, beam, lightning and sonic groups, and
				// fire and cold use their own voices.
				string se = HumanBrain.Voice.V_part_damage;
				if (buffEntity.BuffGroup == "FIRE_DAMAGE")
				{
					statement = BattleCalculator.CreateSlipDamage(defender, buffEntity.GroupFireDamageMin, buffEntity.GroupFireDamageMax, AttackAttribute.FIRE);
					se = HumanBrain.Voice.V_part_damage_burn;
				}
				else if (buffEntity.BuffGroup == "COLD_DAMAGE")
				{
					statement = BattleCalculator.CreateSlipDamage(defender, buffEntity.GroupColdDamageMin, buffEntity.GroupColdDamageMax, AttackAttribute.COLD);
					se = HumanBrain.Voice.V_part_damage_freeze;
				}
				else if (buffEntity.BuffGroup == "POISON_DAMAGE")
				{
					statement = BattleCalculator.CreateSlipDamage(defender, buffEntity.GroupPhysicalDamageMin, buffEntity.GroupPhysicalDamageMax, AttackAttribute.PHYSICAL);
				}
				else if (buffEntity.BuffGroup == "BEAM_DAMAGE")
				{
					statement = BattleCalculator.CreateSlipDamage(defender, buffEntity.GroupBeamDamageMin, buffEntity.GroupBeamDamageMax, AttackAttribute.BEAM);
				}
				else if (buffEntity.BuffGroup == "THND_DAMAGE")
				{
					statement = BattleCalculator.CreateSlipDamage(defender, buffEntity.GroupLightningDamageMin, buffEntity.GroupLightningDamageMax, AttackAttribute.LIGHTNING);
				}
				else if (buffEntity.BuffGroup == "SONI_DAMAGE")
				{
					statement = BattleCalculator.CreateSlipDamage(defender, buffEntity.GroupSonicDamageMin, buffEntity.GroupSonicDamageMax, AttackAttribute.SONIC);
				}
				if (statement != null)
				{
					// The usual on-hit voice is silenced, and human defenders play the chosen
					// voice instead.
					statement.isOnBeHitVoiceOff = true;
					statement.Apply();
					if (statement.Defender is HumanBattleBrain)
					{
						((HumanBattleBrain)statement.Defender).GetBrain().PlayBattleVoice(se);
					}
					// Each damaging buff is followed by a one-second wait, so several slips play
					// one after another.
					yield return new WaitForSeconds(1f);
				}
			}
			yield break;
		}
	}
}
