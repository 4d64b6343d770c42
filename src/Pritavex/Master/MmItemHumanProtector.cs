/*
 * Defines the master table of protector items worn by explorers: each Param holds one row of
 * stats, localized text arrays and icon and asset names, and MasterData<Param> holds the rows. The
 * constructor copies raw row values into serialized fields and converts only the type column from
 * text to ProtectorType; every other value is stored as given. The localized getters read the
 * current language from the GameManager singleton on every call, so displayed text follows a
 * language change without rebuilding rows.
 */
using System;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Master
{
    /// <summary>
    /// 防具/上半身_探索者アイテムのデータテーブル
    /// </summary>
    public class MmItemHumanProtector : MasterData<MmItemHumanProtector.Param>
    {
        /// <summary>
        /// One table row; the SerializeField attributes let Unity serialize the private fields,
        /// while code reads them only through the get-only properties.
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
            ProtectorType _type;
            [SerializeField]
            bool _forDogsOnly;
            [SerializeField]
            int _defence;
            [SerializeField]
            int _dodge;
            [SerializeField]
            int _physicalResistance;
            [SerializeField]
            int _fireResistance;
            [SerializeField]
            int _beamResistance;
            [SerializeField]
            int _lightningResistance;
            [SerializeField]
            int _sonicResistance;
            [SerializeField]
            int _coldResistance;
            [SerializeField]
            int _instadeathResistance;
            [SerializeField]
            int _strengthGrowth;
            [SerializeField]
            int _staminaGrowth;
            [SerializeField]
            int _agilityGrowth;
            [SerializeField]
            int _accuracyGrowth;
            [SerializeField]
            int _criticalRateGrowth;

            /// <summary>
            /// Id and ItemId both return _itemId, so the row is keyed by its item id for
            /// IMasterDataParam and IItemMaster alike.
            /// </summary>
            public string Id => _itemId;

            /// <summary>
            /// The language enum value is used as an array index, so each of the three localized
            /// arrays must hold one entry per language in enum order; a shorter array throws
            /// IndexOutOfRangeException while that language is active.
            /// </summary>
            public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];

            public string SortName => _sortNames[(int)Singleton<GameManager>.Instance.Language];

            public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];

            public string IconFocusName => _iconFocusName;

            public string IconDefocusName => _iconDefocusName;

            public string ItemId => _itemId;

            public string AssetName => _assetName;

            public int Price => _price;

            public ProtectorType Type => _type;

            public bool ForDogsOnly => _forDogsOnly;

            public int Defence => _defence;

            /// <summary>
            /// DodgeRate is backed by _dodge, which the constructor fills from its dodgeRate
            /// argument.
            /// </summary>
            public int DodgeRate => _dodge;

            public int PhysicalResistance => _physicalResistance;

            public int FireResistance => _fireResistance;

            public int BeamResistance => _beamResistance;

            public int LightningResistance => _lightningResistance;

            public int SonicResistance => _sonicResistance;

            public int ColdResistance => _coldResistance;

            public int InstadeathResistance => _instadeathResistance;

            public int StrengthGrowth => _strengthGrowth;

            public int StaminaGrowth => _staminaGrowth;

            public int AgilityGrowth => _agilityGrowth;

            public int AccuracyGrowth => _accuracyGrowth;

            public int CriticalRateGrowth => _criticalRateGrowth;

            /// <summary>
            /// Arguments follow the table's column order; arrays are stored as the same instances
            /// passed in, not copied.
            /// </summary>
            public Param(string itemId, string[] publicNames, string[] sortNames, string assetName, string iconFocusName,
                string iconDefocusName, string[] descriptions, int price, string type, bool forDogsOnly, int defence,
                int dodgeRate, int physicalResistance, int fireResistance, int beamResistance, int lightningResistance,
                int sonicResistance, int coldResistance, int instadeathResistance, int strengthGrowth, int staminaGrowth,
                int agilityGrowth, int accuracyGrowth, int criticalRateGrowth)
            {
                _itemId = itemId;
                _publicNames = publicNames;
                _sortNames = sortNames;
                _assetName = assetName;
                _iconFocusName = iconFocusName;
                _iconDefocusName = iconDefocusName;
                _descriptions = descriptions;
                _price = price;
                // Only the first character is parsed, so text beginning with '2' yields 2, which
                // is BODY; a leading non-digit throws FormatException, null or empty text throws,
                // and a multi-digit number would be cut to its first digit, which the six
                // single-digit enum values fit.
                _type = (ProtectorType)int.Parse(type.Substring(0, 1));
                _forDogsOnly = forDogsOnly;
                _defence = defence;
                _dodge = dodgeRate;
                _physicalResistance = physicalResistance;
                _fireResistance = fireResistance;
                _beamResistance = beamResistance;
                _lightningResistance = lightningResistance;
                _sonicResistance = sonicResistance;
                _coldResistance = coldResistance;
                _instadeathResistance = instadeathResistance;
                _strengthGrowth = strengthGrowth;
                _staminaGrowth = staminaGrowth;
                _agilityGrowth = agilityGrowth;
                _accuracyGrowth = accuracyGrowth;
                _criticalRateGrowth = criticalRateGrowth;
            }
        }

        [Serializable]
        public enum ProtectorType
        {
            /// <summary>
            /// NONE is 0 and the rest count up from it, HEAD as 1 through ACCE as 5, matching the
            /// digit parsed in the constructor.
            /// </summary>
            NONE = 0, HEAD, BODY, ARM, FOOT, ACCE
        }
    }
}
