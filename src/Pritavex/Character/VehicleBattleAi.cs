/*
 * Lets a vehicle repeat its last vehicle attack or trait during auto attack. While enabled it
 * installs AiSelect as the VehicleBrain's BattleAi, and it clears that hook when disabled.
 * AiSelect keeps the last action type and keeps the last target while it is still fighting, or
 * else picks the nearest enemy. It then checks the weapon or trait can still act. It returns null
 * whenever it declines, including on any exception.
 */
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Character
{
    public class VehicleBattleAi : MonoBehaviour
    {
        void OnEnable()
        {
            var vehicleBrain = GetComponent<VehicleBrain>();
            vehicleBrain.BattleAi = AiSelect;
        }

        void OnDisable()
        {
            var vehicleBrain = GetComponent<VehicleBrain>();
            vehicleBrain.BattleAi = null;
        }

        SelectionInfo AiSelect(CharacterBrainBase brain, BattleBrainBase battleBrain, SelectionInfo lastSelection)
        {
            var ret = new SelectionInfo();
            try
            {
                // Only a last selection of type VEHICLE_ATTACK or VEHICLE_TRAIT, made while auto
                // attack is on, is repeated.
                if (!GameManager.Instance.IsAutoAttacking() || lastSelection == null || (lastSelection.actionType != ActionType.VEHICLE_ATTACK && lastSelection.actionType != ActionType.VEHICLE_TRAIT))
                {
                    return null;
                }

                ret.actionType = lastSelection.actionType;

                var vehicleEntity = ((VehicleBrain)brain).GetEntity();

                // The old target is kept only if it is alive, has a battle brain, is in battle and
                // is not dead.
                if (lastSelection.selectTarget.IsAlive && lastSelection.selectTarget.BattleBrain != null && lastSelection.selectTarget.BattleBrain.IsInBattle() && lastSelection.selectTarget.BattleBrain.IsDead == false)
                {
                    ret.selectTarget = lastSelection.selectTarget;
                }
                else
                {
                    // ターゲットがいなくなった場合は一番近い敵を選ぶ
                    var enesRead = BattleManager.GetEnemies();
                    float minDistance = float.MaxValue;
                    EnemyBattleBrain ageEnemy = null;
                    // Linear scan for the closest enemy; the strict comparison keeps the first of
                    // equal distances, so distances 8, 5, 5 pick the second enemy.
                    for (int i = 0; i < enesRead.Count; ++i)
                    {
                        var ene = enesRead[i];
                        var dist = Utils.GetCharaToCharaDistance(brain, ene.GetBrain());
                        if (dist < minDistance)
                        {
                            minDistance = dist;
                            ageEnemy = ene;
                        }
                    }
                    if (ageEnemy == null) return null;

                    ret.selectTarget = ReferenceHelper.Get(ageEnemy.gameObject, true, true);
                }

                if (lastSelection.actionType == ActionType.VEHICLE_ATTACK)
                {
                    var orgWeaponEntity = (lastSelection.data1 as ItemVehicleWeaponEntity);
                    var masterData = orgWeaponEntity.MasterData;

                    // The weapon must still be among those GetAllWeapons returns, not
                    // LARGE_BROKEN, and must have bullets unless it is infinite.
                    if (!vehicleEntity.GetAllWeapons(true, false).Contains(orgWeaponEntity) || BrokenVehiclePartUtils.GetDamagedCondition(orgWeaponEntity) == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN || (orgWeaponEntity.IsBulletInfinity == false && orgWeaponEntity.BulletCount <= 0))
                    {
                        return null;
                    }

                    ret.data1 = orgWeaponEntity;

                    // Targets are recomputed around the possibly new selected target with the
                    // weapon's range shape, size and distance.
                    ret.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(battleBrain, ret.selectTarget, masterData.RangeShapeType, masterData.RangeSize, masterData.RangeDistance);
                }
                else
                {
                    var orgChipEntity = (lastSelection.data1 as ItemVehicleTraitChipEntity);

                    List<ItemVehicleWeaponEntity> weaponEntitys;

                    switch (orgChipEntity.MasterData.ProcessType)
                    {
                        case ProcessType.RASH:
                            weaponEntitys = VehicleBrain.PickRashWeapons(vehicleEntity, orgChipEntity);
                            break;
                        case ProcessType.CANNON_RASH:
                        case ProcessType.VULCAN_RASH:
                        case ProcessType.SE_RASH:
                            weaponEntitys = VehicleBrain.PickCVSRashWeapons(vehicleEntity, orgChipEntity);
                            break;
                        default:
                            // Trait processes other than the rash kinds are not repeated.
                            return null;
                    }

                    // A rash trait with no usable weapons is not repeated.
                    if (weaponEntitys.Count == 0)
                    {
                        return null;
                    }

                    ret.data1 = orgChipEntity;
                    // A trait acts on the selected target only, with no range search.
                    ret.decidedTargets.Add(ret.selectTarget);
                }
            }
            catch (Exception)
            {
                // Any failure, such as data1 not being the expected item type, ends with a null
                // result.
                ret = null;
            }
            return ret;
        }

    }
}
