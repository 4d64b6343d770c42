/*
 * Spawns the last vehicle used by one party member, chosen by the serialized index, at this
 * transform when the field is initialized. Awake sets very large radii and a count of one.
 * CheckCustom passes only when that member exists and has a last vehicle, and it treats any
 * exception as false. OnInitialActivate spawns at once only if both the flag and the custom check
 * pass. SpawnProcedure then makes the vehicle kinematic, stops it tracking its last position,
 * moves its entity into the garage, and waits for the instantiate callback.
 */
using Pritavex.Character;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Map {
	public class PartyMembersVehicleSpawner : SpawnerBase {
		enum PartyMemberIndex { ONE, TWO, THREE };
		[SerializeField] PartyMemberIndex _partyIndex;

		protected override void Awake() {
			base.Awake();
			_activation = Activation.ON_FIELD_INITIALIZED;
			_homeRadius = 100000f;
			_territoryRadius = 100000f;
			_spawnRadius = 100000f;
			_despawnRadius = 100000f;
			_minNumberOfSpawn = 1;
			_maxNumberOfSpawn = 1;
		}

		public override bool CheckCustom() {
			try {
				if( ( int )_partyIndex < Singleton<GameManager>.Instance.GetPartyMembersCount() ) {
					if( Singleton<GameManager>.Instance.GetPartyMenber( ( int )_partyIndex ).GetLastVehicle() != null ) {
						return true;
					}
				}
			}
			catch( System.Exception ) {
			}

			return false;
		}

		protected override void OnInitialActivate() {
			// Deactivated first, so the spawner stays inactive when either check fails.
			SetActive( false );

			if( CheckFlag() && CheckCustom() ) {
				ForceSpawnNow();
			}
		}

		protected override System.Collections.IEnumerator SpawnProcedure() {
			var entity = Singleton<GameManager>.Instance.GetPartyMenber( ( int )_partyIndex ).GetLastVehicle();
			var done = false;
			Singleton<GameManager>.Instance.InstantiateVehicle( entity, transform.position, transform.rotation, ( obj ) => {
				obj.GetComponent<Rigidbody>().isKinematic = true;
				obj.StopUpdateLastPosition();
				obj.GetEntity().IntoGarage();
				done = true;
			} );

			while( !done ) yield return null;
		}
	}
}
