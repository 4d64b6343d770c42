/*
 * Defines the item supply table, whose rows pair a supplier id with a list of count rates and a
 * list of ItemLot entries, each linking an item id to its lot rate; the rows store the lists they
 * are given and expose them read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Master
{
    /// <summary>
    /// アイテム入手テーブル
    /// </summary>
    public class MmItemSupplier : MasterData<MmItemSupplier.Param>
    {
        /// <summary>
        /// One candidate item with its rate; no range or sum check is made on the rate here.
        /// </summary>
        [Serializable]
        public class ItemLot
        {
            [SerializeField]
            string _itemId;
            [SerializeField]
            float _lotRate;
            public string ItemId => _itemId;
            public float LotRate => _lotRate;
            public ItemLot(string itemId, float lotRate)
            {
                _itemId = itemId;
                _lotRate = lotRate;
            }
        }

        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            string _itemSupplierId;
            [SerializeField]
            List<float> _countRates;
            [SerializeField]
            List<ItemLot> _itemLots;

            public string Id => _itemSupplierId;

            public string ItemSupplierId => _itemSupplierId;
                    
            public IReadOnlyList<float> CountRates => _countRates;

            public IReadOnlyList<ItemLot> ItemLots => _itemLots;

            /// <summary>
            /// The lists are kept by reference, so later changes the caller makes to them show
            /// through CountRates and ItemLots.
            /// </summary>
            public Param(
                string itemSupplierId, 
                List<float> countRates, 
                List<ItemLot> itemLots
            )
            {
                _itemSupplierId = itemSupplierId;
                _countRates = countRates;
                _itemLots = itemLots;
            }
        }
    }
}
