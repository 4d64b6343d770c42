/*
 * Stores item-supplier rows. Each row has a supplier id, a list of count rates and a list of
 * ItemLot entries, and each entry pairs an item id with its lottery rate. MmItemSupplier is the
 * MasterData table over these rows. The code only stores the rates: it never sums, normalizes or
 * checks them.
 */
namespace Dogs.Master {
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine.Serialization;
using UnityEngine;

public class MmItemSupplier : MasterData<MmItemSupplier.Param>
{
    public MmItemSupplier()
    : base()
    {
    }

    [Serializable]
    public class ItemLot
    {
        [SerializeField]
        private string _itemId;
        /// <summary>提供用アイテムIDを取得.</summary>
        public string ItemId { get { return _itemId; } }

        [SerializeField]
        private float _lotRate;
        /// <summary>抽選確率を取得.</summary>
        public float LotRate { get { return _lotRate; } }

        /// <summary>
        /// Both values are stored as given; the rate is not clamped to any range.
        /// </summary>
        public ItemLot(string itemId, float lotRate)
        {
            _itemId = itemId;
            _lotRate = lotRate;
        }
    }

    [Serializable]
    public class Param
    : IMasterDataParam
    {
        [SerializeField]
        private string _itemSupplierId;
        public string Id { get { return _itemSupplierId; } }
        public string ItemSupplierId { get { return _itemSupplierId; } }

        [SerializeField]
        private List<float> _countRates;
        public IReadOnlyList<float> CountRates { get { return _countRates; } }

        [SerializeField]
        private List<ItemLot> _itemLots;
        public IReadOnlyList<ItemLot> ItemLots { get { return _itemLots; } }


        /// <summary>
        /// パラメータの初期化.
        /// </summary>
        /// <param name="itemSupplierId">アイテム提供ID.</param>
        /// <param name="countRates">提供数確率リスト.</param>
        /// <param name="itemLots">アイテム抽選リスト.</param>
        public Param(string itemSupplierId
                    ,List<float> countRates
                    ,List<ItemLot> itemLots)
        {
            // Both lists are stored by reference and not copied, and a null list is kept as null.
            _itemSupplierId = itemSupplierId;
            _countRates = countRates;
            _itemLots = itemLots;            
        }
    }
}
}
