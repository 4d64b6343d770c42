/*
 * Describes weighted item lotteries: each Param pairs a lottery id with a list of BaseItemLot
 * entries, each an item id and its rate. The lists are kept and returned by reference, and nothing
 * here normalizes or checks the rates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Master;

namespace Dogs.Master {
	public class MmBaseItemLottery : MasterData<MmBaseItemLottery.Param> {

        #region サブクラス

        /// <summary>
        /// One lottery entry. The rate is stored exactly as given, with no range check and no check
        /// that the rates sum to any total.
        /// </summary>
        [Serializable]
        public class BaseItemLot {

            [SerializeField] private string _itemId;
            [SerializeField] private float _lotRate;

            public string ItemId { get { return this._itemId; } }
            public float LotRate { get { return this._lotRate; } }

            public BaseItemLot( string itemId , float lotRate ) {

                this._itemId = itemId;
                this._lotRate = lotRate;
            }
        }


        [Serializable]
        public class Param : IMasterDataParam {

            [SerializeField] private string _baseItemLotId;
            [SerializeField] private List<BaseItemLot> _itemLots;

			// IMasterDataParam.
            public string Id{ get{ return this._baseItemLotId; } }

            /// <summary>
            /// Returns the same value as Id.
            /// </summary>
            public string baseItemLotId { get { return this._baseItemLotId; } }
            /// <summary>
            /// Exposes the constructor's List itself as IReadOnlyList, not a copy, so changes made
            /// through the original list reference show here. A null list passed in is returned as
            /// null.
            /// </summary>
            public IReadOnlyList<BaseItemLot> ItemLots { get { return this._itemLots; } }

            /// <summary>
            /// The itemSupplierId argument becomes the lottery id that Id returns.
            /// </summary>
            public Param( string itemSupplierId , List<BaseItemLot> itemLots ) {

                this._baseItemLotId = itemSupplierId;
                this._itemLots = itemLots;
            }
        }

        #endregion // サブクラス
	}
}
