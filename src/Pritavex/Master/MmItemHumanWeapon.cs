/*
 * Defines the master table of explorer weapons, where each Param row combines localized display
 * text, effect and motion references, and the attack values that IAttackRangeParam exposes for
 * range shape, targeting and firing cadence. The constructor turns text columns into typed values:
 * range shape, pick type and attack attribute become enums from their leading digit, and aimEach
 * becomes a flag. Type, attack type, bullet type and profession stay strings. Localized getters
 * index their arrays by the GameManager's current language on each read.
 */
using System;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Master
{
    /// <summary>
    /// 武器_探索者アイテムのデータテーブル
    /// </summary>
    public class MmItemHumanWeapon : MasterData<MmItemHumanWeapon.Param>
    {
        /// <summary>
        /// One weapon row; it carries the same item-facing members as the protector row plus the
        /// attack data, and exposes its serialized private fields only through get-only properties.
        /// </summary>
        [Serializable]
        public class Param : IMasterDataParam, IItemMaster, IAttackRangeParam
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
            string _effectId;
            [SerializeField]
            string _locatorName;
            [SerializeField]
            float _effectScale;
            [SerializeField]
            int _price;
            [SerializeField]
            string _motionId;
            /// <summary>
            /// Kept as raw text, unlike the protector table, where the type column is converted to
            /// an enum.
            /// </summary>
            [SerializeField]
            string _type;
            [SerializeField]
            bool _forDogsOnly;
            [SerializeField]
            string _profession;
            [SerializeField]
            int _attack;
            [SerializeField]
            RangeShapeType _rangeShapeType;
            [SerializeField]
            float _rangeSize;
            [SerializeField]
            RangePickType _rangePickType;
            [SerializeField]
            int _aimCount;
            /// <summary>
            /// Set only by whether the source text is non-empty; see the constructor.
            /// </summary>
            [SerializeField]
            bool _aimEach;
            [SerializeField]
            float _aimInterval;
            [SerializeField]
            int _fireCount;
            [SerializeField]
            float _fireInterval;
            [SerializeField]
            AttackAttribute _attackAttribute;
            [SerializeField]
            string _attackType;
            [SerializeField]
            float _attackTypeParam1;
            [SerializeField]
            float _attackTypeParam2;
            [SerializeField]
            string _bulletType;
            [SerializeField]
            float _rangeDistance;
            [SerializeField]
            int _accuracy;
            [SerializeField]
            int _criticalRate;
            [SerializeField]
            int _criticalRateJobBonus;
            [SerializeField]
            bool _antiaircraft;
            /// <summary>
            /// Antiaircraft and Interceptable are plain booleans passed straight through, unlike
            /// aimEach, which is derived from text.
            /// </summary>
            [SerializeField]
            bool _interceptable;

            public string Id => _itemId;

            /// <summary>
            /// Indexes by the integer value of the current language, so the array needs an entry at
            /// that position or IndexOutOfRangeException is thrown; SortName and Description follow
            /// the same rule.
            /// </summary>
            public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];

            public string SortName => _sortNames[(int)Singleton<GameManager>.Instance.Language];

            public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];

            public string IconFocusName => _iconFocusName;

            public string IconDefocusName => _iconDefocusName;

            public string ItemId => _itemId;

            public string AssetName => _assetName;

            public string EffectId => _effectId;

            public string LocatorName => _locatorName;

            public float EffectScale => _effectScale;

            public int Price => _price;

            public string MotionId => _motionId;

            public string Type => _type;

            public bool ForDogsOnly => _forDogsOnly;

            public string Profession => _profession;

            public int Attack => _attack;

            public RangeShapeType RangeShapeType => _rangeShapeType;

            public float RangeSize => _rangeSize;

            public RangePickType RangePickType => _rangePickType;

            /// <summary>
            /// AimCount, AimEach, AimInterval, FireCount and FireInterval get no checks or defaults
            /// in this class, so zero or negative values pass through unchanged.
            /// </summary>
            public int AimCount => _aimCount;

            public bool AimEach => _aimEach;

            public float AimInterval => _aimInterval;

            public int FireCount => _fireCount;

            public float FireInterval => _fireInterval;

            public AttackAttribute AttackAttribute => _attackAttribute;

            public string AttackType => _attackType;

            public float AttackTypeParam1 => _attackTypeParam1;

            public float AttackTypeParam2 => _attackTypeParam2;

            public string BulletType => _bulletType;

            public float RangeDistance => _rangeDistance;

            public int Accuracy => _accuracy;

            public int CriticalRate => _criticalRate;

            public int CriticalRateJobBonus => _criticalRateJobBonus;

            public bool Antiaircraft => _antiaircraft;

            public bool Interceptable => _interceptable;

            /// <summary>
            /// The rangeShapeType, rangePickType, aimEach and attackAttribute arguments arrive as
            /// strings and are converted here; every other argument is assigned unchanged, arrays
            /// included, so the row shares the caller's array instances.
            /// </summary>
            public Param(string itemId, string[] publicNames, string[] sortNames, string assetName, string iconFocusName,
                string iconDefocusName, string[] descriptions, string effectId, string locatorName, float effectScale,
                int price, string motionId, string type, bool forDogsOnly, string profession, int attack, string rangeShapeType,
                float rangeSize, string rangePickType, int aimCount, string aimEach, float aimInterval, int fireCount,
                float fireInterval, string attackAttribute, string attackType, float attackTypeParam1,
                float attackTypeParam2, string bulletType, float rangeDistance, int accuracy, int criticalRate,
                int criticalRateJobBonus, bool antiaircraft, bool interceptable)
            {
                _itemId = itemId;
                _publicNames = publicNames;
                _sortNames = sortNames;
                _assetName = assetName;
                _iconFocusName = iconFocusName;
                _iconDefocusName = iconDefocusName;
                _descriptions = descriptions;
                _effectId = effectId;
                _locatorName = locatorName;
                _effectScale = effectScale;
                _price = price;
                _motionId = motionId;
                _type = type;
                _forDogsOnly = forDogsOnly;
                _profession = profession;
                _attack = attack;
                // Each of these enum conversions reads just the first character: text starting
                // with '1' gives enum value 1, while null or empty text, or a non-digit first
                // character, throws during construction, so one malformed cell stops the row from
                // being built.
                _rangeShapeType = (RangeShapeType)int.Parse(rangeShapeType.Substring(0, 1));
                _rangeSize = rangeSize;
                _rangePickType = (RangePickType)int.Parse(rangePickType.Substring(0, 1));
                _aimCount = aimCount;
                // Presence, not content, sets the flag: null or empty gives false, and any other
                // text, even "0" or "false", gives true.
                _aimEach = false;
                if (!String.IsNullOrEmpty(aimEach)) _aimEach = true;
                _aimInterval = aimInterval;
                _fireCount = fireCount;
                _fireInterval = fireInterval;
                // Same first-digit rule as the range enums, so only attribute values 0 to 9 can be
                // expressed.
                _attackAttribute = (AttackAttribute)int.Parse(attackAttribute.Substring(0, 1));
                _attackType = attackType;
                _attackTypeParam1 = attackTypeParam1;
                _attackTypeParam2 = attackTypeParam2;
                _bulletType = bulletType;
                _rangeDistance = rangeDistance;
                _accuracy = accuracy;
                _criticalRate = criticalRate;
                _criticalRateJobBonus = criticalRateJobBonus;
                _antiaircraft = antiaircraft;
                _interceptable = interceptable;
            }
        }
    }
}
