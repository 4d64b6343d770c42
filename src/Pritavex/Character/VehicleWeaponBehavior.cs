/*
 * Manages effect assets and damage visuals for one vehicle weapon. Setup stores the weapon entity,
 * the fx controller and an addressable resource, then starts LoadEffects. That coroutine loads the
 * attack and broken effects through EffectAssetManager, or marks each as not required, and
 * IsEffectLoaded and WaitForEffectLoaded report the result. Once the broken effect is loaded,
 * Update swaps looping break effects whenever the damage condition or the vehicle's dither fade
 * changes. OnDestroy releases what was loaded.
 */
using Pritavex;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Character
{
	public class VehicleWeaponBehavior : MonoBehaviour
	{
		[System.NonSerialized]
		private List<GameObject> _breakEffects = new List<GameObject>();

		[System.NonSerialized]
		private ItemVehicleWeaponEntity _weaponEntity;

		[System.NonSerialized]
		private VehicleFxController _fxListener;

		private BrokenVehiclePartUtils.DamagedCondition _lastCondition;

		[System.NonSerialized]
		private UnityEngine.GameObject _originalResource;

		private bool _attackEffectLoaded;

		private bool _brokenEffectLoaded;

		/// <summary>
		/// These flags mark effect ids that LoadEffects never loaded; OnDestroy uses them to
		/// release only loaded ids.
		/// </summary>
		private bool _attackEffectNotRequired;

		private bool _brokenEffectNotRequired;

		[System.NonSerialized]
		private CharacterDitherFade _ditherFade;

		public string LastFxAccessKey { get; set; }

		private void OnDestroy()
		{
			if (Singleton<EffectAssetManager>.Instance != null)
			{
				if (!_attackEffectNotRequired && _weaponEntity != null)
				{
					Singleton<EffectAssetManager>.Instance.Release(_weaponEntity.MasterData.AttackEffectId);
				}
				if (!_brokenEffectNotRequired && _weaponEntity != null)
				{
					Singleton<EffectAssetManager>.Instance.Release(_weaponEntity.MasterData.BrokenEffectId);
				}
			}
			if (_originalResource != null)
			{
				// Releases the addressable resource handed in by Setup and drops the reference.
				UnityEngine.AddressableAssets.Addressables.Release(_originalResource);
				_originalResource = null;
			}
		}

		public bool IsEffectLoaded()
		{
			return (_attackEffectLoaded || _attackEffectNotRequired) && (_brokenEffectLoaded || _brokenEffectNotRequired);
		}

		public System.Collections.IEnumerator WaitForEffectLoaded()
		{
			while (!IsEffectLoaded())
			{
				yield return null;
			}
		}

		private void Update()
		{
			// The dither component is searched for each frame until found, through a VehicleBrain
			// on the same object as _fxListener.
			if (_ditherFade == null && _weaponEntity != null)
			{
				_weaponEntity.GetOwner();
				VehicleBrain vehicle = _fxListener.GetComponent<VehicleBrain>();
				if (vehicle != null)
				{
					_ditherFade = vehicle.GetComponent<CharacterDitherFade>();
				}
			}
			// When the broken effect was not required, _brokenEffectLoaded stays false, so Update
			// never shows break effects.
			if (_brokenEffectLoaded && _ditherFade != null)
			{
				// A dither power under 0.5 is treated as NORMAL: the effects are removed, and they
				// are re-added later if the power rises while the weapon is still damaged.
				if (_ditherFade.DitherPower < 0.5f)
				{
					if (_lastCondition != BrokenVehiclePartUtils.DamagedCondition.NORMAL)
					{
						_lastCondition = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
						RemoveBreakEffects();
					}
				}
				else
				{
					BrokenVehiclePartUtils.DamagedCondition condition = _weaponEntity.RequestDamagedCondition();
					// Effects are rebuilt only when the condition changes, so loops are not
					// stacked every frame.
					if (condition != _lastCondition)
					{
						RemoveBreakEffects();
						if (condition != BrokenVehiclePartUtils.DamagedCondition.NORMAL)
						{
							AddBreakEffects(condition, false);
						}
					}
					_lastCondition = condition;
				}
			}
		}

		public void AddBreakEffects(BrokenVehiclePartUtils.DamagedCondition condition, bool isTrigger)
		{
			MmBattleEffect.FrameType? soundType = null;
			// Each broken level maps to a trigger or loop frame type; NORMAL, or any unlisted
			// value, spawns nothing.
			switch (condition)
			{
			case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
				soundType = (isTrigger ? MmBattleEffect.FrameType.BROKEN_1_TRIGGER : MmBattleEffect.FrameType.BROKEN_1_LOOP);
				break;
			case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
				soundType = (isTrigger ? MmBattleEffect.FrameType.BROKEN_2_TRIGGER : MmBattleEffect.FrameType.BROKEN_2_LOOP);
				break;
			case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
				soundType = (isTrigger ? MmBattleEffect.FrameType.BROKEN_3_TRIGGER : MmBattleEffect.FrameType.BROKEN_3_LOOP);
				break;
			}
			if (soundType.HasValue)
			{
				_fxListener.FX_BreakableVehicleParts(base.gameObject, _weaponEntity.MasterData.BrokenEffectId, soundType.Value, out GameObject[] effectObjects);
				_breakEffects.AddRange(effectObjects);
			}
		}

		private void RemoveBreakEffects()
		{
			foreach (GameObject effect in _breakEffects)
			{
				// Objects already destroyed compare equal to null in Unity and are skipped.
				if (effect != null)
				{
					Utils.StopParticleLoop(effect.transform);
				}
			}
			_breakEffects.Clear();
		}

		public ItemVehicleWeaponEntity GetEntity()
		{
			return _weaponEntity;
		}

		public void Setup(ItemVehicleWeaponEntity entity, VehicleFxController fxListener, UnityEngine.GameObject resource, bool isIngame)
		{
			_weaponEntity = entity;
			_fxListener = fxListener;
			_originalResource = resource;
			Utils.Async(LoadEffects(isIngame), true, null, "");
		}

		private System.Collections.IEnumerator LoadEffects(bool isIngame)
		{
			// The attack effect is loaded only for a non-empty id, outside the IRONBASE scene, and
			// when isIngame is set.
			if (!string.IsNullOrEmpty(_weaponEntity.MasterData.AttackEffectId) && Singleton<MapJumpManager>.Instance.CurrentSceneName != Const.IRONBASE_SCENE && isIngame)
			{
				Singleton<EffectAssetManager>.Instance.Load(_weaponEntity.MasterData.AttackEffectId);
			}
			else
			{
				_attackEffectNotRequired = true;
			}
			// The broken effect is also loaded in other cases whenever the weapon's current
			// condition is not NORMAL, for example a damaged weapon in the IRONBASE scene.
			if (!string.IsNullOrEmpty(_weaponEntity.MasterData.BrokenEffectId) && ((Singleton<MapJumpManager>.Instance.CurrentSceneName != Const.IRONBASE_SCENE && isIngame) || BrokenVehiclePartUtils.GetDamagedCondition(_weaponEntity) != BrokenVehiclePartUtils.DamagedCondition.NORMAL))
			{
				Singleton<EffectAssetManager>.Instance.Load(_weaponEntity.MasterData.BrokenEffectId);
			}
			else
			{
				_brokenEffectNotRequired = true;
			}
			// The waits run in sequence, attack first, and each flag is set only after its effect
			// reports ready.
			if (!_attackEffectNotRequired)
			{
				yield return Singleton<EffectAssetManager>.Instance.WaitReady(_weaponEntity.MasterData.AttackEffectId);
				_attackEffectLoaded = true;
			}
			if (!_brokenEffectNotRequired)
			{
				yield return Singleton<EffectAssetManager>.Instance.WaitReady(_weaponEntity.MasterData.BrokenEffectId);
				_brokenEffectLoaded = true;
			}
		}

		public bool IsReadyToFire()
		{
			// With no access key recorded the weapon counts as ready; otherwise the fx controller
			// decides from the bullets of the last access.
			if (!string.IsNullOrEmpty(LastFxAccessKey))
			{
				return _fxListener.IsAllBulletReleased(LastFxAccessKey);
			}
			return true;
		}
	}
}
