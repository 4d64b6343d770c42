/*
 * Fills a debug scene from the master data when the game manager finishes initializing. It adds a
 * human unit for each character entry, creates a vehicle for each chassis entry, and puts one item
 * per master entry for the human and vehicle item tables into the inventory. The base
 * FieldController initialization runs only after all of these additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI;
using Pritavex.Map;
using Pritavex.Character;
using Pritavex.Item;
using UniRx;

namespace Pritavex.DebugMenu
{
  public class DebugEffectViewer : FieldController
  {
    /// <summary>
    /// Read-only view of the serialized spawner array.
    /// </summary>
    public IReadOnlyList<DebugEnemySpawner> EnemySpawners => _enemySpawners;
    [SerializeField] private DebugEnemySpawner[] _enemySpawners;

    protected override void OnGmInitialized()
    {
      var prms = Singleton<MasterManager>.Instance.Characters;
      // Fetched once before the loop, so units joined inside the loop are not in this list.
      var unitsInScene = Singleton<GameManager>.Instance.GetAllHumanEntities(false);

      foreach (var p in prms.Dict.Values)
      {
        // A unit is created for every character entry, with PcId as both arguments, but joined
        // only when no entity already in the scene has that PcId.
        var unit = HumanEntity.Create(p.PcId, p.PcId, true);

        if (unitsInScene.Where(humanEntity => humanEntity.PcId == unit.PcId).Count() < 1)
        {
          Singleton<GameManager>.Instance.JoinHuman(unit, false);
        }
      }

      //装備品
      foreach (var param in Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.Values)
      {
        Singleton<GameManager>.Instance.AddItemIntoInventory(ItemHumanWeaponEntity.Create(param.ItemId));
      }
      foreach (var param in Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.Values)
      {
        Singleton<GameManager>.Instance.AddItemIntoInventory(ItemHumanOtherEntity.Create(param.ItemId));
      }

      //搭乗品
      foreach (var param in Singleton<MasterManager>.Instance.Chassises.Dict.Values)
      {
        // Chassis ids get a "_DEBUG" suffix; the created entity is not kept here.
        VehicleEntity.Create(param.ChassisId + "_DEBUG", param.ChassisId, true);
      }

        foreach (var param in Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.Values)
      {
        // Vehicle weapons and engines pass 0 and 4 to Create; trait chips and human items take
        // only the id.
        Singleton<GameManager>.Instance.AddItemIntoInventory(ItemVehicleWeaponEntity.Create(param.ItemId, 0, 4));
      }

      foreach (var param in Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.Values)
      {
        Singleton<GameManager>.Instance.AddItemIntoInventory(ItemVehicleEngineEntity.Create(param.ItemId, 0, 4));
      }

      foreach (var param in Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.Values)
      {
        Singleton<GameManager>.Instance.AddItemIntoInventory(ItemVehicleTraitChipEntity.Create(param.ItemId));
      }

      base.OnGmInitialized();
    }
  }
}
