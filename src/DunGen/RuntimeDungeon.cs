/*
 * Awake hands this component to the DungeonManager on the same object and starts its generation
 * coroutine. When GenerateOnStart is set, Start waits in turn for generation, the game and effects
 * managers, dungeon initialisation and player spawn. It then runs the floor's entry script, fades
 * in and unlocks player control. A static flag tells callers that startup has finished, and
 * OnDestroy clears it.
 */
using DunGen.Graph;
using UnityEngine;
using System.Collections;
using Dogs.Core;
using Dogs.Map;
using Garvaren.Core;
using Garvaren.ScriptEngine;

namespace DunGen
{
	[AddComponentMenu("DunGen/Runtime Dungeon")]
	public class RuntimeDungeon : MonoBehaviour
	{
		public DungeonGenerator Generator = new DungeonGenerator();
		public GameObject Root;
		public bool GenerateOnStart = true;
		private bool m_ready = false;
		private static bool s_isDungeonStarted = false;

		public bool IsReady()
		{
			return m_ready;
		}

		public static bool IsDungeonStarted()
		{
			return s_isDungeonStarted;
		}

		private void Awake()
		{
			// The GetComponent result is used directly, so a DungeonManager must be on this same
			// GameObject.
			Dogs.Map.DungeonManager dungeonManager = gameObject.GetComponent<Dogs.Map.DungeonManager>();
			dungeonManager.SetDungeonRuntime(this);
			StartCoroutine(dungeonManager.GenerateDungeon());
		}

		protected virtual IEnumerator Start()
		{
			while (!Dogs.Map.DungeonManager.IsFinishDungeonGenerate())
			{
				yield return null;
			}

			yield return new WaitUntil(()=>GameManager.IsReady());
			yield return new WaitUntil(()=>Garvaren.Fx.FxManager.Instance != null);

			if (GenerateOnStart)
			{
				GameManager.LockPlayerControl();
				while (Generator.IsGenerating)
				{
					yield return null;
				}

				StartCoroutine(DungeonManager.InitDungeon());
				while (!Dogs.Map.DungeonManager.IsFinishDungeonInitialize())
				{
					yield return null;
				}

				yield return new WaitUntil(()=>PlayerSpawner.Instance.IsSpawned());
				var pc = GameManager.GetPlayerGameObject(0).GetComponent<Dogs.Character.DogBrain>();
				yield return new WaitUntil(() => pc.IsReady());
				// The ready flag is set once the player is spawned and ready, before navmesh
				// snapping and the entry script.
				m_ready = true;
				
				if (pc != null)
				{
					var pos = pc.transform.position;
					var mAgent = pc.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
					// Moves the player to the nearest navmesh point within 5 units that matches
					// the agent's area mask; if no point is found, the position stays unchanged.
					if (UnityEngine.AI.NavMesh.SamplePosition(pos, out var hit, 5f, mAgent.areaMask))
						pc.transform.position = hit.position;
					yield return null;
				}		
				
				bool finishedScript = false;
				int resultScript = 0;
				var floor = DungeonManager.GetFloorData();

				DungeonManager.SetMapInEventPlay(true);
				if (floor == null)
				{
					finishedScript = true;
				}
				else if (!string.IsNullOrEmpty(floor.MapInScript))
				{
					EventScriptEngine.Call(floor.MapInScript, (returnCode) =>
					{
						resultScript = returnCode;
						finishedScript = true;
					});
				}
				else
				{
					finishedScript = true;
				}

				yield return new WaitUntil(() => finishedScript);
				DungeonManager.SetMapInEventPlay(false);

				// A zero result, which is also used when there is no floor data or no script,
				// leads to the one-second fade-in; any other return code skips it.
				if (resultScript == 0)
				{
					yield return null;
                    SceneFadeManager.FadeIn(1.0f);
                    yield return new WaitWhile(() => SceneFadeManager.IsFading());
                }

				yield return null;
				DungeonManager.SetDungeonFloorTitle();
				s_isDungeonStarted = true;
				GameManager.UnlockPlayerControl();
			}
		}

		private void OnDestroy()
		{
			s_isDungeonStarted = false;
		}

		public void Generate()
		{
			// Root replaces the generator's root only when it is assigned, and a generation
			// already in progress is not started again.
			if (Root != null)
				Generator.Root = Root;

			if (!Generator.IsGenerating)
				Generator.Generate();
		}
	}
}
