/*
 * Spawns a single unique human NPC, identified by _pcId, at one of several configured positions
 * once the field initializes. This happens only when no precedence spawner's flag passes and, in
 * survival mode, the character is not at zero HP. OnInitialActivate deactivates the spawner, then
 * forces an immediate spawn when both the flag and CheckCustom pass. SpawnProcedure reuses
 * GameManager's human entity or creates a temporary one. In the instantiation callback it picks a
 * random PositionInfo and moves the NPC there. It then wires talk interaction, a PlayMaker FSM
 * template, an optional script identity and animator parameters, and hands the NPC to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using HutongGames.PlayMaker;
using Pritavex.Core;
using Pritavex.Character;
using Pritavex.Library;

namespace Pritavex.Map
{
	public class NpcUniqueHumanSpawner : SpawnerBase
	{
		/// <summary>
		/// One candidate spawn point: the pose to use, whether to switch off the NavMeshAgent
		/// there, and optional Animator trigger and bool names applied on spawn.
		/// </summary>
		[System.Serializable]
		public class PositionInfo
		{
			[SerializeField]
			private Transform _transform = null;
			[SerializeField]
			private bool _ignoreNavMesh = false;
			[SerializeField]
			private string _triggerOnSpawn = null;
			[SerializeField]
			private string _trueOnSpawn = null;

			public Transform Transform => _transform;
			public bool IgnoreNavMesh => _ignoreNavMesh;
			public string TriggerOnSpawn => _triggerOnSpawn;
			public string TrueOnSpawn => _trueOnSpawn;

			public PositionInfo(Transform spawnerTransform, bool ignoreNavMesh, string triggerOnSpawn, string trueOnSpawn)
			{
				_transform = spawnerTransform;
				_ignoreNavMesh = ignoreNavMesh;
				_triggerOnSpawn = triggerOnSpawn;
				_trueOnSpawn = trueOnSpawn;
			}
		}

		[Header("Spawner define")]
		[SerializeField]
		private string _pcId;
		[SerializeField]
		private string _identityForScript;
		[SerializeField]
		private string _fsmTemplate;
		[SerializeField, UnityEngine.Tooltip("Add this spawner's Transform automatically if empty.")]
		private List<PositionInfo> _positionInfomations = null;
		[SerializeField]
		private NpcUniqueHumanSpawner[] _precedenceSpawners = null;

		private PositionInfo _lastDesiredPositionInfomation = null;
		public PositionInfo LastDesiredPositionInfomation => _lastDesiredPositionInfomation;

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

		protected override IEnumerator Start()
		{
			yield return base.Start();
			// An empty list gets the spawner's own transform, with NavMesh kept on and no animator
			// parameters, so the random pick in SpawnProcedure has an entry.
			if (_positionInfomations.Count == 0)
			{
				_positionInfomations.Add(new PositionInfo(transform, false, "", ""));
			}
		}
		public override bool CheckCustom()
		{
			// In survival mode, a known character with zero HP is not spawned again.
			if (Singleton<GameManager>.Instance.SurvivalModeFlag)
			{
				var humanState = Singleton<GameManager>.Instance.GetHumanEntity(_pcId, false);
				if (humanState != null && humanState.Hp == 0)
				{
					return false;
				}
			}
			// Any precedence spawner whose flag passes blocks this one; an empty array blocks
			// nothing.
			return !_precedenceSpawners.Any(x => x.CheckFlag());
		}

		protected override void OnInitialActivate()
		{
			SetActive(false);
			if (CheckFlag() && CheckCustom())
			{
				ForceSpawnNow();
			}
		}

		protected override IEnumerator SpawnProcedure()
		{
			bool done = false;
			try
			{
				var entity = Singleton<GameManager>.Instance.GetHumanEntity(_pcId, false);
				if (entity == null)
				{
					entity = HumanEntity.Create(_pcId, _pcId, false);
					Singleton<GameManager>.Instance.AddTemporaryHumanEntity(entity);
				}
				AssetUtils.InstantiateHumanCharacterAsset(entity, delegate (HumanBrain brain)
				{
					// positions 配列探す。
					_lastDesiredPositionInfomation = _positionInfomations[Random.Range(0, _positionInfomations.Count)];
					// NavMeshAgentを切る場合は先に切る。
					// 下方で Movement.ResetTransform が呼ばれてからだと切りようがない
					brain.GetComponent<HumanAiInput>().ForceOffNavMeshAgent = (_lastDesiredPositionInfomation.IgnoreNavMesh == true);

					brain.gameObject.name = entity.EntityId + " from:'" + name + "' [" + Time.frameCount + "]";
					// WarpTarget_Npcがないシーンだと時間がかかるので先に移動させておく
					brain.Movement.ResetTransform(_lastDesiredPositionInfomation.Transform.position, _lastDesiredPositionInfomation.Transform.rotation);
					// Unity treats lower avoidance priority values as more important, so other
					// agents tend to steer around this NPC.
					brain.GetComponent<NavMeshAgent>().avoidancePriority = 1;

					brain.SetSpawner(this);
					Register(brain);

					// hack:
					brain.gameObject.AddComponent<Interact.ActionTarget>();
					brain.gameObject.AddComponent<Interact.NewTalkBridge>().Initialize(_pcId, brain.gameObject.GetComponent<Interact.ActionTarget>());

					PlayMakerFSM fsm = brain.gameObject.GetComponent<PlayMakerFSM>();
					// The template loads asynchronously; when it arrives, the FSM is set to its
					// Ready state and left disabled.
					AssetUtils.LoadAsset<FsmTemplate>("EventScript/" + _fsmTemplate, delegate (FsmTemplate x)
					{
						fsm.SetFsmTemplate(x);
						fsm.SetState("Ready");
						fsm.enabled = false;
					});

					brain.gameObject.GetComponent<Battle.BattleEventListener>();

					if (!string.IsNullOrEmpty(_identityForScript))
					{
						brain.GetComponent<IdentifiedObject>().Register(_identityForScript);
					}

					var behavior = brain.GetComponent<HumanBehavior>();
					if (string.IsNullOrEmpty(_lastDesiredPositionInfomation.TriggerOnSpawn) == false)
					{
						behavior.Animator.SetTrigger(_lastDesiredPositionInfomation.TriggerOnSpawn);
					}
					if (string.IsNullOrEmpty(_lastDesiredPositionInfomation.TrueOnSpawn) == false)
					{
						behavior.Animator.SetBool(_lastDesiredPositionInfomation.TrueOnSpawn, true);
					}

					brain.GetComponent<CharacterDitherFade>().Show(0, false, 0);
					Singleton<GameManager>.Instance.PutNpcObject(brain);
					done = true;
				});
			}
			catch (System.Exception)
			{
				// A failure while finding or creating the entity, or while starting instantiation,
				// ends the coroutine instead of leaving it waiting on done.
				done = true;
			}
			while (!done)
			{
				yield return null;
			}
		}

	}
}
