/*
 * Places one vehicle entity, identified by _entityId, when the field initializes, with all radii
 * set to 100000 and exactly one spawn. SpawnProcedure first asks GameManager for the entity with
 * the flag true and stops if that succeeds. Otherwise it fetches the entity with the flag false,
 * or creates it from _chassisId. It then stamps the current scene, spawner pose and dirt on the
 * entity and waits until GameManager's instantiation callback has shown the vehicle.
 */
using System.Collections;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Character;

namespace Pritavex.Map
{
	public class NotAssociatedVehicleSpawner : SpawnerBase
	{
		[SerializeField]
		private string _chassisId = null;
		[SerializeField]
		private string _entityId = null;

		[SerializeField]
		private float _dirt = 30000;
		[SerializeField]
		private bool _spawnByScriptAction = false;

		protected override void Awake()
		{
			base.Awake();
			_activation = Activation.ON_FIELD_INITIALIZED;
			_homeRadius = 100000.0f;
			_territoryRadius = 100000.0f;
			_spawnRadius = 100000.0f;
			_despawnRadius = 100000.0f;
			_minNumberOfSpawn = 1;
			_maxNumberOfSpawn = 1;
		}

		protected override IEnumerator SpawnProcedure()
		{
			bool done = false;
			try
			{
				Singleton<GameManager>.Instance.GetVehicleEntity(_entityId, true);
				done = true;
			}
			catch (System.ArgumentException)
			{
				VehicleEntity entity;
				try
				{
					entity = Singleton<GameManager>.Instance.GetVehicleEntity(_entityId, false);
				}
				catch (System.ArgumentException)
				{
					entity = VehicleEntity.Create(_entityId, _chassisId, false);
				}
				
				entity.LastSceneName = Singleton<MapJumpManager>.Instance.CurrentSceneName;
				entity.LastPosition = transform.position;
				entity.LastRotation = transform.rotation.eulerAngles;
				entity.AddDirt(_dirt);

				Singleton<GameManager>.Instance.InstantiateVehicle(entity, delegate (VehicleBrain vehicleBrain)
				{
					vehicleBrain.GetComponent<CharacterDitherFade>().Show(0, false, 0);
					done = true;
				});
			}
			while (!done)
			{
				yield return null;
			}
		}

		public override bool CheckCustom()
		{
			return true;
		}
	}

}
