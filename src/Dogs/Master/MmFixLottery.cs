/*
 * Stores fixed-lottery rows. Each row pairs a lottery id with a base item id and a list of mod
 * ids, and MmFixLottery is the MasterData table over them with no logic of its own.
 */
namespace Dogs.Master {
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine.Serialization;
using UnityEngine;

public class MmFixLottery : MasterData<MmFixLottery.Param>
{
    public MmFixLottery()
    : base()
    {
    }

    [Serializable]
    public class Param
    : IMasterDataParam
    {
        [SerializeField]
        private string _fixLotId;
        public string Id { get { return _fixLotId; } }
        public string FixLotId { get { return _fixLotId; } }

        [SerializeField]
        private string _baseItemId;
        public string BaseItemId { get { return _baseItemId; } }

        /// <summary>
        /// The list passed to the constructor is kept by reference, so later changes made through
        /// the caller's list show through ModIdList.
        /// </summary>
        [SerializeField]
        private List<string> _modIdList;
        public IReadOnlyList<string> ModIdList { get { return _modIdList; } }

        /// <summary>
        /// パラメータの初期化.
        /// </summary>
        /// <param name="fixLotId">固定アイテム抽選ID.</param>
        /// <param name="modIdList">Mod抽選IDリスト.</param>
        public Param(string baseitemId
                    ,string fixLotId
                    ,List<string> modIdList)
        {
            // The base item id comes first and the lottery id second; both are strings, so
            // swapping them still compiles.
            _baseItemId = baseitemId;
            _fixLotId = fixLotId;
            _modIdList = modIdList;
        }
    }
}
}
