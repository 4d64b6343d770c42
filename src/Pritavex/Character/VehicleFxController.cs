/*
 * Plays a vehicle's battle effects and keeps one broken-vehicle effect asset loaded while the
 * component lives. Bullet fetches effect info by key, fires the muzzle effect, then hands the
 * bullet sequence to Utils.Async together with onReleasedAll. Start launches a coroutine that
 * waits for the brain's entity, then loads that entity's broken effect through EffectAssetManager
 * and records its id. OnDestroy releases the recorded id if the manager still exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    [RequireComponent(typeof(VehicleBrain))]
    public class VehicleFxController : FxListenerBase<VehicleFxController, VehicleBrain>
    {
        public void Bullet(
          string accessKey,
          UnityEngine.Events.UnityAction onReleasedAll)
        {
            FxListenerBase<VehicleFxController, VehicleBrain>.FxInfo fxInfo = this.GetFxInfo(accessKey);
            // Min over an empty EffectRecords sequence throws, so the effect needs at least one
            // record.
            float minDelay = fxInfo.effectDefine.EffectRecords.Min<MmBattleEffect.EffectRecord>(x => x.DelayTime);
            // Only a negative earliest delay is kept: delays {0.2, -0.1} give -0.1, while {0.3,
            // 0.5} give 0. The muzzle and the bullet sequence both get this same offset.
            if (minDelay >= 0f)
                minDelay = 0.0f;
            this.Muzzle(fxInfo, minDelay);
            Utils.Async(this.Bullet(fxInfo, minDelay), true, onReleasedAll, "");
        }

      /// <summary>
      /// Set right after Load is called in LoadBrokenEffect; while it is empty, OnDestroy has
      /// nothing to release.
      /// </summary>
      private string _loadedBrokenEffectId;

      protected override void OnDestroy()
      {
            if(Singleton<EffectAssetManager>.Instance != null && !String.IsNullOrEmpty(_loadedBrokenEffectId))
            {
                  Singleton<EffectAssetManager>.Instance.Release(_loadedBrokenEffectId);
            }
          base.OnDestroy();
      }

      protected override void Start()
      {
          base.Start();
          StartCoroutine(LoadBrokenEffect());
      }

      private IEnumerator LoadBrokenEffect()
      {
            // Start can run before the brain has an entity, so WaitUntil checks every frame until
            // both exist.
            yield return new WaitUntil(() => _myBrain != null && _myBrain.GetEntity() != null);
            VehicleEntity vehicleEntity = _myBrain.GetEntity();
            string brokenEffectId = _myBrain.GetEntity().MasterData.BrokenEffectId;
            // Loads the broken effect unless the scene is the iron base on the character layer and
            // the vehicle is at LARGE_BROKEN damage; either condition alone still allows loading.
            if (!string.IsNullOrEmpty(brokenEffectId))
            {
                  //ードカジ画面は車のダメージ表現をしないため、判定を追加する
                  if (
                Singleton<MapJumpManager>.Instance.CurrentSceneName != Const.IRONBASE_SCENE && gameObject.layer == LayerMask.NameToLayer("Characters")
                || BrokenVehiclePartUtils.GetDamagedCondition(vehicleEntity) != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                  {
                        // Reached when the damage condition is not LARGE_BROKEN, or when the scene
                        // isn't IRONBASE_SCENE and the object is on the Characters layer. A
                        // LARGE_BROKEN vehicle in IRONBASE_SCENE, or on another layer, loads
                        // nothing.
                        if (!String.IsNullOrEmpty(brokenEffectId))
                        {
                              Singleton<EffectAssetManager>.Instance.Load(brokenEffectId);
                              _loadedBrokenEffectId = brokenEffectId;
                        }
                  }
            }
      }
  }
}
