/*
 * Shop master data: each shop id maps to a list of items, each with rarity, unlock flag, DLC flag,
 * fixed lot id and exchange count, all fixed at construction and exposed read-only.
 */
using System;
using System.Collections.Generic;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;
namespace Dogs.Master
{
    public class MmShop : MasterData<MmShop.Param>
    {
        [Serializable]
        public class ShopItem
        {
            [SerializeField]
            protected string _itemId;
            [SerializeField]
            protected int _rarity;
            [SerializeField]
            protected string _flag;
            [SerializeField]
            protected string _dlcFlag;
            [SerializeField]
            protected string _fixLotId;
            [SerializeField]
            protected int _exchangeItemNum;

            public string ItemId
            {
                get
                {
                    return _itemId;
                }
            }
            public int Rarity
            {
                get
                {
                    return _rarity;
                }
            }
            public string Flag
            {
                get
                {
                    return _flag;
                }
            }
            public string DlcFlag
            {
                get
                {
                    return _dlcFlag;
                }
            }
            public string FixLotId
            {
                get
                {
                    return _fixLotId;
                }
            }
            public int ExhangeItemNum
            {
                get
                {
                    return _exchangeItemNum;
                }
            }
            public ShopItem(string itemId, int rarity, string flag, string dlcFlag, string fixLotId, int exchangeItemNum)
            {
                _itemId = itemId;
                // Stored zero-based: a table rarity of 1 becomes 0 and 3 becomes 2, so callers
                // always get a value one lower than the source data.
                _rarity = rarity - 1;
                _flag = flag;
                _dlcFlag = dlcFlag;
                _fixLotId = fixLotId;
                _exchangeItemNum = exchangeItemNum;
            }
        }

        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string _shopId;
            [SerializeField]
            private List<ShopItem> _shopItems;
            /// <summary>
            /// Id and ShopId return the same field.
            /// </summary>
            public string Id
            {
                get { return _shopId; }
            }
            public string ShopId
            {
                get { return _shopId; }
            }
            public IReadOnlyList<ShopItem> ShopItems
            {
                // The stored list itself is exposed as read-only; it is not copied.
                get { return _shopItems; }
            }
            public Param(string shopId, List<ShopItem> shopItems)
            {
                _shopId = shopId;
                _shopItems = shopItems;
            }
        }
    }

}
