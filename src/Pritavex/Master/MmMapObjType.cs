/*
 * Defines the map object type master rows. Each Param holds a type id, an icon asset name, draw
 * and enable flag names, a rate and three yes/no settings. The yes/no settings are read from the
 * first character of text columns.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmMapObjType : MasterData<MmMapObjType.Param>
    {
        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public new class Param : IMasterDataParam
        {
            #region Copy from T_MapObjType.cs
            [SerializeField]
            private string _objTypeId;
            [SerializeField]
            private string _IconAsset;
            [SerializeField]
            private string _DrawFlag;
            [SerializeField]
            private string _EnableFlag;
            [SerializeField]
            private bool _Repop;
            [SerializeField]
            private bool _Metal;
            /// <summary>
            /// Stored as given, with no range check.
            /// </summary>
            [SerializeField]
            private int _Rate;
            [SerializeField]
            private bool _dontReplenishOnGameCompleted;

            public string Id { get { return _objTypeId; } }

            public string objTypeId { get { return _objTypeId; } }
            public string IconAsset { get { return _IconAsset; } }
            public string DrawFlag { get { return _DrawFlag; } }
            public string EnableFlag { get { return _EnableFlag; } }
            public bool Repop { get { return _Repop; } }
            public bool Metal { get { return _Metal; } }
            public int Rate { get { return _Rate; } }
            public bool DontReplenishOnGameCompleted { get { return _dontReplenishOnGameCompleted; } }
            #endregion
            public Param(string objTypeId, string IconAsset, string DrawFlag, string EnableFlag, string Repop, string Metal, int Rate, string dontReplenishOnGameCompleted)
            {
                #region Copy from T_MapObjType.cs
                _objTypeId = objTypeId;
                _IconAsset = IconAsset;
                _DrawFlag = DrawFlag;
                _EnableFlag = EnableFlag;
                // Only a first character of "1" gives true, and "0" or any other digit gives
                // false. A non-digit throws FormatException, and an empty or null string also
                // throws. Metal on the next line follows the same rule.
                _Repop = (int.Parse(Repop.Substring(0, 1)) == 1 ? true : false);
                _Metal = (int.Parse(Metal.Substring(0, 1)) == 1 ? true : false);
                _Rate = Rate;

                // Same first-digit rule as Repop: "1" gives true and every other digit gives
                // false.
                _dontReplenishOnGameCompleted = (int.Parse(dontReplenishOnGameCompleted.Substring(0, 1)) == 1); 
                #endregion

            }
        }
        #endregion
    }
}
