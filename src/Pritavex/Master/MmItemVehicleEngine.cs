/*
 * Defines the master table of vehicle engine items, where each Param row holds localized names and
 * descriptions, icon and asset names, and engine values such as weight, defence, maximum defence,
 * load capability, trait and rarity. The constructor assigns every argument unchanged, with no
 * parsing or validation, so the table data must already be in final form. Localized getters look
 * up the active language from the GameManager singleton on each call.
 */
using System;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Master
{
    /// <summary>
    /// エンジン_探索者アイテムのデータテーブル
    /// </summary>
    public class MmItemVehicleEngine : MasterData<MmItemVehicleEngine.Param>
    {
        /// <summary>
        /// One engine row; Id and ItemId both return _itemId, matching the other item tables.
        /// </summary>
        [Serializable]
        public class Param : IMasterDataParam, IItemMaster
        {
            [SerializeField]
            string _itemId;
            [SerializeField]
            string[] _publicNames;
            [SerializeField]
            string[] _sortNames;
            [SerializeField]
            string _assetName;
            [SerializeField]
            string _iconFocusName;
            [SerializeField]
            string _iconDefocusName;
            [SerializeField]
            string[] _descriptions;
            [SerializeField]
            int _price;
            [SerializeField]
            float _weight;
            [SerializeField]
            int _defence;
            /// <summary>
            /// Stored beside _defence; the constructor does not check that it is not below
            /// _defence.
            /// </summary>
            [SerializeField]
            int _defenceMax;
            [SerializeField]
            string _engineTrait;
            [SerializeField]
            float _loadCapability;
            [SerializeField]
            int _rarity;

            public string Id => _itemId;

            /// <summary>
            /// Each localized array is indexed by the language's integer value and must cover every
            /// language index; a missing entry throws IndexOutOfRangeException.
            /// </summary>
            public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];

            public string SortName => _sortNames[(int)Singleton<GameManager>.Instance.Language];

            public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];

            public string IconFocusName => _iconFocusName;

            public string IconDefocusName => _iconDefocusName;

            public string ItemId => _itemId;

            public string AssetName => _assetName;

            public int Price => _price;

            public float Weight => _weight;

            public int Defence => _defence;

            public int DefenceMax => _defenceMax;

            public string EngineTrait => _engineTrait;

            public float LoadCapability => _loadCapability;

            public int Rarity => _rarity;

            /// <summary>
            /// Arrays are stored as the caller's instances, not copied.
            /// </summary>
            public Param(string itemId, string[] publicNames, string[] sortNames, string assetName, string iconFocusName,
                string iconDefocusName, string[] descriptions, int price, float weight, int defence, int defenceMax,
                string engineTrait, float loadCapability, int rarity)
            {
                _itemId = itemId;
                _publicNames = publicNames;
                _sortNames = sortNames;
                _assetName = assetName;
                _iconFocusName = iconFocusName;
                _iconDefocusName = iconDefocusName;
                _descriptions = descriptions;
                _price = price;
                _weight = weight;
                _defence = defence;
                _defenceMax = defenceMax;
                _engineTrait = engineTrait;
                _loadCapability = loadCapability;
                _rarity = rarity;
            }
        }
    }
}
