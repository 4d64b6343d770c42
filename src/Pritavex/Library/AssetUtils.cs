using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Map;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Pritavex.Library
{
	/// <summary>
	/// Addressable loading for Pritavex: each load runs on its own loader object, one at a time in
	/// queue order (hurry jumps the queue, newLoadOption skips it). Shared loads are kept in a
	/// catalog until UnloadAllAssets; self-managed ones are not. Character assets are instantiated
	/// and handed their entity.
	/// </summary>
	public class AssetUtils : MonoBehaviour
	{
		static Dictionary<string, AsyncOperationHandle> s_catalog = new Dictionary<string, AsyncOperationHandle>();
		static Dictionary<GameObject, AsyncOperationHandle> s_enemyHandles = new Dictionary<GameObject, AsyncOperationHandle>();
		static List<AssetUtils> s_loaders = new List<AssetUtils>();
		static List<AssetUtils> s_queue = new List<AssetUtils>();
		static AssetUtils s_lock;

		bool _finished;

		public static void UnloadAllAssets()
		{
			var handles = new List<AsyncOperationHandle>(s_catalog.Values);
			s_catalog.Clear();
			foreach (var h in handles)
			{
				try { Addressables.Release(h); } catch { }
			}
		}

		public static void StopAllLoadOperations()
		{
			foreach (var loader in s_loaders)
			{
				if (loader == null) continue;
				loader.StopAllCoroutines();
				Destroy(loader.gameObject);
			}
			s_loaders.Clear();
			s_queue.Clear();
			s_lock = null;
		}

		public static AssetUtils LoadAsset<T>(string key, UnityAction<T> completed, bool selfManagement = false, bool hurry = false, bool newLoadOption = false)
		{
			return Load<T>(key, completed, selfManagement, hurry, newLoadOption, null);
		}

		static AssetUtils Load<T>(string key, UnityAction<T> completed, bool selfManagement, bool hurry, bool noQueue, UnityAction<AsyncOperationHandle> keep)
		{
			var obj = new GameObject("[AssetUtils] key='" + key + "'");
			DontDestroyOnLoad(obj);
			var loader = obj.AddComponent<AssetUtils>();
			s_loaders.Add(loader);
			loader.StartCoroutine(loader.LoadRoutine(key, completed, selfManagement, hurry, noQueue, keep));
			return loader;
		}

		IEnumerator LoadRoutine<T>(string key, UnityAction<T> completed, bool selfManagement, bool hurry, bool noQueue, UnityAction<AsyncOperationHandle> keep)
		{
			// An asset load completes no sooner than the next frame, so the caller holds the returned loader before its callback runs.
			yield return null;
			if (!noQueue)
			{
				if (hurry) s_queue.Insert(0, this); else s_queue.Add(this);
				while (s_lock != null || s_queue[0] != this)
				{
					if (s_queue[0] == null) s_queue.RemoveAt(0);
					else yield return null;
				}
				s_queue.RemoveAt(0);
				s_lock = this;
			}

			T result = default(T);
			if (!string.IsNullOrEmpty(key))
			{
				AsyncOperationHandle<T>? handle = null;
				try
				{
					if (!selfManagement && s_catalog.ContainsKey(key)) handle = s_catalog[key].Convert<T>();
					else
					{
						handle = Addressables.LoadAssetAsync<T>(key);
						if (!selfManagement) s_catalog.Add(key, handle.Value);
					}
				}
				catch (Exception) { handle = null; }

				if (handle != null)
				{
					yield return handle.Value;
					if (handle.Value.Status == AsyncOperationStatus.Succeeded)
					{
						result = handle.Value.Result;
						keep?.Invoke(handle.Value);
					}
				}
			}

			if (s_lock == this) s_lock = null;
			s_loaders.Remove(this);
			try { completed?.Invoke(result); }
			catch (Exception e) { Debug.LogException(e); }
			_finished = true;
			yield return null;
			Destroy(gameObject);
		}

		public IEnumerator WaitLoading()
		{
			while (!_finished) yield return null;
		}

		public void Cancel()
		{
			StopAllCoroutines();
			if (s_lock == this) s_lock = null;
			s_queue.Remove(this);
			s_loaders.Remove(this);
			Destroy(gameObject);
		}

		/// <summary>
		/// Loads the enemy's prefab (important ones first), places a copy at the spawner and gives
		/// it the entity. Nothing is made once the spawner is gone. The prefab is held until
		/// ReleaseEnemyInstance is called for the copy.
		/// </summary>
		public static void InstantiateEnemyAsset(EnemyEntity entity, SpawnerBase spawner, bool important, UnityAction<EnemyBrain> completed)
		{
			AsyncOperationHandle held = default(AsyncOperationHandle);
			bool hasHandle = false;
			Load<GameObject>(entity.MasterData.AssetName, prefab =>
			{
				if (prefab == null || spawner == null)
				{
					if (hasHandle) Addressables.Release(held);
					return;
				}
				// The copy wakes only once it holds its entity: the brain sets itself up from it.
				prefab.SetActive(false);
				var obj = Instantiate(prefab, spawner.transform.position, spawner.transform.rotation);
				prefab.SetActive(true);
				if (hasHandle) s_enemyHandles[obj] = held;
				var brain = obj.GetComponent<EnemyBrain>();
				brain.SetEntity(entity);
				obj.SetActive(true);
				completed?.Invoke(brain);
			}, true, important, false, h => { held = h; hasHandle = true; });
		}

		public static void ReleaseEnemyInstance(GameObject instance)
		{
			if (instance == null || !s_enemyHandles.TryGetValue(instance, out var handle)) return;
			s_enemyHandles.Remove(instance);
			Addressables.Release(handle);
		}

		public static void InstantiateHumanCharacterAsset(HumanEntity entity, UnityAction<HumanBrain> completed)
		{
			var model = Singleton<MasterManager>.Instance.CharaModels.Find(entity.MasterData.CharaModelId);
			LoadAsset<GameObject>(model.AssetName, prefab =>
			{
				var obj = Instantiate(prefab);
				var scaler = obj.GetComponentInChildren<BodyScaler>();
				if (scaler != null)
				{
					scaler.OffsetScale = model.BodyScale;
					scaler.HeadScale = model.HeadScale;
				}
				var brain = obj.GetComponent<HumanBrain>();
				brain.SetEntity(entity);
				completed?.Invoke(brain);
			});
		}

		/// <summary>
		/// Instantiates the vehicle's chassis on the given layer, gives it the entity, sets its behaviour up
		/// for the field, then builds its mount models and weapons (on the same layer) before handing the brain over.
		/// </summary>
		public static void InstantiateVehicleAsset(VehicleEntity entity, UnityAction<VehicleBrain> completed, int layer)
		{
			LoadAsset<GameObject>(entity.MasterData.AssetName, prefab =>
			{
				var obj = Instantiate(prefab);
				Utils.SetLayer(obj.transform, layer);
				var brain = obj.GetComponent<VehicleBrain>();
				brain.SetEntity(entity);
				var behavior = obj.GetComponent<VehicleBehavior>();
				behavior.Initialize(false);
				behavior.RefreshMountModels(() => behavior.ReplaceAllWeaponBehavior(entity, () => completed?.Invoke(brain), layer));
			});
		}
	}
}
