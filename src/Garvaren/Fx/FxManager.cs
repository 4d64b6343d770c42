/*
 * Keeps reference-counted effect assets. Each fx id maps, through the master source, to a list of
 * asset names whose prefabs are loaded and shared between ids through a second, separately counted
 * dictionary. Load raises an id's count and starts loading for new or failed entries. Release
 * lowers it and, at zero, queues the entry. LateUpdate then lets the entry wait TIME_TO_RELEASE
 * seconds of system time before dropping it and releasing prefabs no other entry holds.
 * SetFxMasterSource has to be called first: LateUpdate does nothing until then, and the public
 * methods log an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using Garvaren.Core;
using Garvaren.Library;

namespace Garvaren.Fx
{
    public class FxManager : Singleton<FxManager>
    {
        /// <summary>
        /// A new AssetInfo starts as QUEUEING because that is the enum's zero value, which
        /// LoadCoroutine requires.
        /// </summary>
        private enum State
        {
            QUEUEING,
            LOADING,
            READY,
            RELEASING,
            FAILED,
        }

        /// <summary>
        /// Seconds of system time an unreferenced entry waits before it is unloaded, so a quick
        /// Release followed by Load reuses the loaded prefabs.
        /// </summary>
        private const float TIME_TO_RELEASE = 10.0f;

        private class AssetInfo
        {
            public string           fxId;
            public State            state;
            public int              referenceCount;
            public float            timeToRelease;
            public PrefabInfo[]     prefabs;
        }

        private class PrefabInfo
        {
            public string           assetName;
            public GameObject       prefab;
            /// <summary>
            /// Number of entries holding this prefab; a newly added one starts at 0 and becomes 1
            /// in the load callback.
            /// </summary>
            public int              refCount; 
        }

        private Dictionary<string, AssetInfo>           m_assetDictionary = new Dictionary<string, AssetInfo>();
        private Dictionary<string, PrefabInfo>          m_prefabDictionary = new Dictionary<string, PrefabInfo>(); 
        private List<AssetInfo>                         m_releasing = new List<AssetInfo>();

        private IReadOnlyDictionary<string, IFxMaster>  _fxMasterSource;

        /// <summary>
        /// Ids must be unique: Dictionary.Add throws on a duplicate.
        /// </summary>
        public void SetFxMasterSource(IEnumerable<IFxMaster> source) {
            var dict = new Dictionary<string, IFxMaster>();
            foreach(var m in source) {
                dict.Add(m.Id, m);
            }
            _fxMasterSource = dict;
        }

        void LateUpdate() {

            if(_fxMasterSource == null)
                return;

            // Walks backwards so RemoveAt does not shift entries not yet visited.
            for(var i = m_releasing.Count - 1; i >= 0; i--) {
                var info = m_releasing[i];

                // The entry was referenced again after it was queued, so it leaves the queue with
                // its timer reset.
                if(info.referenceCount > 0) {
                    m_releasing.RemoveAt(i);
                    info.timeToRelease = 0.0f;
                    continue;
                }

                if(info.state == State.READY) {
                    info.state = State.RELEASING;
                }

                // QUEUEING and LOADING entries stay in the queue without their timer running. At
                // 0.5 s per frame, a releasing entry is removed after 20 frames.
                if(info.state == State.RELEASING ||
                    info.state == State.FAILED) {
                    info.timeToRelease += Core.TimeManager.SystemTime.DeltaTime;

                    if(info.timeToRelease >= TIME_TO_RELEASE) {

                        m_releasing.RemoveAt(i);

                        m_assetDictionary.Remove(info.fxId);

                        RemoveFromPrefabDictionary(info.prefabs);
                    }
                }
            }
        }

        /// <summary>
        /// An entry that failed has no prefabs array, so the loop throws at once and the catch
        /// silently ends it. Any exception here also skips the remaining prefabs.
        /// </summary>
        void RemoveFromPrefabDictionary(PrefabInfo[] prefabs) {
            try {
                for(var i = 0; i < prefabs.Length; i++) {
                    var p = prefabs[i];
                    p.refCount--;
                    if(p.refCount <= 0) {
                        Addressables.Release(p.prefab);
                        m_prefabDictionary.Remove(p.assetName);
                    }
                }
            } catch(Exception) {
            }
        }

        public void CleanUp() {

            if(_fxMasterSource == null) {
                Debug.LogError("_fxMasterSource not set.");
            }

            // Every entry's prefabs are counted down before the dictionaries are emptied,
            // releasing those that reach zero.
            foreach(var keyValue in m_assetDictionary) {
                RemoveFromPrefabDictionary(keyValue.Value.prefabs);
            }

            m_assetDictionary.Clear();
            m_releasing.Clear();
            m_prefabDictionary.Clear();
        }

        public void Load(string fxId) {

            if(_fxMasterSource == null) {
                Debug.LogError("_fxMasterSource not set.");
            }

            if(m_assetDictionary.ContainsKey(fxId)) {
                var info = m_assetDictionary[fxId];
                info.referenceCount++;

                // Pulls the entry back from the release queue, so a RELEASING entry becomes READY
                // again without reloading.
                for (var i = 0; i < m_releasing.Count; i++) {
                    if (m_releasing[i].fxId == info.fxId) {
                        m_releasing.RemoveAt(i);
                        if (info.state == State.RELEASING)
                            info.state = State.READY;
                        info.timeToRelease = 0f;
                        break;
                    }
                }

                // A failed entry is retried on the next Load, not on its own.
                if (info.state == State.FAILED) {
                    info.state = State.QUEUEING;
                    StartCoroutine(LoadCoroutine(info));
                }

            } else {
                var info = new AssetInfo();
                info.fxId = fxId;
                info.referenceCount++;
                m_assetDictionary.Add(fxId, info);
                StartCoroutine(LoadCoroutine(info));
            }
        }


        /// <summary>
        /// Requires QUEUEING and throws otherwise, so one entry is not loaded twice at once.
        /// </summary>
        private IEnumerator LoadCoroutine(AssetInfo info) {

            if(info.state != State.QUEUEING) throw new InvalidProgramException();
            info.state = State.LOADING;

            // An id missing from the master source is marked FAILED with no prefabs.
            if(!_fxMasterSource.ContainsKey(info.fxId)) {
                info.state = State.FAILED;
                yield break;
            }

            var mmFx = _fxMasterSource[info.fxId];
            var prefabs = new List<PrefabInfo>();

            for(var i = 0; i < mmFx.FxRecords.Count; i++) {
                var record = mmFx.FxRecords[i];
                
                PrefabInfo prefabInfo;
                // Records with an empty asset name add nothing to the entry's prefabs.
                if(!string.IsNullOrEmpty(record.AssetName)) {
                    if(m_prefabDictionary.ContainsKey(record.AssetName)) {
                        prefabInfo = m_prefabDictionary[record.AssetName];
                        prefabInfo.refCount++;
                    } else {
                        prefabInfo = new PrefabInfo();
                        // Registered before the load finishes, so another id naming the same asset
                        // shares this entry. Its prefab stays null until the callback runs, and
                        // IsPrefabAvailable and GetPrefab treat that as not available.
                        m_prefabDictionary.Add(record.AssetName, prefabInfo);
                        var loader = AssetUtils.LoadAsset<GameObject>(
                            record.AssetName,
                            prefab => {
                                prefabInfo.assetName = record.AssetName;
                                prefabInfo.prefab = prefab;
                                prefabInfo.refCount++;
                            }
                        );
                        while(loader != null) 
                            yield return null;
                    }
                    prefabs.Add(prefabInfo);
                }
            }

            // The prefabs array is set only here, when the entry turns READY.
            info.state = State.READY;
            info.prefabs = prefabs.ToArray();
        }

		public bool IsManaged(string fxId) {
            return m_assetDictionary.ContainsKey(fxId);
        }

        public bool IsReady(string fxId) {
            if(!IsManaged(fxId))
                return false;
            return m_assetDictionary[fxId].state == State.READY;
        }

        public IEnumerator WaitReady(string fxId) {

            if(_fxMasterSource == null) {
                Debug.LogError("_fxMasterSource not set.");
            }

            // Returns at once for unknown or releasing ids; otherwise waits each frame until
            // READY or FAILED.
            if(!IsManaged(fxId) || m_assetDictionary[fxId].state == State.RELEASING)
                yield break;
            
            var info = m_assetDictionary[fxId];
            while(info.state != State.READY && info.state != State.FAILED) {
                yield return null;
            }
        }

        public void Release(string fxId) {

            if(_fxMasterSource == null) {
                Debug.LogError("_fxMasterSource not set.");
            }

            if(m_assetDictionary.ContainsKey(fxId)) {
                var info = m_assetDictionary[fxId];
                // Only an exact drop to zero queues the entry; unknown ids are ignored.
                info.referenceCount--;
                if(info.referenceCount == 0) {
                    m_releasing.Add(info);
                    if(info.state == State.FAILED) {
                        info.timeToRelease = TIME_TO_RELEASE; // release at next late update
                    }
                }
            }
        }


        public bool IsPrefabAvailable(string assetName) {
            // False while the prefab is still loading, since its entry exists with a null prefab.
            return ( _fxMasterSource != null )
                && m_prefabDictionary.ContainsKey(assetName)
                && m_prefabDictionary[assetName].prefab != null;
        }

        public GameObject GetPrefab(string assetName) {

            if(_fxMasterSource == null) {
                Debug.LogError("_fxMasterSource not set.");
                return null;
            }

            if(!m_prefabDictionary.ContainsKey(assetName) || 
                m_prefabDictionary[assetName].prefab == null) {
                return null;
            }
            return m_prefabDictionary[assetName].prefab;
        }
    }
}
