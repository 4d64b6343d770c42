/*
 * Spawns a single enemy of a given id on request, places it near the player facing them, and hands
 * the result to a caller. Otoriyose sets fixed radii and a spawn count of one, activates the
 * spawner and starts WaitForSpawned. WaitForSpawned waits for the flag that SpawnProcedure raises
 * once the asset callback, or an ArgumentException, has finished, then invokes the callback with
 * the brain or null and sets _allDone. When no position was found, SpawnProcedure waits for
 * _allDone before ForceDespawnNow, so the caller has been answered first; OnDespawnFinished then
 * destroys this GameObject.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Map {
	public class OtoriyoseSpawner : SpawnerBase {
		string _enemyId;
		EnemyBrain _enemyBrain;

		/// <summary>
		/// Raised by SpawnProcedure on both success and failure; WaitForSpawned waits on it.
		/// </summary>
		bool _spawnedOtoriyoseTarget;
		bool _allDone;

		public bool IsAllDone() => _allDone;

		/// <summary>
		/// Left empty so the spawner does nothing until Otoriyose is called.
		/// </summary>
		protected override IEnumerator Start() {
			yield break;
		}

		public void Otoriyose( string enemyId, UnityAction<EnemyBrain> callback ) {
			_enemyId = enemyId;
			_homeRadius = 200f;
			_territoryRadius = 200f;
			_spawnRadius = 290f;
			_despawnRadius = 300f;
			_minNumberOfSpawn = 1;
			_maxNumberOfSpawn = 1;
			InitialActivate();

			StartCoroutine( WaitForSpawned( callback ) );
		}

		IEnumerator WaitForSpawned( UnityAction<EnemyBrain> callback ) {
			yield return new WaitUntil( () => _spawnedOtoriyoseTarget );
			callback?.Invoke( _enemyBrain );

			_allDone = true;
		}

		protected override IEnumerator SpawnProcedure() {
			var done = false;
			try {
				var entity = EnemyEntity.Create( MakeEntityId( _enemyId ), _enemyId );
				AssetUtils.InstantiateEnemyAsset( entity, this, true, ( brain ) => {
					brain.gameObject.name = entity.EntityId;
					brain.GetComponentInChildren<EnemyFxController>().PreloadEffects();
					brain.SetSpawner( this );
					Register( brain );

					// If Instantiated finds no position, _enemyBrain stays null, which later makes
					// SpawnProcedure despawn and the caller receive null.
					if( Instantiated( brain ) ) {
						_enemyBrain = brain;
					}

					_spawnedOtoriyoseTarget = true;
					done = true;
				} );
			}
			catch( ArgumentException ) {
				// An ArgumentException from entity creation ends the wait, and WaitForSpawned
				// completes and reports null.
				_spawnedOtoriyoseTarget = true;
				done = true;
			}

			while( !done ) yield return null;

			// Waiting for _allDone first makes sure the callback has already run before the
			// despawn is forced.
			if( _enemyBrain == null ) {
				yield return new WaitUntil( () => _allDone );
				ForceDespawnNow();
			}
		}

		/// <summary>
		/// Moves the brain to a position returned by FindSafePositionForHuman around the player, at
		/// least DistancingLimit away, within eyesight distance and a path length of 30, and turns
		/// it to face the player.
		/// </summary>
		bool Instantiated( EnemyBrain brain ) {
			var em = Singleton<MasterManager>.Instance.Enemies.Find( _enemyId );

			var player = Singleton<GameManager>.Instance.GetPlayerBrain();
			var minDistance = em.DistancingLimit;
			var maxDistance = 30;
			var sightDistance = em.EyesightDistance;

			var position = Utils.FindSafePositionForHuman( player, minDistance, 1, sightDistance, maxPathLength: maxDistance );
			// A result equal to the player's own position is taken as "no position found".
			if( position == player.transform.position ) {
				return false;
			}

			var rotation = Quaternion.LookRotation( ( player.transform.position - position ).normalized );
			brain.Movement.ResetTransform( position, rotation );

			return true;
		}

		protected override void OnDespawnFinished() {
			Destroy( gameObject );
		}

		public override bool CheckCustom() {
			return true;
		}
	}
}
