/*
 * Loads and instantiates Addressables assets through short-lived hidden GameObjects, one per
 * request, each running the request as a coroutine and destroying itself afterward. Loads run one
 * at a time: a static queue and a single lock gate them, and hurry requests jump to the front.
 * Shared loads reuse one handle per key through a static catalog that UnloadAllAssets releases,
 * while self-managed loads are never recorded. Instantiate requests bypass the queue.
 * StopAllLoadOperations destroys every tracked loader and resets the queue and lock.
 */
#define ADDRESSABLE

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Events;

namespace Garvaren.Library
{
    [ExecuteAlways]
    public class AssetUtils : MonoBehaviour
    {
        //--- Static members
        static Dictionary<string, AsyncOperationHandle> _loadedAssetCatalog = new Dictionary<string, AsyncOperationHandle>();
        static List<AssetUtils> s_loaders = new List<AssetUtils>(100);
        /// <summary>
        /// Loaders waiting for the lock; the head runs next.
        /// </summary>
        static List<AssetUtils> s_lockQueue = new List<AssetUtils>(100);

        /// <summary>
        /// The loader currently loading; null while none runs.
        /// </summary>
        static AssetUtils s_lock;

        public static void UnloadAllAssets()
        {
            // Clearing before releasing leaves the catalog empty even if a Release throws, and
            // such failures are ignored.
            var temp = new Dictionary<string, AsyncOperationHandle>(_loadedAssetCatalog);
            _loadedAssetCatalog.Clear();
            foreach( var item in temp )
            {
                try
                {
                    Addressables.Release(item.Value);
                }
                catch
                {
                    //noop
                }
            }
        }

        public static void StopAllLoadOperations()
        {
            for( int i=0; i<s_loaders.Count; ++i )
            {
                if( s_loaders[i] != null )
                {
                    s_loaders[i].StopAllCoroutines();
                    GameObject.Destroy(s_loaders[i].gameObject);
                }
            }
            s_loaders.Clear();
            s_lockQueue.Clear();

            s_lock = null;
        }
        
        private bool _loadingFinished;

        //--- load

        private IEnumerator LoadAssetSubroutine<T>(AssetUtils loader, string key, UnityAction<T> completed, bool selfManagement, bool hurry)
        {
            // こちらの順番がくるまで待つ
            if( hurry ) 
            {
                s_lockQueue.Insert(0, loader);
            }
            else 
            {
                s_lockQueue.Add(loader);
            }
            // A loader proceeds only when the lock is free and it is at the head; destroyed
            // loaders compare equal to null and are dropped from the head so they do not block the
            // queue.
            while( s_lock != null || s_lockQueue[0]!=loader )
            {
                if( s_lockQueue[0]==null ) s_lockQueue.RemoveAt(0);
                else yield return null;
            }

            s_lock = loader;
            s_lockQueue.RemoveAt(0);

            // An empty key releases the lock at once and reports default(T).
            if( string.IsNullOrEmpty(key) ) 
            {
                // クライアント側の都合で、ロードせずにnullを返したい時がある。
                s_lock = null;
                s_loaders.Remove(loader);
                _loadingFinished = true;
                completed?.Invoke(default(T));
                yield break;
            }

            // Nullable so a load that fails to start can be told apart from one that completes
            // with a failure.
            AsyncOperationHandle<T>? handle;
            try
            {
                if( selfManagement )
                {
                    handle = Addressables.LoadAssetAsync<T>(key);
                }
                else if ( _loadedAssetCatalog.ContainsKey(key) )
                {
                    handle = _loadedAssetCatalog[key].Convert<T>();
                }
                else
                {
                    handle = Addressables.LoadAssetAsync<T>(key);
                    // A load already failed on return goes to the catch, leaving handle null and
                    // reporting default(T).
                    if( handle.Value.Status == AsyncOperationStatus.Failed ) throw new Exception();
                    _loadedAssetCatalog.Add(key, handle.Value);
                }
            }
            catch (Exception)
            {
                handle = null;
            }

            if( handle != null )
            {
                // Yielding the handle suspends until the Addressables operation completes.
                yield return handle.Value;
            }

            T ret = default(T);
            if( handle != null )
            {
                // A failed shared load is removed from the catalog and released, so the next
                // request for that key loads again.
                if( handle.Value.Status == AsyncOperationStatus.Succeeded ) ret = handle.Value.Result;
                else if( !selfManagement && _loadedAssetCatalog.Remove(key) )
                {
                    try
                    {
                        Addressables.Release(handle.Value);
                    }
                    catch
                    {
                        //noop
                    }
                }
            }

            // The lock is released before the callback so the callback can start new loads.
            s_lock = null;
            s_loaders.Remove(loader);

            try
            {
                completed?.Invoke(ret);
            }
            catch (Exception)
            {
                // 成否に関わらず、コールバック時のエラーは止めない
            }

            _loadingFinished = true;

            // The loader object is destroyed one frame after the callback.
            yield return null;
            GameObject.Destroy(loader.gameObject);
        }

        /// <summary>
        /// Yield on this from another coroutine; the flag is set after an empty-key result or after
        /// the callback.
        /// </summary>
        public IEnumerator WaitLoading()
        {
            while( !_loadingFinished ) yield return null;
        }

        public void Cancel()
        {
            StopAllCoroutines();

            // The running loader releases the lock; a waiting one only leaves the queue.
            if( s_lock == this )
            {
                s_lock = null;
                s_loaders.Remove(this);
            }
            else
            {
                s_lockQueue.Remove(this);
            }

            GameObject.Destroy(this.gameObject);
        }

        //--- Instantiate

        private IEnumerator InstantiateCoroutine(string key, Vector3 pos, UnityAction<GameObject> callback)
        {
            AsyncOperationHandle<GameObject> handle = Addressables.InstantiateAsync(key, pos, new Quaternion(0, 0, 0, 0), null, true);
            yield return handle;

            // The callback runs only when it has a target object; a target that is a destroyed
            // Unity object is skipped too.
            if( callback != null && callback.Target != null )
            {
                if( !(callback.Target is UnityEngine.Object) || (callback.Target as UnityEngine.Object) != null )
                { 
                    callback.Invoke(handle.Result);
                }
            }


            yield return null;
            GameObject.Destroy(this.gameObject);
        }
        
        public static void Instantiate(string key, Vector3 pos, UnityAction<GameObject> completed)
        {
            AssetUtils loader = CreateLoader(key);
            loader.StartCoroutine(loader.InstantiateCoroutine(key, pos, completed));
        }

        public static void Instantiate(string key, UnityAction<GameObject> completed)
        {
            Vector3 pos = new Vector3(0f, 0f, 0f);

            AssetUtils loader = CreateLoader(key);
            loader.StartCoroutine(loader.InstantiateCoroutine(key, pos, completed));
        }

        //--- Load

        public static AssetUtils LoadAsset<T>(string key, UnityAction<T> completed, bool selfManagement=false, bool hurry=false)
        {
            AssetUtils loader = CreateLoader(key);
            // The returned loader can be passed to Cancel or WaitLoading.
            loader.StartCoroutine(loader.LoadAssetSubroutine<T>(loader, key, completed, selfManagement, hurry));
            return loader;
        }

        //--- Loader
        
        private static AssetUtils CreateLoader(string key)
        {
            GameObject obj = new GameObject("[AssetUtils] key='"+key+"'");
            // Kept across scene loads so a scene change does not cut a load short.
            DontDestroyOnLoad(obj);

            AssetUtils loader = obj.AddComponent<AssetUtils>();
            s_loaders.Add(loader);
            return loader;
        }
    }
}
