/*
 * Holds a level table: each row gives a level and the experience that level needs under each
 * growth curve, and GetLevel turns an experience total into a level for one curve. GetLevel walks
 * the rows in order, so they must rise by one level per row with rising requirements.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Garvaren.Master;

namespace  Dogs.Master {
	[Serializable]
	public class MmLevel : MasterData<MmLevel.Param>
	{
		[Serializable]
		public class Param : IMasterDataParam  {
			public string Id
			{
				get
				{
					return _level.ToString();
				}
			}

			[SerializeField]	int _level;
			public int Level
			{
				get { return _level; }
			}

			/// <summary>
			/// One slot per LevelType member, indexed by the enum's integer, so the length follows
			/// the enum's member count (five here).
			/// </summary>
			[SerializeField]	int[] _requiredExp = new int[Enum.GetValues(typeof(LevelType)).Length];
			public IReadOnlyList<int> RequiredExp
			{
				get { return _requiredExp; }
			}

			public Param(int level, int expNormal, int expFast, int expSlow, int expPrecocity, int expLate)
			{
				_level = level;
				_requiredExp[(int)LevelType.NORMAL] = expNormal;
				_requiredExp[(int)LevelType.FAST] = expFast;
				_requiredExp[(int)LevelType.SLOW] = expSlow;
				_requiredExp[(int)LevelType.PRECOCITY] = expPrecocity;
				_requiredExp[(int)LevelType.GREAT_TALENTS_MATURE_LATE] = expLate;
			}
		}

		[Serializable] // "[SerializeField]"がないフィールドをインスペクタ上に表示するのに必要 
		public enum LevelType
		{
			NORMAL = 0,						// 通常
			FAST = 1,							// 早熟（MMIVの天才、晩成）
			SLOW = 2,							// 晩成（MMIVの秀才、遅咲き）
			PRECOCITY = 3,					// 弩熟（MMIVの不作、五月病）
			GREAT_TALENTS_MATURE_LATE =4,	// 天才晩成（MMIVでは存在しない）
		}

		/// <summary>
		/// テーブルを検索してレベルを出力
		/// </summary>
		/// <param name="levelType"></param>
		/// <param name="exp"></param>
		/// <returns></returns>
		public int GetLevel(LevelType levelType, int exp)
		{
			// Example: rows are level 1 at 0, level 2 at 100 and level 3 at 250. Exp 120 first
			// falls below 250, giving 3 - 1 = 2. Exp 300 passes every row and falls back to 3.
			for(int i=0; i<List.Count; i++)
			{
				if(exp < List[i].RequiredExp[(int) levelType])
				{
					return  List[i].Level -1 ; 
				}
			}

			// フォールバック　最後のパラメータのレベルを返す
			return List[List.Count - 1].Level;
		}


	}
}
