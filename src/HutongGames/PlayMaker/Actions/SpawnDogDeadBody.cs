/*
 * Spawns an item for the chosen dog type at a named scene object. Spawn maps the DogType to an
 * item id, builds an ItemEntity from it and passes it with a position to the dungeon manager's
 * item generator. It then finishes, all before the coroutine's first yield.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Dogs.Map;
using UnityEngine;
using Dogs.Item;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("宝箱をスポーンする")]
    public class SpawnDogDeadBody : FsmStateAction
    {
		public enum DogType
		{
			Doberman,
			BullDog,
		}
		
        [RequiredFieldAttribute]
        public string _spawnPointName = "SpawnerDogDeadBody";

        [RequiredFieldAttribute]
        public DogType _dogType = DogType.Doberman;

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Reset ()
        {
        }
        
        /// <summary>
        /// 処理開始.
        /// </summary>
        public override void OnEnter()
        {
            StartCoroutine(Spawn());
        }

		private IEnumerator Spawn()
		{
			var fxName = "";
			// Each DogType value maps to one fixed item id; any other value leaves the id empty,
			// and then no item is spawned.
			if( _dogType == DogType.Doberman)
			{
				fxName = "DOID_EXTEND_ITEM_001";
			}
			else if(_dogType == DogType.BullDog)
			{
				fxName = "DOID_EXTEND_ITEM_002";
			}

			if(fxName != "")
			{
	            ItemEntity item = new ItemEntity(fxName);
	            Vector3 pos = new Vector3(0.0f,0.0f,0.0f);
	            // If no object with this name is found, the item is generated at the world origin.
	            GameObject spawnPoint = GameObject.Find(_spawnPointName);
	            if(spawnPoint != null)
	            {
	                pos = new Vector3( spawnPoint.transform.position.x, spawnPoint.transform.position.y, spawnPoint.transform.position.z);
	            }
	            // アイテムの生成.
	            Dogs.Map.DungeonManager.ItemGenerate(pos,item);
			}

			// 完了判定.
			Finish();
            yield return null;
        }
    }
}
