/*
 * Builds the list of vehicle parts that the current action can target, and reports the picked part
 * and its vehicle through the shared _info record. InitActionMenu rebuilds _vehicleListData and
 * hands it to _listController, whose callbacks index back into that list by row id. SetPartsData
 * walks each riding party member's last vehicle and chooses rows from the action held in _info.
 * Item actions filter by the item's target type and process type, and skill actions filter by the
 * skill id. If nothing qualifies, a single placeholder row is added. Decide then fills _info and
 * hands control to the decide callback before closing.
 */
using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.UI
{
	public class ActionMenuVehicleParts : ActionMenuBase
	{
		protected override void InitActionMenu()
		{
			// Clearing first keeps a reopened menu from appending to the rows of its previous
			// opening.
			_vehicleListData.Clear();
			IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(false);
			if (allPartyMembers.Count == 0)
			{
				SetDummyData();
			}
			else
			{
				SetPartsData(allPartyMembers);
			}
			List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
			// Rows are copied into a base-typed list because List<T> is invariant and cannot be
			// passed as List<ListControllerParameterBase>.
			foreach (ListControllerParamVehicle item in _vehicleListData)
			{
				list.Add(item);
			}
			_listController.Initialize(list, 0, 5, Decide, Cancel, Focus, null, null, null);
		}

		private void SetPartsData(IReadOnlyList<HumanEntity> partyMembers)
		{
			// Every row for a member's vehicle shares that vehicle's GameObject, so whichever part
			// is picked, the target becomes the whole vehicle object.
			foreach (HumanEntity humanEntity in partyMembers)
			{
				VehicleEntity vehicle = humanEntity.GetLastVehicle();
				if (vehicle != null)
				{
					if (humanEntity.CanRide)
					{
						GameObject gameObject = Singleton<GameManager>.Instance.FindVehicleGameObject(vehicle).gameObject;
						// Item actions are handled entirely inside this branch and end in
						// continue, so the skill logic below runs only for non-item actions.
						if (_info.actionType == ActionType.ITEM)
						{
							// When actionType is ITEM, data1 must hold an ItemHumanOtherEntity,
							// because this explicit cast throws otherwise.
							ItemHumanOtherEntity itemHumanOtherEntity = (ItemHumanOtherEntity)_info.data1;
							TargetType targetType = itemHumanOtherEntity.MasterData.TargetType;
							bool partialRepair = false;
							bool wreckRepair = false;
							// partialRepair allows SMALL and MEDIUM broken parts; wreckRepair
							// also allows LARGE broken. The two
							// process types are exclusive, so at most one is set.
							if (itemHumanOtherEntity.MasterData.ProcessType == ProcessType.HASON_SYUURI)
							{
								partialRepair = true;
							}
							if (itemHumanOtherEntity.MasterData.ProcessType == ProcessType.TAIHA_SYUURI)
							{
								wreckRepair = true;
							}
							// Only PARTY_VEHICLE_PARTS items list the vehicle body and its
							// engines. Gun-only or SE-only items skip straight to their weapon
							// loops.
							if (targetType == TargetType.PARTY_VEHICLE_PARTS)
							{
								if (partialRepair)
								{
									if (vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
									{
										AddPartsData(vehicle, gameObject, -1, -1);
									}
								}
								else if (wreckRepair)
								{
									if (vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
									{
										AddPartsData(vehicle, gameObject, -1, -1);
									}
								}
								else
								{
									AddPartsData(vehicle, gameObject, -1, -1);
								}
								// Engines get the same damage filter as the body. A repair item
								// lists only engines in the matching broken states, and any other
								// item lists every engine.
								foreach (ItemVehicleEngineEntity itemVehicleEngineEntity in vehicle.GetAllEngines(true, false))
								{
									if (partialRepair)
									{
										if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
										{
											AddPartsData(itemVehicleEngineEntity, gameObject, -1, -1);
										}
									}
									else if (wreckRepair)
									{
										if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
										{
											AddPartsData(itemVehicleEngineEntity, gameObject, -1, -1);
										}
									}
									else
									{
										AddPartsData(itemVehicleEngineEntity, gameObject, -1, -1);
									}
								}
							}
							// The ammo flag matters only in the cannon and machine-gun branch,
							// after both repair checks have failed.
							bool ammoRefill = false;
							if (itemHumanOtherEntity.MasterData.ProcessType == ProcessType.DANYAKU_KAIFUKU)
							{
								ammoRefill = true;
							}
							// A PARTY_VEHICLE_PARTS item enters both weapon loops. Because
							// CANNON/MACHINE_GUN and SE are separate type checks, each weapon is
							// listed at most once.
							if (targetType == TargetType.PARTY_VEHICLE_GUN || targetType == TargetType.PARTY_VEHICLE_PARTS)
							{
								foreach (ItemVehicleWeaponEntity itemVehicleWeaponEntity in vehicle.GetAllWeapons(true, false))
								{
									MmItemVehicleWeapon.VehicleWeaponType type = itemVehicleWeaponEntity.MasterData.Type;
									// Weapons of any other type are never listed on the item path.
									if (type == MmItemVehicleWeapon.VehicleWeaponType.CANNON || type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
									{
										if (partialRepair)
										{
											if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
											{
												// Weapon rows pass the current bullet count and the
												// magazine size, while body and engine rows pass -1
												// for both.
												AddPartsData(itemVehicleWeaponEntity, gameObject, itemVehicleWeaponEntity.BulletCount, itemVehicleWeaponEntity.MasterData.Magazine);
											}
										}
										else if (wreckRepair)
										{
											if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
											{
												AddPartsData(itemVehicleWeaponEntity, gameObject, itemVehicleWeaponEntity.BulletCount, itemVehicleWeaponEntity.MasterData.Magazine);
											}
										}
										else if (ammoRefill)
										{
											// For example, with Magazine 20 and BulletCount 12 the
											// weapon is listed as 12/20, but at 20 or with
											// infinite bullets it is skipped. A full weapon cannot
											// be refilled.
											if (!itemVehicleWeaponEntity.IsBulletInfinity && itemVehicleWeaponEntity.BulletCount < itemVehicleWeaponEntity.MasterData.Magazine)
											{
												AddPartsData(itemVehicleWeaponEntity, gameObject, itemVehicleWeaponEntity.BulletCount, itemVehicleWeaponEntity.MasterData.Magazine);
											}
										}
										else
										{
											AddPartsData(itemVehicleWeaponEntity, gameObject, itemVehicleWeaponEntity.BulletCount, itemVehicleWeaponEntity.MasterData.Magazine);
										}
									}
								}
							}
							// Mirrors the ammo check above, but only for SE-type weapons and the
							// SE_DANYAKU_KAIFUKU process type.
							bool seAmmoRefill = false;
							if (itemHumanOtherEntity.MasterData.ProcessType == ProcessType.SE_DANYAKU_KAIFUKU)
							{
								seAmmoRefill = true;
							}
							if (targetType == TargetType.PARTY_VEHICLE_SE || targetType == TargetType.PARTY_VEHICLE_PARTS)
							{
								foreach (ItemVehicleWeaponEntity itemVehicleWeaponEntity2 in vehicle.GetAllWeapons(true, false))
								{
									MmItemVehicleWeapon.VehicleWeaponType type2 = itemVehicleWeaponEntity2.MasterData.Type;
									if (type2 == MmItemVehicleWeapon.VehicleWeaponType.SE)
									{
										if (partialRepair)
										{
											if (itemVehicleWeaponEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleWeaponEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
											{
												AddPartsData(itemVehicleWeaponEntity2, gameObject, itemVehicleWeaponEntity2.BulletCount, itemVehicleWeaponEntity2.MasterData.Magazine);
											}
										}
										else if (wreckRepair)
										{
											if (itemVehicleWeaponEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleWeaponEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || itemVehicleWeaponEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
											{
												AddPartsData(itemVehicleWeaponEntity2, gameObject, itemVehicleWeaponEntity2.BulletCount, itemVehicleWeaponEntity2.MasterData.Magazine);
											}
										}
										else if (seAmmoRefill)
										{
											if (!itemVehicleWeaponEntity2.IsBulletInfinity && itemVehicleWeaponEntity2.BulletCount < itemVehicleWeaponEntity2.MasterData.Magazine)
											{
												AddPartsData(itemVehicleWeaponEntity2, gameObject, itemVehicleWeaponEntity2.BulletCount, itemVehicleWeaponEntity2.MasterData.Magazine);
											}
										}
										else
										{
											AddPartsData(itemVehicleWeaponEntity2, gameObject, itemVehicleWeaponEntity2.BulletCount, itemVehicleWeaponEntity2.MasterData.Magazine);
										}
									}
								}
								// Both continue statements skip the skill branch for item actions,
								// whether or not an SE loop ran.
								continue;
							}
							continue;
						}
						// If actionType is neither ITEM nor SKILL, both flags stay false and the
						// body, every engine and every weapon are listed unfiltered.
						bool skillPartialRepair = false;
						bool skillWreckRepair = false;
						if (_info.actionType == ActionType.SKILL)
						{
							// The as cast gives null for a non-skill data1, and the SkillId read
							// on the next line would then throw.
							SkillEntity skillEntity = _info.data1 as SkillEntity;
							if (skillEntity.MasterData.SkillId == "DAMAGED_REPAIR")
							{
								skillPartialRepair = true;
							}
							if (skillEntity.MasterData.SkillId == "WRECK_REPAIR")
							{
								skillWreckRepair = true;
							}
						}
						if (skillPartialRepair)
						{
							if (vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
							{
								AddPartsData(vehicle, gameObject, -1, -1);
							}
						}
						else if (skillWreckRepair)
						{
							if (vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || vehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
							{
								AddPartsData(vehicle, gameObject, -1, -1);
							}
						}
						else
						{
							AddPartsData(vehicle, gameObject, -1, -1);
						}
						// Unlike the item path, the skill path never checks target type, so
						// engines are always considered.
						foreach (ItemVehicleEngineEntity itemVehicleEngineEntity2 in vehicle.GetAllEngines(true, false))
						{
							if (skillPartialRepair)
							{
								if (itemVehicleEngineEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleEngineEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
								{
									AddPartsData(itemVehicleEngineEntity2, gameObject, -1, -1);
								}
							}
							else if (skillWreckRepair)
							{
								if (itemVehicleEngineEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleEngineEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || itemVehicleEngineEntity2.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
								{
									AddPartsData(itemVehicleEngineEntity2, gameObject, -1, -1);
								}
							}
							else
							{
								AddPartsData(itemVehicleEngineEntity2, gameObject, -1, -1);
							}
						}
						// Skill rows list weapons of every type with -1 counts, so no bullet
						// figures are shown for them.
						foreach (ItemVehicleWeaponEntity itemVehicleWeaponEntity3 in vehicle.GetAllWeapons(true, false))
						{
							if (skillPartialRepair)
							{
								if (itemVehicleWeaponEntity3.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleWeaponEntity3.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
								{
									AddPartsData(itemVehicleWeaponEntity3, gameObject, -1, -1);
								}
							}
							else if (skillWreckRepair)
							{
								if (itemVehicleWeaponEntity3.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN || itemVehicleWeaponEntity3.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN || itemVehicleWeaponEntity3.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
								{
									AddPartsData(itemVehicleWeaponEntity3, gameObject, -1, -1);
								}
							}
							else
							{
								AddPartsData(itemVehicleWeaponEntity3, gameObject, -1, -1);
							}
						}
					}
				}
			}
			// Covers members who exist but add no rows, so exactly one placeholder appears
			// whenever nothing qualifies.
			if (_vehicleListData.Count == 0)
			{
				SetDummyData();
			}
		}

		/// <summary>
		/// nowCount and maxCount default to -1, the value every non-weapon row uses. Weapon rows
		/// pass BulletCount and Magazine.
		/// </summary>
		private void AddPartsData(ItemEntityBase itemEntity, GameObject vehicleObject, int nowCount = -1, int maxCount = -1)
		{
			ListControllerParamVehicle listControllerParamVehicle = new ListControllerParamVehicle();
			listControllerParamVehicle.Initialize(ListController.FactorType.VEHICLE_PARTS, itemEntity.MasterData.PublicName, false, nowCount, maxCount, 0, false, false);
			listControllerParamVehicle.vehicleParts = itemEntity;
			listControllerParamVehicle.vehicleObject = vehicleObject;
			_vehicleListData.Add(listControllerParamVehicle);
		}

		protected override void Decide(int id)
		{
			CharacterBrainBase characterBrainBase = Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity);
			_info.actionCharacter = ReferenceHelper.Get(characterBrainBase.gameObject, true, true);
			// A data2 that is already set is kept, and the picked part is stored only when data2
			// is still null. So a part picked on an earlier opening stays in data2.
			if (_info.data2 == null)
			{
				_info.data2 = _vehicleListData[id].vehicleParts;
			}
			// The target is the vehicle GameObject even when an engine or weapon row is chosen.
			// The specific part travels only in data2.
			GameObject vehicleObject = _vehicleListData[id].vehicleObject;
			_info.selectTarget = ReferenceHelper.Get(vehicleObject, true, true);
			_info.decidedTargets = new List<ReferenceHelper>
			{
				ReferenceHelper.Get(vehicleObject, true, true)
			};
			// The callback runs before Exit, so it reads the fully filled _info.
			_decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0, false);
			Exit(id, true);
		}

		protected override void Cancel(int id)
		{
			// The cancel callback is told the row id, then the menu closes.
			_cancelCallBack(id);
			Exit(id, true);
		}

		protected override void Focus(int id)
		{
		}

		private void SetDummyData()
		{
			ListControllerParamVehicle listControllerParamVehicle = new ListControllerParamVehicle();
			// The placeholder uses the BLANK factor type and a fixed message label, and passes
			// true where real rows pass false.
			listControllerParamVehicle.Initialize(ListController.FactorType.BLANK, "選択可能なパーツがありません", true, -1, -1, 0, false, false);
			_vehicleListData.Add(listControllerParamVehicle);
		}

		/// <summary>
		/// Same value as the literal 5 passed to _listController.Initialize.
		/// </summary>
		private const int ONE_PAGE_COUNT = 5;

		private List<ListControllerParamVehicle> _vehicleListData = new List<ListControllerParamVehicle>();

		private class ListControllerParamVehicle : ListControllerParameterBase
		{
			public ItemEntityBase vehicleParts;

			public GameObject vehicleObject;
		}
	}
}
