/*
 * Holds the item master table. Its Param rows carry every column an item or weapon can have:
 * identity and type, firing and damage figures, rush and HP modifiers, stock limits, a DLC flag
 * id, icon names and three LocalizableString texts. The constructor takes raw ints for the
 * enum-typed columns and casts them, and it groups the per-language strings into LocalizableString
 * values. Fields are protected so derived rows such as MmEnemyAct.Param reuse the same layout.
 * Each getter returns a stored field directly, except MaxItemCount, which checks a global flag on
 * every read.
 */
namespace Dogs.Master {
using System;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;

public class MmItem : MasterData<MmItem.Param>
{
    public MmItem()
    : base()
    {
    }

    [Serializable]
    public class Param
        : IMasterDataParam
    {
        [SerializeField]
        protected string m_itemId;
        /// <summary>
        /// Id and ItemId both return m_itemId, and FxId is only a second name for ActionFxId.
        /// </summary>
        public string Id { get { return m_itemId; } }
        public string FxId { get { return ActionFxId; } }
        public string ItemId { get { return m_itemId; } }

        [SerializeField]
        protected ItemType m_itemType;
        public ItemType ItemType { get { return m_itemType; } }

        [SerializeField]
        protected WeaponCategoly m_categoly;
        public WeaponCategoly Categoly { get { return m_categoly; } }

        [SerializeField]
        protected string m_assetName;
        public string AssetName { get { return m_assetName; } }

        [SerializeField]
        protected string m_actionFxId;
        public string ActionFxId { get { return m_actionFxId; } }

        [SerializeField]
        protected int m_price;
        public int Price { get { return m_price; } }

        [SerializeField]
        protected int m_customType;
        public int CustomType { get { return m_customType; } }

        [SerializeField]
        protected int m_fixedRarity;
        public int FixedRarity { get { return m_fixedRarity; } }

        [SerializeField]
        protected int m_fixedPfValue;
        public int FixedPfValue { get { return m_fixedPfValue; } }

        /// <summary>
        /// Each damage bound is stored as an initial value and a separate coefficient; this type
        /// never combines them.
        /// </summary>
        [SerializeField]
        protected int m_damageMinInit;
        public int DamageMinInit { get { return m_damageMinInit; } }

        [SerializeField]
        protected float m_damageMinCoef;
        public float DamageMinCoef { get { return m_damageMinCoef; } }

        [SerializeField]
        protected int m_damageMaxInit;
        public int DamageMaxInit { get { return m_damageMaxInit; } }

        [SerializeField]
        protected float m_damageMaxCoef;
        public float DamageMaxCoef { get { return m_damageMaxCoef; } }

        [SerializeField]
        protected int m_bulletCapacity;
        public int BulletCapacity { get { return m_bulletCapacity; } }

        [SerializeField]
        protected float m_reloadingTime;
        public float ReloadingTime { get { return m_reloadingTime; } }

        [SerializeField]
        protected float m_fireInterval;
        public float FireInterval { get { return m_fireInterval; } }

        [SerializeField]
        protected FireType m_fireType;
        public FireType FireType { get { return m_fireType; } }

        [SerializeField]
        protected float m_rangeDistance;
        public float RangeDistance { get { return m_rangeDistance; } }

        [SerializeField]
        protected float m_fireAmplitude;
        public float FireAmplitude { get { return m_fireAmplitude; } }

        [SerializeField]
        protected int m_fireOnece;
        public int FireOnece { get { return m_fireOnece; } }

        [SerializeField]
        protected RangeType m_rangeType;
        public RangeType RangeType { get { return m_rangeType; } }

        [SerializeField]
        protected float m_rangeSize;
        public float RangeSize { get { return m_rangeSize; } }

        [SerializeField]
        protected string m_bulletType;
        public string BulletType { get { return m_bulletType; } }

        [SerializeField]
        protected bool m_penetrate;
        public bool Penetrate { get { return m_penetrate; } }

        /// <summary>
        /// Stored as a float here, while MmEnemy keeps its CriticalRate as an int.
        /// </summary>
        [SerializeField]
        protected float m_criticalRate;
        public float CriticalRate { get { return m_criticalRate; } }

        [SerializeField]
        protected bool m_hitOpponents;
        public bool HitOpponents { get { return m_hitOpponents; } }

        [SerializeField]
        protected bool m_hitFriends;
        public bool HitFriends { get { return m_hitFriends; } }

        [SerializeField]
        protected float m_rushDamageCoef;
        public float RushDamageCoef { get { return m_rushDamageCoef; } }

        [SerializeField]
        protected float m_rushGaugeValue;
        public float RushGaugeValue { get { return m_rushGaugeValue; } }

        [SerializeField]
        protected DogType m_equipableDogType;
        public DogType EquipableDogType { get { return m_equipableDogType; } }

        [SerializeField]
        protected int m_hpAddInit;
        public int HpAddInit { get { return m_hpAddInit; } }

        [SerializeField]
        protected float m_hpAddCoef;
        public float HpAddCoef { get { return m_hpAddCoef; } }

        [SerializeField]
        protected string m_itemeffectId;
        public string ItemEffectId { get {return m_itemeffectId; } }

        [SerializeField]
        protected int m_maxItemCount;
        /// <summary>
        /// Picks between the two stored stock limits at read time. For example, with m_maxItemCount
        /// 99 and m_hardCoreModeMaxItemCount 10, a flag of 0 returns 99, while a flag of 1 or -1
        /// returns 10, because any nonzero value switches.
        /// </summary>
        public int MaxItemCount
        {
            get {
                // The flag is read on every access and not cached, so a change to it takes effect
                // at the next read.
                int hardCoreModeFlag = Garvaren.Core.FlagManager.GetIntegerFlag( "SF_EXTEND_FLAG_001" );
                int result = m_maxItemCount;

                if ( 0 != hardCoreModeFlag ) {
                    result = m_hardCoreModeMaxItemCount;
                }

                return result;
            }
        }

        /// <summary>
        /// This field has no getter of its own; MaxItemCount is the only way it is read.
        /// </summary>
        [SerializeField]
        protected int m_hardCoreModeMaxItemCount;

        /// <summary>
        /// Exposed under the name NeedDLCFlagId, not under the field's name.
        /// </summary>
        [SerializeField]
        protected string m_dlcNeedFlag;
        public string NeedDLCFlagId { get { return m_dlcNeedFlag; } }

        [SerializeField]
        protected string m_iconFocusName;
        public string IconFocusName { get { return m_iconFocusName; } }

        [SerializeField]
        protected string m_iconDefocusName;
        public string IconDefocusName { get { return m_iconDefocusName; } }

        [SerializeField]
        protected LocalizableString m_publicName;
        public LocalizableString PublicName { get { return m_publicName; } }

        [SerializeField]
        protected LocalizableString m_sortName;
        public LocalizableString SortName { get { return m_sortName; } }

        [SerializeField]
        protected LocalizableString m_description;
        public LocalizableString Description { get { return m_description; } }

        /// <summary>
        /// パラメータの初期化.
        /// </summary>
        /// <param name="itemId">アイテムID.</param>
        /// <param name="itemType">アイテムのタイプ.</param>
        /// <param name="categoly">武器カテゴリ.</param>
        /// <param name="price">価格.</param>
        /// <param name="fixedRarity">固定レア度.</param>
        /// <param name="fixedPfValue">固定パフォーマンス値.</param>
        /// <param name="damageMin">攻撃力(最小-基準).</param>
        /// <param name="damageMax">攻撃力(最大-基準).</param>
        /// <param name="bulletCapacity">弾の総量.</param>
        /// <param name="reloadingTime">リロード時間.</param>
        /// <param name="fireInterval">発射間隔.</param>
        /// <param name="fireType">発射タイプ.</param>
        /// <param name="rangeDistance">射程距離.</param>
        /// <param name="fireAmplitude">射撃時の振幅.</param>
        /// <param name="fireOnece">1回の射撃の発射数.</param>
        /// <param name="rangeType">射程範囲.</param>
        /// <param name="rangeSize">射程範囲の大きさ.</param>
        /// <param name="bulletType">弾丸の種類.</param>
        /// <param name="penetrate">貫通フラグ.</param>
        /// <param name="criticalRate">クリティカル率.</param>
        /// <param name="hitOpponents">相手の命中可否.</param>
        /// <param name="hitFriends">味方の命中可否.</param>
        /// <param name="rushDamageCoef">突撃時の<攻撃力>係数.</param>
        /// <param name="rushGaugeValue">突撃で減る突撃ゲージの量.</param>
        /// <param name="equipableDogType">装着可能対象.</param>
        /// <param name="hpAdd">最大HP加算分.</param>
        /// <param name="hpAddCoef">最大HP加算係数.</param>
        /// <param name="itemEffectId">アイテム効果の操作のId.</param>
        /// <param name="maxItemCount">最大所持数.</param>
        /// <param name="dlcNeedFlag">DLC所持フラグ.</param>
        /// <param name="iconFocusName">フォーカスアイコン名称.</param>
        /// <param name="iconDefocusName">アンフォーカスアイコン名称.</param>
        /// <param name="publicNameJpn">アイテム名称(日本語).</param>
        /// <param name="sortNameJpn">ソート用アイテム名称(日本語).</param>
        /// <param name="publicNameEng">アイテム名称(英語).</param>
        /// <param name="sortNameEng">ソート用アイテム名称(英語).</param>
        /// <param name="descriptionJpn">説明(日本語).</param>
        public Param(string itemId, 
                    int itemType,
                    int categoly, 
                    string assetName, 
                    string actionFxId, 
                    int price,
                    int customType,
                    int fixedRarity, 
                    int fixedPfValue, 
                    int damageMin,
                    float damageMinCoef,
                    int damageMax,
                    float damageMaxCoef,
                    int bulletCapacity, 
                    float reloadingTime, 
                    float fireInterval, 
                    int fireType, 
                    float rangeDistance, 
                    float fireAmplitude,
                    int fireOnece,
                    int rangeType, 
                    float rangeSize, 
                    string bulletType, 
                    bool penetrate,
                    float criticalRate,
                    bool hitOpponents,
                    bool hitFriends,
                    float rushDamageCoef,
                    float rushGaugeValue,
                    int equipableDogType,
                    int hpAdd,
                    float hpAddCoef,
                    string itemEffectId,
                    int maxItemCount,
                    int hardCoreModeMaxItemCount,
                    string dlcNeedFlag,
                    string iconFocusName,
                    string iconDefocusName,
                    string publicNameJpn,
                    string sortNameJpn,
                    string publicNameEng,
                    string sortNameEng,
                    string publicNameChn,
                    string sortNameChn,
                    string publicNameKor,
                    string sortNameKor,
                    string publicNameChn_s,
                    string sortNameChn_s,
                    string descriptionJpn,
                    string descriptionEng,
                    string descriptionChn,
                    string descriptionKor,
                    string descriptionChn_s)
        {
            // Values are stored as given; ids and text arguments are not checked for null or
            // empty.
            m_itemId = itemId;
            // The enum casts do no range check: an int with no matching member is kept as that
            // number, so an out-of-range itemType of 7 stays (ItemType)7.
            m_itemType = (ItemType)itemType;
            m_categoly = (WeaponCategoly)categoly;
            m_assetName = assetName;
            m_actionFxId = actionFxId;
            m_price = price;
            m_customType = customType;
            m_fixedRarity = fixedRarity;
            m_fixedPfValue = fixedPfValue;
            // damageMin and damageMax go to the Init fields, and their coefficients are stored
            // beside them unchanged.
            m_damageMinInit = damageMin;
            m_damageMinCoef = damageMinCoef;
            m_damageMaxInit = damageMax;
            m_damageMaxCoef = damageMaxCoef;
            m_bulletCapacity = bulletCapacity;
            m_reloadingTime = reloadingTime;
            m_fireInterval = fireInterval;
            m_fireType = (FireType)fireType;
            m_rangeDistance = rangeDistance;
            m_fireAmplitude = fireAmplitude;
            m_fireOnece = fireOnece;
            m_rangeType = (RangeType)rangeType;
            m_rangeSize = rangeSize;
            m_bulletType = bulletType;
            m_penetrate = penetrate;
            m_criticalRate = criticalRate;
            m_hitOpponents = hitOpponents;
            m_hitFriends = hitFriends;
            m_rushDamageCoef = rushDamageCoef;
            m_rushGaugeValue = rushGaugeValue;
            m_equipableDogType = (DogType)equipableDogType;
            m_hpAddInit = hpAdd;
            m_hpAddCoef = hpAddCoef;
            m_itemeffectId = itemEffectId;
            // Both stock limits are stored; which one applies is decided only when MaxItemCount is
            // read.
            m_maxItemCount = maxItemCount;
            m_hardCoreModeMaxItemCount = hardCoreModeMaxItemCount;
            m_dlcNeedFlag = dlcNeedFlag;
            m_iconFocusName = iconFocusName;
            m_iconDefocusName = iconDefocusName;
            // Each LocalizableString takes its five languages in the order Jpn, Eng, Chn, Kor,
            // Chn_s, the same order MmEnemy uses for Name.
            m_publicName = new LocalizableString(publicNameJpn, publicNameEng, publicNameChn, publicNameKor, publicNameChn_s);
            m_sortName = new LocalizableString(sortNameJpn, sortNameEng, sortNameChn, sortNameKor, sortNameChn_s);
            m_description = new LocalizableString(descriptionJpn, descriptionEng, descriptionChn, descriptionKor, descriptionChn_s);
        }
    }
}
}
