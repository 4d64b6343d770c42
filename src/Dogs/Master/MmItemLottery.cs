/*
 * Stores item-lottery rows. Each row links a lottery id to a base-item lottery id and a list of
 * mod lottery ids, and MmItemLottery is the MasterData table over them with no logic of its own.
 */
namespace Dogs.Master {
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine.Serialization;
using UnityEngine;

public class MmItemLottery : MasterData<MmItemLottery.Param>
{
    public MmItemLottery()
    : base()
    {
    }

    [Serializable]
    public class Param
    : IMasterDataParam
    {
        [SerializeField]
        private string _itemLotId;
        public string Id { get { return _itemLotId; } }
        public string ItemLotId { get { return _itemLotId; } }

        [SerializeField]
        private string _baseItemLotId;
        public string BaseItemLotId { get { return _baseItemLotId; } }

        [SerializeField]
        private List<string> _modLotIdList;
        /// <summary>
        /// The list is kept by reference, so changes made through the caller's list appear here.
        /// </summary>
        public IReadOnlyList<string> ModLotIdList { get { return _modLotIdList; } }

        /// <summary>
        /// パラメータの初期化.
        /// </summary>
        /// <param name="itemLotId">アイテム抽選ID.</param>
        /// <param name="modLotIdList">Mod抽選IDリスト.</param>
        public Param(string itemLotId
                    ,string baseItemLotId
                    ,List<string> modLotIdList)
        {
            // The lottery id comes first and the base-item lottery id second; both are strings, so
            // a swapped call still compiles.
            _itemLotId = itemLotId;
            _baseItemLotId = baseItemLotId;
            _modLotIdList = modLotIdList;
        }
    }
}
}
