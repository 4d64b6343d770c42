/*
 * Maps experience totals to levels. Each Param row holds a level and the experience that level
 * requires under each of the five LevelType growth curves, and GetLevel scans the rows to find the
 * level a total has reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
    [Serializable]
    public class MmLevel : MasterData<MmLevel.Param>
    {
        /// <summary>
        /// Assumes rows are ordered by ascending level and requirement. Example: with thresholds 0,
        /// 100 and 250 for levels 1 to 3, exp 150 first falls below 250 and returns 2.
        /// </summary>
        public int GetLevel(LevelType levelType, int exp)
        {
            for(int i=0; i<this.List.Count; ++i)
            {
                if (exp < this.List[i].RequiredExp[(int)levelType])
                {
                    return this.List[i].Level - 1;
                }
            }
            // Reached when exp meets every requirement, for example 300 in the case above gives 3;
            // an empty List makes this index -1 and fails.
            return this.List[this.List.Count - 1].Level;
        }        

        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public new class Param : IMasterDataParam
        {
            #region Copy from S_Level.cs
            [SerializeField]
            private int _level = 0;
            [SerializeField]
            private int[] _requiredExp = new int[Enum.GetValues(typeof(LevelType)).Length];

            public string Id { get { return _level.ToString(); } }

            public int Level { get { return _level; } }
            public IReadOnlyList<int> RequiredExp { get { return _requiredExp; } }
            #endregion
            public Param(int level, int expNormal, int expFast, int expSlow, int expPrecocity, int expLate)
            {
                #region Copy from S_Level.cs
                _level = level;

                _requiredExp[(int)LevelType.NORMAL] = expNormal;
                _requiredExp[(int)LevelType.FAST] = expFast;
                _requiredExp[(int)LevelType.SLOW] = expSlow;
                _requiredExp[(int)LevelType.PRECOCITY] = expPrecocity;
                _requiredExp[(int)LevelType.GREAT_TALENTS_MATURE_LATE] = expLate;
                #endregion
            }
        }

        [Serializable]
        public enum LevelType
        {
            NORMAL = 0,
            FAST,
            SLOW,
            PRECOCITY,
            GREAT_TALENTS_MATURE_LATE,
        }
        #endregion
    }
}
