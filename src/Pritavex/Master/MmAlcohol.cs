/*
 * Defines a master table keyed by item id. Each record pairs the item with a flag id, a message id
 * and a flag for whether it starts open.
 */
using System;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmAlcohol : MasterData<MmAlcohol.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            string _itemId;
            [SerializeField]
            string _flagId;
            [SerializeField]
            bool _defaultOpen;
            [SerializeField]
            string _msgId;

            /// <summary>
            /// Id and ItemId read the same field, so the dictionary key is the item id.
            /// </summary>
            public string Id => _itemId;
            public string ItemId => _itemId;
            public string FlagId => _flagId;
            public bool DefaultOpen => _defaultOpen;
            public string MsgId => _msgId;

            public Param(string itemId, string flagId, bool defaultOpen, string msgId)
            {
                _itemId = itemId;
                _flagId = flagId;
                _defaultOpen = defaultOpen;
                _msgId = msgId;
            }
        }
    }
}
