/*
 * Defines the vehicle weapon master rows. Each Param holds one weapon's serialized stats, built
 * from table columns in which enum columns are read from their first character. Read-only getters
 * expose the stats, and the localized text getters index per-language arrays by the current game
 * language. CloneForTraitChipEffect returns a shallow copy of a row whose aim count and critical
 * rate are raised by trait chips set on the same mount index; the aim bonus depends on random
 * rolls. Two nested enums classify the weapon type and the custom type.
 */
using Pritavex.Core;
using Pritavex.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pritavex.Master
{
    /// <summary>
    /// Each row is one Param keyed by the item id that Id returns; the enums declared below are
    /// nested here, so other code names them through MmItemVehicleWeapon.
    /// </summary>
    public class MmItemVehicleWeapon : MasterData<MmItemVehicleWeapon.Param>
    {
        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public class Param : IMasterDataParam, IItemMaster, IAttackRangeParam
        {
            #region Copy from D_ItemVehicleWeapon.cs

            [SerializeField]
            private string _itemId;
            /// <summary>
            /// PublicName indexes this by the current language cast to int, so it needs one entry
            /// per language value or the getter throws IndexOutOfRangeException; _sortNames and
            /// _descriptions follow the same rule.
            /// </summary>
            [SerializeField]
            private string[] _publicNames;
            [SerializeField]
            private string[] _sortNames;
            [SerializeField]
            private string _assetName;
            [SerializeField]
            private string _iconFocusName;
            [SerializeField]
            private string _iconDefocusName;
            [SerializeField]
            private string[] _descriptions;
            [SerializeField]
            private string _attackEffectId;
            [SerializeField]
            private string _brokenEffectId;
            [SerializeField]
            private float _effectScale;
            [SerializeField]
            private string _bulletBehaviorName;
            [SerializeField]
            private int _price;
            /// <summary>
            /// Filled from the first character of a text column in the constructor, so only enum
            /// values 0 to 9 can be loaded; the same holds for _customType, _rangeShapeType,
            /// _rangePickType and _attackAttribute.
            /// </summary>
            [SerializeField]
            private VehicleWeaponType _type;
            [SerializeField]
            private VehicleWeaponCustomType _customType;
            [SerializeField]
            private float _weight;
            [SerializeField]
            private int _attack;
            [SerializeField]
            private RangeShapeType _rangeShapeType;
            [SerializeField]
            private float _rangeSize;
            [SerializeField]
            private RangePickType _rangePickType;
            /// <summary>
            /// Base aim count; CloneForTraitChipEffect adds HEADER chip bonuses to this field on
            /// the copy only.
            /// </summary>
            [SerializeField]
            private int _aimCount;
            /// <summary>
            /// True whenever the source column had any text at all, including text such as "0",
            /// because the constructor tests only for null or empty.
            /// </summary>
            [SerializeField]
            private bool _aimEach;
            [SerializeField]
            private float _aimInterval;
            [SerializeField]
            private int _fireCount;
            [SerializeField]
            private float _fireInterval;
            [SerializeField]
            private AttackAttribute _attackAttribute;
            /// <summary>
            /// Raw attack type, which may carry the "NO_ATK_" prefix; AttackTypeID returns it
            /// without that prefix.
            /// </summary>
            [SerializeField]
            private string _attackType;
            [SerializeField]
            private float _attackTypeParam1;
            [SerializeField]
            private float _attackTypeParam2;
            [SerializeField]
            private string _bulletType;
            [SerializeField]
            private float _rangeDistance;
            [SerializeField]
            private int _accuracy;
            /// <summary>
            /// Base critical rate; CloneForTraitChipEffect scales it on the copy by the summed
            /// KAISIN chip bonuses.
            /// </summary>
            [SerializeField]
            private int _criticalRate;
            [SerializeField]
            private int _magazine;
            [SerializeField]
            private int _defence;
            [SerializeField]
            private int _defenceMax;
            [SerializeField]
            private int _rarity;
            [SerializeField]
            private bool _antiaircraft;
            [SerializeField]
            private bool _interceptable;

            /// <summary>
            /// Id and ItemId both return _itemId.
            /// </summary>
            public string Id { get { return _itemId; } }
            public string PublicName { get { return (_publicNames[(int)GameManager.Instance.Language]); } }
            public string SortName { get { return (_sortNames[(int)GameManager.Instance.Language]); } }
            public string Description { get { return (_descriptions[(int)GameManager.Instance.Language]); } }
            public string IconFocusName { get { return _iconFocusName; } }
            public string IconDefocusName { get { return _iconDefocusName; } }

            public string ItemId { get { return _itemId; } }
            public string AssetName { get { return _assetName; } }
            public string AttackEffectId { get { return _attackEffectId; } }
            public string BrokenEffectId { get { return _brokenEffectId; } }
            public float EffectScale { get { return _effectScale; } }
            public string BulletBehaviorName { get { return _bulletBehaviorName; } }
            public int Price { get { return _price; } }
            public VehicleWeaponType Type { get { return _type; } }
            public VehicleWeaponCustomType CustomType { get { return _customType; } }
            public float Weight { get { return _weight; } }
            public int Attack { get { return _attack; } }
            public RangeShapeType RangeShapeType { get { return _rangeShapeType; } }
            public float RangeSize { get { return _rangeSize; } }
            public RangePickType RangePickType { get { return _rangePickType; } }
            public int AimCount { get { return _aimCount; } }
            public bool AimEach { get { return _aimEach; } }
            public float AimInterval { get { return _aimInterval; } }
            public int FireCount { get { return _fireCount; } }
            public float FireInterval { get { return _fireInterval; } }
            public AttackAttribute AttackAttribute { get { return _attackAttribute; } }
            public string AttackType { get { return _attackType; } }
            public float AttackTypeParam1 { get { return _attackTypeParam1; } }
            public float AttackTypeParam2 { get { return _attackTypeParam2; } }
            public string BulletType { get { return _bulletType; } }
            public float RangeDistance { get { return _rangeDistance; } }
            public int Accuracy { get { return _accuracy; } }
            public int CriticalRate { get { return _criticalRate; } }
            public int Magazine { get { return _magazine; } }
            public int Defence { get { return _defence; } }
            public int DefenceMax { get { return _defenceMax; } }
            public int Rarity { get { return _rarity; } }
            public bool Interceptable { get { return _interceptable; } }
            public bool Antiaircraft { get { return _antiaircraft; } }

            /// <summary>
            /// "NO_ATK_" のかかった訓練用攻撃タイプを除去した攻撃タイプIDを返す
            /// </summary>
            public string AttackTypeID
            {
                get
                {
                    // A null attack type stays null and a value without the prefix comes back
                    // unchanged; for example "NO_ATK_X" yields "X", and the prefix must match in
                    // case.
                    return AttackType != null && AttackType.StartsWith("NO_ATK_") ? AttackType.Substring("NO_ATK_".Length) : AttackType;
                }
            }

            #endregion

            /// <summary>
            /// Enum columns arrive as strings and only their first character is parsed as a digit,
            /// so an empty string throws ArgumentOutOfRangeException, null throws
            /// NullReferenceException and a non-digit first character throws FormatException; the
            /// arrays are stored by reference, not copied.
            /// </summary>
            public Param(string itemId, string[] publicNames, string[] sortNames, string assetName, string iconFocusName, string iconDefocusName, string[] descriptions, string attackEffectId, string brokenEffectId, float effectScale, string bulletBehaviorName, int price, string type, string customType, float weight, int attack, string rangeShapeType, float rangeSize, string rangePickType, int aimCount, string aimEach, float aimInterval, int fireCount, float fireInterval, string attackAttribute, string attackType, float attackTypeParam1, float attackTypeParam2, string bulletType, float rangeDistance, int accuracy, int criticalRate, int magazine, int defence, int defenceMax, int rarity, bool antiaircraft, bool interceptable)
            {
                #region Copy from D_ItemVehicleWeapon.cs

                _itemId = itemId;
                _publicNames = publicNames;
                _sortNames = sortNames;
                _descriptions = descriptions;
                _assetName = assetName;
                _iconFocusName = iconFocusName;
                _iconDefocusName = iconDefocusName;
                _attackEffectId = attackEffectId;
                _brokenEffectId = brokenEffectId;
                _effectScale = effectScale;
                _bulletBehaviorName = bulletBehaviorName;
                _price = price;
                // Example: a type column starting with "2" gives MACHINE_GUN, and anything after
                // the first character is ignored.
                _type = (VehicleWeaponType)int.Parse(type.Substring(0, 1));
                _customType = (VehicleWeaponCustomType)int.Parse(customType.Substring(0, 1));
                _weight = weight;
                _attack = attack;
                _rangeShapeType = (RangeShapeType)int.Parse(rangeShapeType.Substring(0, 1));
                _rangeSize = rangeSize;
                _rangePickType = (RangePickType)int.Parse(rangePickType.Substring(0, 1));
                _aimCount = aimCount;
                // Any non-empty text counts as true here, so the flag is off only when the column
                // is null or empty.
                _aimEach = !string.IsNullOrEmpty(aimEach);
                _aimInterval = aimInterval;
                _fireCount = fireCount;
                _fireInterval = fireInterval;
                _attackAttribute = (AttackAttribute)int.Parse(attackAttribute.Substring(0,1));
                _attackType = attackType;
                _attackTypeParam1 = attackTypeParam1;
                _attackTypeParam2 = attackTypeParam2;
                _bulletType = bulletType;
                _rangeDistance = rangeDistance;
                _accuracy = accuracy;
                _criticalRate = criticalRate;
                _magazine = magazine;
                _defence = defence;
                _defenceMax = defenceMax;
                _rarity = rarity;
                _interceptable = interceptable;
                _antiaircraft = antiaircraft;

                #endregion
            }

            /// <summary>
            /// 車両特性効果を反映するためコピーインスタンスの作成
            /// </summary>
            public Param CloneForTraitChipEffect(IReadOnlyList<ItemVehicleTraitChipEntity> traitChips, int mountIndex)
            {
                // The list must hold exactly five entries, one per socket. Null entries are
                // allowed because each filter below skips them. Any other count, or a null list,
                // throws ArgumentException before anything is copied.
                if (traitChips == null || traitChips.Count != 5)
                    throw new System.ArgumentException(@"Argument 'traitChips' must contain all sockets infomation. '_vehicleEntity.GetAllTraitChip(true)'");

                // MemberwiseClone makes a shallow copy: the value fields changed below belong only
                // to the copy, so the master row keeps its base stats, while the string arrays
                // stay shared with the original.
                var instance = (Param)MemberwiseClone();

                // 補正値取得
                // 連射数増加
                var headerTraitChips = traitChips.Where(x => x != null && x.MasterData.ProcessType == ProcessType.HEADER).ToArray();
                var numInc = 0;
                // Random.Range(0, 100) with int arguments returns 0 to 99, so a chance of 30
                // succeeds on 30 of the 100 outcomes, 100 or more always succeeds and 0 never
                // does; each call rolls again, so two clones of one row can differ.
                foreach (var chip in headerTraitChips)
                {
                    // ポートに設置して、確率(%)に当たったら加算
                    if (chip.MasterData.Params[0] == mountIndex && chip.MasterData.Params[2] > UnityEngine.Random.Range(0, 100))
                        numInc += (int)chip.MasterData.Params[1];
                }
                // Example: base aim count 3 with two matching +2 chips that both succeed gives 7
                // on the copy.
                instance._aimCount += numInc;

                // クリティカル倍率増加
                var kaisinTraitChips = traitChips.Where(x => x != null && x.MasterData.ProcessType == ProcessType.KAISIN).ToArray();
                // For a KAISIN chip, Params[0] is the mount index and Params[1] a multiplier whose
                // excess over 1 is summed, so several chips add their bonuses rather than multiply
                // them.
                var critRate = 0f;
                foreach (var chip in kaisinTraitChips)
                {
                    // ポートに設置して、クリティカル倍率増加値を加算
                    if (chip.MasterData.Params[0] == mountIndex)
                        critRate += chip.MasterData.Params[1] - 1f;
                }
                // Example: multipliers 1.5 and 1.25 give critRate 0.75, so a base rate of 20
                // becomes 20 + CeilToInt(15) = 35; a fractional product rounds up, a base rate of
                // 0 stays 0, and a multiplier below 1 lowers the rate.
                instance._criticalRate += Mathf.CeilToInt(instance._criticalRate * critRate);

                return instance;
            }
        }

        /// <summary>
        /// The values 0 to 8 all fit the single-digit parse in the Param constructor.
        /// </summary>
        [Serializable]
        public enum VehicleWeaponCustomType
        {
            NONE                    = 0,
            NORMAL_CANNON           = 1,
            SPARK_CANNON            = 2,
            BURST_CANNON            = 3,
            LONG_CANNON             = 4,
            SINGLE_MACHINE_GUN      = 5,
            RAPID_FIRE_MACHINE_GUN  = 6,
            ALL_ATTACK_MACHINE_GUN  = 7,
            OTHER                   = 8,
        }

        /// <summary>
        /// Parsed from the first digit of the type column with no range check, so a digit above 3
        /// becomes an unnamed enum value.
        /// </summary>
        [Serializable]
        public enum VehicleWeaponType
        {
            NONE        = 0,
            CANNON      = 1,
            MACHINE_GUN = 2,
            SE          = 3,
        }
        #endregion

    }
}
