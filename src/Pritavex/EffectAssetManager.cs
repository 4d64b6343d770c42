/*
 * Reference-counts effect assets by fxId. Load raises the count and starts LoadCoroutine for a new
 * or failed entry, which loads each record's prefab through AssetUtils. Release lowers the count
 * and queues entries that reach zero in m_releasing, and LateUpdate frees them through
 * Addressables after TIME_TO_RELEASE seconds unless a Load revives them. m_prefabDictionary
 * indexes loaded prefabs by asset name for GetPrefab; prefabs leave it when an entry starts
 * releasing and return if the entry is revived.
 */
using Pritavex.Core;
using Pritavex.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Pritavex
{
	public class EffectAssetManager : Singleton<EffectAssetManager>
	{
		class AssetInfo
		{
			public string fxId;
			public State state;
			public int referenceCount;
			public float timeToRelease;
			public GameObject[] prefabs = null;
		}

		enum State
		{
			QUEUEING,
			LOADING,
			READY,
			RELEASING,
			FAILED,
		}

		private const float TIME_TO_RELEASE = 10f;

		Dictionary<string, AssetInfo> m_assetDictionary = new Dictionary<string, AssetInfo>();
		List<AssetInfo> m_releasing = new List<AssetInfo>();

		Dictionary<string, List<GameObject>> m_prefabDictionary = new Dictionary<string, List<GameObject>>();

		void LateUpdate()
		{
			// Walks backward so RemoveAt does not skip entries; an entry whose count rose again
			// leaves the queue with its timer reset.
			for ( int i = m_releasing.Count - 1; i >= 0; i-- ) {
				var info = m_releasing[i];
				if ( info.referenceCount > 0 ) {
					m_releasing.RemoveAt( i );
					info.timeToRelease = 0;
					continue;
				}

				// A READY entry leaves the name lookup on its first queued frame, but its assets
				// stay loaded until the timer runs out.
				if ( info.state == State.READY ) {
					info.state = State.RELEASING;
					RemoveFromPrefabDictionary( info.prefabs );
				}

				if ( info.state == State.RELEASING || info.state == State.FAILED ) {
					// With TIME_TO_RELEASE at 10 and DeltaTime 0.02, the entry is freed after 500
					// frames.
					info.timeToRelease += TimeManager.SystemTime.DeltaTime;
					if ( info.timeToRelease >= TIME_TO_RELEASE ) {
						m_releasing.RemoveAt( i );
						m_assetDictionary.Remove( info.fxId );
						for ( int Q = 0; Q < info.prefabs.Length; Q++ ) {
							Addressables.Release( info.prefabs[Q] );
						}
					}
				}
			}
		}

		private void RemoveFromPrefabDictionary( GameObject[] prefabs )
		{
			try {
				for ( int i = 0; i < prefabs.Length; i++ ) {
					var prefab = prefabs[i];
					m_prefabDictionary[prefab.name].Remove( prefab );
				}
			}
			catch ( Exception ) {
				return;
			}
		}

		public void CleanUp()
		{
			for ( int i = m_releasing.Count - 1; i >= 0; i-- ) {
				var info = m_releasing[i];
				info.timeToRelease = TIME_TO_RELEASE;
			}
		}

		public void Load( string fxId )
		{
			// For a known entry the count rises and the entry is pulled off the release queue; a
			// RELEASING entry gets its prefabs re-indexed and becomes READY again.
			if ( m_assetDictionary.ContainsKey( fxId ) ) {
				var info = m_assetDictionary[fxId];
				info.referenceCount++;
				for ( int i = 0; i < m_releasing.Count; i++ ) {
					if ( m_releasing[i].fxId == info.fxId ) {
						m_releasing.RemoveAt( i );
						if ( info.state == State.RELEASING ) {
							for ( int Q = 0; Q < info.prefabs.Length; Q++ ) {
								var prefab = info.prefabs[Q];
								m_prefabDictionary[prefab.name].Add( prefab );
							}
							info.state = State.READY;
						}
						info.timeToRelease = 0f;//回収カウントリセット
						break;//ループ脱出
					}
				}
				if ( info.state == State.FAILED ) {
					info.state = State.QUEUEING;
					StartCoroutine( LoadCoroutine( info ) );
				}
			}
			else {
				var info = new AssetInfo();
				info.fxId = fxId;
				info.referenceCount = 1;
				m_assetDictionary.Add( fxId, info );
				StartCoroutine( LoadCoroutine( info ) );
			}
		}

		IEnumerator LoadCoroutine( AssetInfo info )
		{
			if ( info.state != State.QUEUEING ) { throw new System.InvalidProgramException(); }

			info.state = State.LOADING;

			var mmEffect = Core.Singleton<Core.MasterManager>.Instance.BattleEffects.Find( info.fxId );

			List<GameObject> prefabs = new List<GameObject>();

			AssetUtils loader = null;

			int done = 0;
			for ( int i = 0; i < mmEffect.EffectRecords.Count; i++ ) {
				var record = mmEffect.EffectRecords[i];
				// Records without an asset name count as done at once; each load callback counts
				// one and renames the prefab to its asset name, so later removal by prefab.name
				// finds the right list.
				if ( string.IsNullOrEmpty( record.AssetName ) ) { done++; continue; };
				loader = AssetUtils.LoadAsset<GameObject>( record.AssetName, ( prefab ) => {
					prefabs.Add( prefab );
					List<GameObject> prefabList;
					done++;
					if ( m_prefabDictionary.ContainsKey( record.AssetName ) ) {
						prefabList = m_prefabDictionary[record.AssetName];
					}
					else {
						prefabList = new List<GameObject>();
						m_prefabDictionary.Add( record.AssetName, prefabList );
					}
					prefab.name = record.AssetName;
					prefabList.Add( prefab );
				}, true, false );
			}

			// loader keeps only the last LoadAsset return value; if every record lacked an asset
			// name it stays null and the effect is marked FAILED. Example: 3 records with one
			// empty start at done 1 and wait for two callbacks.
			while ( done < mmEffect.EffectRecords.Count && loader != null ) {
				yield return null;
			}
			if ( loader != null ) {
				info.state = State.READY;
				info.prefabs = prefabs.ToArray( );
			}
			else {
				info.state = State.FAILED;
				info.prefabs = new GameObject[0];
				RemoveFromPrefabDictionary( prefabs.ToArray( ) );

				for( int i=0; i<prefabs.Count; i++ ){
					Addressables.Release( prefabs[i] );
				}
			}
		}

		public bool IsManaged( string fxId )
		{
			return m_assetDictionary.ContainsKey( fxId );
		}

		public bool IsReady( string fxId )
		{
			if ( !IsManaged( fxId ) ) {
				return false;
			}
			return m_assetDictionary[fxId].state == State.READY;
		}

		public IEnumerator WaitReady( string fxId )
		{
			// Ends at once for unmanaged or RELEASING entries, and otherwise yields each frame
			// until the entry is READY or FAILED.
			if ( !IsManaged( fxId ) || m_assetDictionary[fxId].state == State.RELEASING ) { yield break; }
			var info = m_assetDictionary[fxId];
			while ( info.state != State.READY && info.state != State.FAILED ) {
				yield return null;
			}
		}

		public void Release( string fxId )
		{
			if ( m_assetDictionary.ContainsKey( fxId ) ) {
				var info = m_assetDictionary[fxId];
				info.referenceCount--;
				if ( info.referenceCount == 0 ) {
					m_releasing.Add( info );
					// A FAILED entry gets its timer set to the limit, so the next LateUpdate drops
					// it without waiting.
					if ( info.state == State.FAILED ) { info.timeToRelease = TIME_TO_RELEASE; }
				}
			}
		}

		/// <summary>
		/// The name must be registered with at least one prefab, or the indexer throws; the first
		/// one registered is returned.
		/// </summary>
		public GameObject GetPrefab( string assetName )
		{
			if ( m_prefabDictionary.ContainsKey( assetName ) ) {
				var num = m_prefabDictionary[assetName].Count;
			}
			return m_prefabDictionary[assetName][0];
		}
	}
}
