/*
 * Spawns the player characters once master data, GameManager and dungeon generation are ready. The
 * spawn point is the up stairs when the player came down, the down stairs when the player came up,
 * and otherwise this object. For each index below DungeonManager.GetPlayerCount, it loads the
 * character model, places it, adds markers in two-player games, links the character entity to its
 * brain, adds a minimap marker and sets the controller id. IsSpawned turns true after the loop
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using DunGen;
using Garvaren.Fx;
using Garvaren.Core;
using Garvaren.UI;
using Garvaren.Library;
using Dogs.Core;
using Dogs.Character;
using Dogs.Master;
using Dogs.UI;

namespace Dogs.Map
{
	public class PlayerSpawner : MonoBehaviour
	{
		private bool m_spawned = false;
		IEnumerator Start ()
		{
			yield return new UnityEngine.WaitUntil (()=> { return MasterManagerBase.IsLoaded (); });
			yield return new UnityEngine.WaitUntil (()=> { return GameManager.IsReady (); });
			
			// Finds the DungeonManager by tag, then waits until its generation is complete.
			var obj = GameObject.FindGameObjectWithTag (Const.TAG_DUNGEON_MANAGER);
			var manager = obj.GetComponent<DungeonManager>();
			yield return new UnityEngine.WaitUntil(()=>
			{
				return manager.IsGenerationCompleted();
			});
			// Waits one more frame before looking up the stairs.
			yield return null;

			// 前フロア位置参照.
			var cameFrom = DungeonManager.GetCameFrom();
			GameObject goal = null;
			// Any other CameFrom value leaves goal null, so this spawner's own transform is used.
			switch (cameFrom)
			{
				case DungeonManager.CameFrom.CAME_DOWN:
					goal = GameObject.FindGameObjectWithTag(Const.TAG_UP_STAIRS);
					break;
				case DungeonManager.CameFrom.CAME_UP:
					goal = GameObject.FindGameObjectWithTag(Const.TAG_DOWN_STAIRS);
					break;
			}
			CamCon.SetTarget (goal != null ? goal.transform : transform);
			var pos = (goal != null) ? goal.transform.position : transform.position;
			var listCharacterEntity = GameManager.GetAllCharacterEntities ();
    		int playerCount = DungeonManager.GetPlayerCount();
			int counter=0;
			while(counter < playerCount)
			{
				CharacterEntity entity;
				// An index beyond the number of character entities spawns nothing, but the counter
				// still advances up to playerCount.
				if(counter < listCharacterEntity.Count)
				{				
					entity = GameManager.GetActivePc ();
					// Index 0 takes the active PC and every later index takes the sub PC; a null
					// entity stops the loop, and m_spawned is still set afterwards.
					if (counter == 0)
					{
						entity = GameManager.GetActivePc ();
					} else
					{
						entity = GameManager.GetSubPc ();
					}
					if (entity == null) { break; }
					var param = MasterManager.Characters.Find (entity.CharacterId);
					var mmModel = MasterManager.CharaModels.Find(param.CharaModelId);
					GameObject player = null;
					AssetUtils.Instantiate (mmModel.AssetName, pos, (GameObject instantiated) =>
					{
						player = instantiated;
					});
					// The asset loads through a callback, so the coroutine waits until it has
					// assigned the instance.
					yield return new UnityEngine.WaitUntil (()=> { return player != null; });
					// Each index shifts x by -1.5: player 0 stands at pos, player 1 at pos.x -
					// 1.5.
					var poss = new Vector3(pos.x + (-1.5f * counter), pos.y, pos.z);
					player.name = mmModel.AssetName;
					player.transform.position = poss;
					player.transform.rotation = transform.rotation;
					if (counter != 0)
					{
						// Every player after the first is scaled to 0.8.
						player.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
					}

					// 2P時マーカー表示.
					if(playerCount == 2)
					{
						// Order matters: index 0 is the 1P marker, index 1 the 2P marker and index
						// 2 the charge effect; all three are loaded and awaited for each player.
						List<string> tmpSystemFxNames = new List<string>();
						tmpSystemFxNames.Clear();
						tmpSystemFxNames.Add("FX_SYSTEM_1P_MARKER");
						tmpSystemFxNames.Add("FX_SYSTEM_2P_MARKER");
						tmpSystemFxNames.Add("FX_SYSTEM_2P_CHARGE");

						List<string> listAssetName = new List<string>();
						listAssetName.Clear();
						foreach (var systemFxName in tmpSystemFxNames)
						{
							var systemFxParam = MasterManager.SystemFx.Find(systemFxName);
							var fxParam       = MasterManager.Fx.Find(systemFxParam.FxId);
							FxManager.Instance.Load(systemFxParam.FxId);
							yield return new UnityEngine.WaitUntil(() => FxManager.Instance.IsReady(systemFxParam.FxId));
							listAssetName.Add (fxParam.FxRecords[0].AssetName);
						}

						GameObject effect = null;
						// The counter picks that player's marker: 0 gives the 1P marker and 1
						// gives the 2P marker.
						effect = GameObject.Instantiate(FxManager.Instance.GetPrefab (listAssetName[counter]));
						if (effect != null)
						{
							effect.transform.parent = player.transform;
							effect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
						}

						// The second player also gets the charge effect, which is handed to its
						// DogBrain and starts hidden.
						if(counter == 1)
						{
							GameObject effect2 = null;
							effect2 = GameObject.Instantiate(FxManager.Instance.GetPrefab (listAssetName[2]));
							effect2.transform.parent = player.transform;
							effect2.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
							player.GetComponent<DogBrain>().SetChargeEffect(effect2);
							effect2.SetActive(false);
						}
					}
					// The camera ends up following the last player spawned.
					CamCon.SetTarget(player.transform);
					var brain = player.GetComponent<DogBrain> ();
					entity.Brain = brain;
					MiniMapController.AddPlayerMarker(player);
					// The controller id equals the spawn index, so the first player is 0.
					player.GetComponent<UserInput>().playerControllerId = counter;
				}	
				counter++;
			}
			m_spawned = true;
		}

		public static PlayerSpawner Instance
		{
			get
			{
				// Searches the scene on every access; with several spawners the first one found is
				// returned, with none the result is null.
				var instances = FindObjectsOfType<PlayerSpawner>();
				if (instances.Length == 1)
				{
					return instances[0];
				}
				if (instances.Length > 1)
				{
					var instance = instances[0];
					return instance;
				}
				return null;
			}
		}

		public bool IsSpawned ()
		{
			return m_spawned;
		}
	} // end class
} // end namespace
