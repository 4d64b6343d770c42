/*
 * Describes dungeons as a Param holding an id, a floor count and an array of FloorData. Each
 * FloorData carries one floor's settings: flow and background ids, a script, enemy, treasure-box
 * and trap group ids with their counts, an event item and count, boss ids, a random seed, and a
 * BGM id. The constructors only store their arguments, and the arrays are kept and returned by
 * reference rather than copied.
 */
using System;
using UnityEngine;
using Garvaren.Master;

namespace Dogs.Master {
	public class MmDungeon : MasterData<MmDungeon.Param> {

		#region サブクラス
		/// <summary>
		/// Per-floor settings. Each count is stored next to its group id, and neither is checked
		/// here.
		/// </summary>
		[Serializable]
		public class FloorData {
			[SerializeField] private int m_roomNum;
			[SerializeField] private string m_floorDungeonFlowId;
			[SerializeField] private string m_floorBgId;
			[SerializeField] private string m_mapInScript;
			[SerializeField] private string m_enemyGroupId;
			[SerializeField] private int m_enemyCount;
			[SerializeField] private string m_treasureBoxGroupId;
			[SerializeField] private int m_treasureBoxCount;
			[SerializeField] private string m_trapGroupId;
			[SerializeField] private int m_trapCount;
			[SerializeField] private string m_eventItemId;
			[SerializeField] private int m_eventItemCount;
			/// <summary>
			/// Boss ids are stored as the array passed in, which may be null or empty.
			/// </summary>
			[SerializeField] private string[] m_bossesId;
			/// <summary>
			/// A fixed seed kept per floor, stored exactly as supplied.
			/// </summary>
			[SerializeField] private int m_randomSeed;
			[SerializeField] private string m_bgmId;

			/// <summary>
			/// Returns m_roomNum, which the constructor fills from its roomNum argument.
			/// </summary>
			public int FloorNum {
				get { return this.m_roomNum; }
			}
			
			/// <summary>
			/// Filled from the constructor argument floorThemeId.
			/// </summary>
			public string FloorDungeonFlowId {
				get { return this.m_floorDungeonFlowId; }
			}

			public string FloorBgId {
				get { return this.m_floorBgId; }
			}

			public string MapInScript {
				get { return this.m_mapInScript; }
			}
			
			public string EnemyGroupId {
				get { return this.m_enemyGroupId; }
			}

			public int EnemyCount {
				get { return this.m_enemyCount; }
			}
			
			public string TreasureBoxGroupId {
				get { return this.m_treasureBoxGroupId; }
			}

			public int TreasureBoxCount {
				get { return this.m_treasureBoxCount; }
			}

			public string TrapGroupId {
				get { return this.m_trapGroupId; }
			}
			
			public int TrapCount {
				get { return this.m_trapCount; }
			}

			public string EventItemId {
				get { return this.m_eventItemId; }
			}

			public int EventItemCount {
				get { return this.m_eventItemCount; }
			}

			/// <summary>
			/// Returns the stored array itself, so writes by a caller change this floor's data.
			/// </summary>
			public string[] BossesId {
				get { return this.m_bossesId; }
			}

			public int RandomSeed {
				get { return this.m_randomSeed; }
			}

			public string BgmId {
				get { return this.m_bgmId; }
			}

			public FloorData (int roomNum,
				              string floorThemeId,
				              string floorBgId,
				              string mapInScript,
				              string enemyGropuId,
				              int enemyCount,
				              string treasureBoxGroupId,
				              int treasureBoxCount,
				              string trapGroupId,
				              int trapCount,
				              string eventItemId,
				              int eventItemCount,
				              string[] bossesId,
				              int randomSeed,
				              string bgmId
			) {
				this.m_roomNum = roomNum;
				// The floorThemeId argument is what FloorDungeonFlowId returns.
				this.m_floorDungeonFlowId = floorThemeId;
				this.m_floorBgId = floorBgId;
				this.m_mapInScript = mapInScript;
				// Filled from the enemyGropuId argument.
				this.m_enemyGroupId = enemyGropuId;
				this.m_enemyCount = enemyCount;
				this.m_treasureBoxGroupId = treasureBoxGroupId;
				this.m_treasureBoxCount = treasureBoxCount;
				this.m_trapGroupId = trapGroupId;
				this.m_trapCount = trapCount;
				this.m_eventItemId = eventItemId;
				this.m_eventItemCount = eventItemCount;
				this.m_bossesId = bossesId;
				this.m_randomSeed = randomSeed;
				this.m_bgmId = bgmId;
			}
		}

		[Serializable]
		public class Param : IMasterDataParam {
			
			[SerializeField] private string m_dungeonId;
			/// <summary>
			/// Kept separately from m_floorsData.Length, and the constructor does not compare the
			/// two values.
			/// </summary>
			[SerializeField] private int m_floorNum;
			[SerializeField] private FloorData[] m_floorsData;
			
			// IMasterDataParam.
			public string Id {
				get { return this.m_dungeonId; }
			}
			
			public string DungeonId {
				get { return this.m_dungeonId; }
			}
			
			public int FloorNum {
				get { return this.m_floorNum; }
			}

			/// <summary>
			/// Returns the array given to the constructor, not a copy.
			/// </summary>
			public FloorData[] FloorsData {
				get { return this.m_floorsData; }
			}
			
			/// <summary>
			/// Stores the id, the floor count and the array reference as passed.
			/// </summary>
			public Param (string dungeonId,
			               int floorNum,
			               FloorData[] floorsData
			) {
				this.m_dungeonId = dungeonId;
				this.m_floorNum = floorNum;
				this.m_floorsData = floorsData;
			}
		}

		#endregion // サブクラス
	}
}
