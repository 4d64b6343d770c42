/*
 * Spawns one event enemy from a configured group when the field has finished initializing. Awake
 * forces the activation mode before the base class runs. SpawnMonsters draws an enemy ID with
 * LotMonster and creates its entity. It then instantiates the asset asynchronously, and the
 * callback places, configures and registers the new brain. The coroutine polls a shared done flag
 * each frame, so the spawner's work counts as finished only after the callback or a creation error
 * has set it.
 */
using System;
using System.Collections;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pritavex.Map
{
	public class EventEnemySpawner : MonsterSpawner
	{
		/// <summary>
		/// Group ID passed to LotMonster and reported by GetSpawnSetID. FormerlySerializedAs lets
		/// data serialized under _enemyId load into this field.
		/// </summary>
		[Header("Spawner define")]
		[FormerlySerializedAs("_enemyId")]
		[SerializeField]
		private string _groupId;

		/// <summary>
		/// When non-empty, the spawned enemy's IdentifiedObject is registered under this string.
		/// </summary>
		[SerializeField]
		private string _identityForScript;

		/// <summary>
		/// Appended to "EventScript/" to form the path of the FsmTemplate asset loaded for the
		/// spawned enemy.
		/// </summary>
		[SerializeField]
		private string _fsmTemplate;

		[SerializeField]
		private bool _closeEyesOnSpawn;

		protected override void Awake()
		{
			// Overrides any serialized activation value before base.Awake runs.
			_activation = SpawnerBase.Activation.ON_FIELD_INITIALIZED;
			base.Awake();
		}

		protected override IEnumerator Start()
		{
			yield return base.Start();
		}

		public override bool CheckCustom()
		{
			return true;
		}

		protected override IEnumerator SpawnMonsters()
		{
			string text;
			// An empty candidate set raises NoCandiateException; it is treated like an empty
			// result, so nothing is spawned and the coroutine ends at once.
			try
			{
				text = LotMonster(_groupId);
			}
			catch (MonsterSpawner.NoCandiateException)
			{
				text = null;
			}
			if (!string.IsNullOrEmpty(text))
			{
				// Set either by the instantiation callback or by the ArgumentException handler;
				// the loop below keeps the coroutine running until one of them does.
				bool done = false;
				try
				{
					EnemyEntity entity = EnemyEntity.Create(MakeEntityId(text), text);
					AssetUtils.InstantiateEnemyAsset(entity, this, Important, delegate(EnemyBrain brain)
					{
						brain.gameObject.name = entity.EntityId;
						brain.Movement.ResetTransform(base.transform.position, base.transform.rotation);
						brain.GetComponentInChildren<EnemyFxController>().PreloadEffects();
						brain.GetComponent<EnemyAiController>().CloseEyes = _closeEyesOnSpawn;
						brain.SetSpawner(this);
						PlayMakerFSM fsm = brain.gameObject.GetComponent<PlayMakerFSM>();
						// The template loads asynchronously. If the brain has no PlayMakerFSM, the
						// loaded template is discarded. Otherwise the FSM is put into "Ready" and
						// left disabled until something else enables it.
						AssetUtils.LoadAsset<FsmTemplate>("EventScript/" + _fsmTemplate, delegate(FsmTemplate x)
						{
							if (fsm != null)
							{
								fsm.SetFsmTemplate(x);
								fsm.SetState("Ready");
								fsm.enabled = false;
							}
						});
						brain.gameObject.GetComponent<BattleEventListener>();
						if (!string.IsNullOrEmpty(_identityForScript))
						{
							brain.GetComponent<IdentifiedObject>().Register(_identityForScript);
						}
						// done is set only after Instantiated, so anything waiting on this
						// coroutine resumes after the spawner has been notified.
						Instantiated(brain, base.transform.position);
						done = true;
					});
				}
				catch (ArgumentException)
				{
					// A failure in entity creation or asset instantiation still ends the wait,
					// leaving no enemy spawned.
					done = true;
				}
				while (!done)
				{
					yield return null;
				}
			}
		}

		public override string GetSpawnSetID()
		{
			return _groupId;
		}
	}
}
