/*
 * Rank-up tables: each row pairs a TableType with an ordered list of mod ids, where the next index
 * is the next rank. GetNextRankMod and IsModRankMax search every row for a mod id, and
 * GetModRankUpTable finds the list for a table type.
 */
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmModRankUpTable : MasterData<MmModRankUpTable.Param>
	{
		public enum TableType {
			NONE,
			DAMAGE_UP_RATIO,				// 	02.FireDamageUp
			BULLETCAPACITY_UP_CANNON_SE,	// 	08.FireRateDownCannonSE
			BULLETCAPACITY_UP_MACHINEGUN,	// 	09.FireColorDownMachineGun
			RELOADTIME_UP_RATIO,			// 	10.ReloadSpeedUp
			FIREINTERVAL_UP_RATIO,			// 	11.RefireHITSpeedUp
			FIRERANGE_UP_RATIO,				// 	19.ShotRangeUp
			HP_UP,							// 	20.HealthUp
			SPEED_UP,						// 	21.SpeedUp
			DAMAGE_REDUCTION,				// 	22.DamageDecrease
			HP_REGEN,						// 	23.HealingHITRecovery
			QUICK_DODGE,					// 	24.RearSpecialAction
			CURE_UP,						// 	25.CureUop
			AOE_BURNING_S,					//	26.DamageDotFrontS
			AOE_BURNING_M,					//	27.DamageDotFrontM
			AOE_BURNING_L,					// 	28.DamageDotFrontL
			AOE_FROZEN_S,					// 	29.DamageFreezeFrontS
			AOE_FROZEN_M,					// 	30.DamageFreezeFrontM
			AOE_FROZEN_L,					// 	31.DamageFreezeFrontL
			AOE_SLOW_S,						// 	32.DamageSlowFrontS
			AOE_SLOW_M,						// 	33.DamageSlowFrontM
			AOE_SLOW_L,						// 	34.DamageSlowFrontL
		}
		
		/// <summary>
		/// Returns the id after the first match that is not last in its list. With [A1, A2, A3], A2
		/// gives A3, while A3 keeps searching later tables and gives null if none has a successor.
		/// </summary>
		public string GetNextRankMod(string modId)
		{
			if(string.IsNullOrEmpty(modId))	{
				return null;
			}
			foreach(var table in List)
			{
				for (int i = 0; i < table.ModIdList.Count; i++ )
				{
					if (table.ModIdList[i] == modId && i + 1 < table.ModIdList.Count)
					{
						return table.ModIdList[i+1];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// True when the id sits last in any table or appears in none, null included. False only
		/// when every match has a successor.
		/// </summary>
		public bool IsModRankMax(string modId)
		{
			var found = false;
			foreach(var table in List)
			{
				for (int i = 0; i < table.ModIdList.Count; i++ )
				{
					if (table.ModIdList[i] == modId)
					{
						found = true;
						if (i == table.ModIdList.Count - 1)
						{
							return true;
						}
					}
				}
			}

			if (!found)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns the stored list of the first matching row itself, not a copy, or null when no
		/// row has that type.
		/// </summary>
		public List<string> GetModRankUpTable(TableType tableType)
		{
			foreach(var table in List)
			{
				if (table.TableType == tableType)
				{
					return table.ModIdList;
				}
			}
			return null;
		}
		
		
		
		[Serializable]
		public class Param : IMasterDataParam {
			public string Id
			{
				get
				{
					return m_tableId;
				}
			}

			[SerializeField]	string m_tableId;
			[SerializeField]	TableType m_tableType;
			[SerializeField]	List<string> m_modIdList;

			public string TableId
			{
				get { return m_tableId; }
			}
			public TableType TableType
			{
				get { return m_tableType; }
			}
			public List<string> ModIdList
			{
				get { return m_modIdList; }
			}
			
			public Param(string tableId, TableType tableType, List<string> modIdList) {
				m_tableId = tableId;
				m_tableType = tableType;
				m_modIdList = modIdList;
			}
		}
	}
}
