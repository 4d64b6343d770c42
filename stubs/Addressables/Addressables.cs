// Stand-in for UnityEngine.AddressableAssets: keys are paths in the same data folders as Resources, loaded through EngineHost at once.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		static AsyncOperationHandle<T> Done<T>(object result, bool failed)
		{
			return new AsyncOperationHandle<T>(new ResourceOperation { Result = result, Failed = failed });
		}

		/// <summary>Loads the asset at the key's path (Failed when there is none).</summary>
		public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
		{
			var asset = key == null ? null : EngineHost.LoadAsset(key.ToString(), typeof(TObject));
			return Done<TObject>(asset, !(asset is TObject));
		}

		/// <summary>Loads the prefab at the key's path and instantiates it.</summary>
		public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
		{
			var prefab = key == null ? null : EngineHost.LoadAsset(key.ToString(), typeof(GameObject)) as GameObject;
			if (prefab == null) return Done<GameObject>(null, true);
			return Done<GameObject>(Object.Instantiate(prefab, position, rotation, parent), false);
		}

		/// <summary>
		/// Loads the scene named by the key's last path part ("Scene/Town" loads "Town") through
		/// SceneManager; the handle is done when SceneManager's operation is.
		/// </summary>
		public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
		{
			string name = key == null ? "" : key.ToString();
			name = name.Substring(name.LastIndexOf('/') + 1);
			var load = SceneManager.LoadSceneAsync(name, loadMode);
			return Pending(load, new SceneInstance { name = name });
		}

		/// <summary>Unloads the handle's scene through SceneManager (Failed when it is not open).</summary>
		public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
		{
			var scene = handle.Result;
			return Pending(SceneManager.UnloadSceneAsync(scene.name ?? ""), scene);
		}

		static AsyncOperationHandle<SceneInstance> Pending(AsyncOperation load, SceneInstance scene)
		{
			var op = new ResourceOperation { Result = scene, Failed = load == null };
			if (load != null) op.Pending = () => !load.isDone;
			return new AsyncOperationHandle<SceneInstance>(op);
		}

		/// <summary>Assets stay cached by the engine, so releasing frees nothing.</summary>
		public static void Release<TObject>(TObject obj) { }

		public static void Release(AsyncOperationHandle handle) { }
	}
}
