/*
 * Defines the map object master rows. Each Param gives an object id, a MapObjType read from the
 * first digit of its type column, a first drop entry, five more drop entries gathered into one
 * array, and a flag name.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmMapObj : MasterData<MmMapObj.Param>
    {
        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public enum MapObjType
        {
            /// <summary>
            /// Nine values, 0 to 8, so the single-digit parse in the constructor can reach each
            /// one; the _DONT_CLEAR variants follow the four base kinds in the same order.
            /// </summary>
            None = 0,   // 出現しない
            Treasure,
            PopPoint,
            Reserves,
            Nephtech,
            Treasure_DONT_CLEAR,
            PopPoint_DONT_CLEAR,
            Reserves_DONT_CLEAR,
            Nephtech_DONT_CLEAR
        }

        [Serializable]
        public new class Param : IMasterDataParam
        {
            #region Copy from T_MapObj.cs
            [SerializeField]
            private string _objId;
            [SerializeField]
            private MapObjType _objType;
            [SerializeField]
            private string _dropFirst;
            [SerializeField]
            private string[] _dropDif;
            [SerializeField]
            private string _flagName;

            public string Id { get { return _objId; } }

            public string objId { get { return _objId; } }
            public MapObjType objType { get { return _objType; } }
            public string dropFirst { get { return _dropFirst; } }
            /// <summary>
            /// Returns the array itself, so writes through it change the master row.
            /// </summary>
            public string[] dropDif { get { return _dropDif; } }
            public string flagName { get { return _flagName; } }
            #endregion
            public Param(string objId, string objType, string dropFirst, string dropDif_1, string dropDif_2, string dropDif_3, string dropDif_4, string dropDif_5, string flagName)
            {
                #region Copy from T_MapObj.cs

                _objId = objId;
                // Example: a type column starting with "5" gives Treasure_DONT_CLEAR; an empty or
                // null column throws.
                _objType = (MapObjType)int.Parse(objType.Substring(0, 1));
                _dropFirst = dropFirst;
                // Always five slots, filled in argument order, with null or empty arguments stored
                // as they are.
                _dropDif = new string[5];
                _dropDif[0] = dropDif_1;
                _dropDif[1] = dropDif_2;
                _dropDif[2] = dropDif_3;
                _dropDif[3] = dropDif_4;
                _dropDif[4] = dropDif_5;
                _flagName = flagName;

                #endregion

            }
        }
        #endregion
    }
}
