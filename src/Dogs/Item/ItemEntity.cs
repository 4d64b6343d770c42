/*
 * Holds one saved item instance: its id, enhancement power, rarity, attached mods, ammo and
 * timers, with static data read from a master record that is looked up by item id and not saved.
 * Mod-adjusted stats are computed on first read from the master value, Power and the mods, then
 * cached behind per-stat dirty flags. SetDirty invalidates them all and, when the item is
 * equipped, the owning character's too. Action spends a bullet and, on empty, asks UseReloadItem
 * whether a reload consumable is taken before it restarts the reload timer, while TimeProgress
 * advances the timers each frame and refills the magazine when a reload completes.
 */
using System;
using System.Collections.Generic;
using Dogs.Character;
using Dogs.Core;
using Dogs.Library;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.Library;
using Garvaren.UI;
using UnityEngine;

namespace Dogs.Item
{
    /// <summary>
    /// アイテムのインスタンスデータ
    /// セーブデータの一部
    /// </summary>
    [Serializable]
    public class ItemEntity : CharacterEntity.IItemOwnership, IBulletSource, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Drawn with Utils.RandomUInt64 in both public constructors, so a copied item gets its own
        /// id.
        /// </summary>
        [SerializeField]
        protected ulong m_entityId;

        /// <summary>
        /// インスタンス固有のアイテムID
        /// </summary>
        [SerializeField]
        protected string m_itemId;

        /// <summary>
        /// このアイテムが生成されたロットID
        /// MODの復元に使用する
        /// </summary>
        [SerializeField]
        protected string m_lotId;

        /// <summary>
        /// 強化パワー
        /// </summary>
        [SerializeField]
        protected int m_power;

        /// <summary>
        /// Starts at -1 and is set by the constructors from the master FixedRarity or from the
        /// source item; ItemLotUtils uses it as the number of slots when re-rolling a single mod.
        /// </summary>
        [SerializeField]
        protected int m_rarity = -1;

        /// <summary>
        /// MOD
        /// </summary>
        [SerializeField]
        protected List<ModEntity> m_mods;

        /// <summary>
        /// リロードTimer
        /// </summary>
        [SerializeField]
        protected float m_elapsedReloading;

        /// <summary>
        /// 発砲TIMER
        /// </summary>
        [SerializeField]
        protected float m_elapsedLastFire;

        /// <summary>
        /// 装備者（0 = なし）
        /// </summary>
        [SerializeField]
        protected ulong m_owner;

        /// <summary>
        /// 残弾数
        /// </summary>
        [SerializeField]
        protected int m_bullet;

        /// <summary>
        /// Not saved; rebuilt from m_itemId by ResetMasterData in the constructors and by
        /// OnAfterDeserialize after loading.
        /// </summary>
        [NonSerialized]
        protected MmItem.Param m_mmItem;

        /// <summary>
        /// Drawn in the item-id constructor and advanced by UpdateLotterySeed after every mod
        /// lottery in ItemLotUtils, so repeated re-rolls of the same item use different seeds.
        /// </summary>
        [SerializeField]
        protected int m_lotterySeed;

        /// <summary> 各ステータスを MOD 込みで計算したものをキャッシュ </summary>
        private bool m_dirtyDamageMin = true;
        /// <summary>
        /// Every flag starts true so the first read of each stat computes it; SetDirty sets all
        /// seven back to true.
        /// </summary>
        private bool m_dirtyDamageMax = true;
        private bool m_dirtyBulletCapacity = true;
        private bool m_dirtyReloadingTime = true;
        private bool m_dirtyFireInterval = true;
        private bool m_dirtyRangeDistance = true;
        private bool m_dirtyCriticalRate = true;

        /// <summary>
        /// cache(請求ごとにModの一括計算を行わない)
        /// </summary>
        int m_cacheDamageMin;
        /// <summary>
        /// Each cached value is only meaningful while its matching dirty flag is false.
        /// </summary>
        int m_cacheDamageMax;
        int m_cacheBulletCapacity;
        float m_cacheReloadingTime;
        float m_cacheFireInterval;
        float m_cacheRangeDistance;
        float m_cacheCriticalRate;

        /// <summary>
        /// Holds the result of UseReloadItem when the magazine empties; while true, TimeProgress
        /// runs the reload timer even when the flag it reads is non-zero, and finishing that reload
        /// sets it back to false.
        /// </summary>
        private bool _reloadItemUse;

#region Implementation of IBulletSource

        /// <summary>
        /// The firing effect id and the item master id are what this item reports as a bullet
        /// source.
        /// </summary>
        public string FxId
        {
            get { return ActionFxId; }
        }
        public string SourceDefinishionId
        {
            get { return this.m_itemId; }
        }
        #endregion

        #region Property

        /// <summary>
        /// アイテムマスターID
        /// </summary>
        public string ItemId
        {
            get { return m_itemId; }
        }

        /// <summary>
        /// エンティティーID
        /// （装備管理、サーバー通信で利用されるID）
        /// </summary>
        public ulong EntityId
        {
            get { return m_entityId; }
        }

        /// <summary>
        /// 残弾
        /// </summary>
        public int Bullet
        {
            get { return m_bullet; }
        }

        /// <summary>
        /// このアイテムが生成されたロットID
        /// </summary>
        public string LotId
        {
            get { return m_lotId; }
        }

        /// <summary>
        /// アイテム レア度
        /// </summary>
        public int Rarity
        {
            get { return m_rarity;}
        }

        /// <summary>
        /// アイテム 強化パワー
        /// </summary>
        public int Power
        {
            get { return m_power; }
        }

        /// <summary>
        /// 装着中のMOD
        /// </summary>
        /// <returns></returns>
        public List<ModEntity> Mods
        {
            get { return m_mods; }
        }

        /// <summary>
        /// アイテムの種類
        /// 強化武器、それ以外
        /// </summary>
        public ItemType ItemType
        {
            get { return GetMmItem().ItemType; }
        }

        /// <summary>
        /// 弾丸のエフェクトを管理するキー
        /// </summary>
        public string BulletType
        {
            get { return GetMmItem().BulletType; }
        }

        /// <summary>
        /// 武器カテゴリ
        /// </summary>
        public WeaponCategoly Categoly
        {
            get { return GetMmItem().Categoly; }
        }

        /// <summary>
        /// 武器プレファブのパス
        /// </summary>
        public string AssetName
        {
            get { return GetMmItem().AssetName; }
        }

        /// <summary>
        /// 武器が発射する時のエフェクト
        /// </summary>
        public string ActionFxId
        {
            get { return GetMmItem().ActionFxId; }
        }

        /// <summary>
        /// 価格
        /// </summary>
        public int Price
        {
            get { return GetMmItem().Price; }
        }

        /// <summary>
        /// 独自のアイテムタイプ
        /// クエスト完了用
        /// </summary>
        public int CustomType
        {
            get { return GetMmItem().CustomType; }
        }

        /// <summary>
        /// 固定レア度
        /// </summary>
        public int FixedRarity
        {
            get{ return GetMmItem().FixedRarity; }
        }

        /// <summary>
        /// ロット能力の固定値。ロット能力が無い場合は0で初期化
        /// </summary>
        public int FixedPfValue
        {
            get { return GetMmItem().FixedPfValue; }
        }

        /// <summary>
        /// 装備可能犬種
        /// </summary>
        public DogType EquipableDogType
        {
            get
            {
                return GetMmItem().EquipableDogType;
            }
        }

        /// <summary>
        /// アイテム抽選に使用したシード値
        /// </summary>
        public int LotterySeed
        {
            get { return m_lotterySeed; }
        }

        /// <summary>
        /// 最小攻撃力（MOD込み）
        /// </summary>
        public int DamageMin
        {
            get
            {
                if (m_dirtyDamageMin)
                {
                    m_dirtyDamageMin = false;
                    int init = GetMmItem().DamageMinInit + Mathf.CeilToInt(GetMmItem().DamageMinCoef * Power);

                    float addDef, ratioDef;
                    ModUtils.GetParams_ADD_RATIO(MmMod.ProcessType.ADD_DAMAGE, MmMod.ProcessType.DAMAGE_RATIO, out addDef, out ratioDef, this);

                    // The ratio is a percentage applied to the base plus the flat add. Example:
                    // DamageMinInit 10, DamageMinCoef 1.5 and Power 3 give init 10 + Ceil(4.5) =
                    // 15; with addDef 5 and ratioDef 20, addValue is (15 + 5) * 20 / 100 = 4, so
                    // Ceil(24) = 24 is cached.
                    float addValue = (init + addDef) * ratioDef / 100f;
                    m_cacheDamageMin = Mathf.CeilToInt(init + addDef + addValue);
                }

                return m_cacheDamageMin;
            }
        }

        /// <summary>
        /// 最大攻撃力（MOD込み）
        /// </summary>
        public int DamageMax
        {
            get
            {
                if (m_dirtyDamageMax)
                {
                    m_dirtyDamageMax = false;
                    // Same formula and damage mods as DamageMin, using the max master values, so
                    // both ends of the range move together.
                    int init = GetMmItem().DamageMaxInit + Mathf.CeilToInt(GetMmItem().DamageMaxCoef * Power);

                    float addDef, ratioDef;
                    ModUtils.GetParams_ADD_RATIO(MmMod.ProcessType.ADD_DAMAGE, MmMod.ProcessType.DAMAGE_RATIO, out addDef, out ratioDef, this);

                    float addValue = (init + addDef) * ratioDef / 100f;
                    m_cacheDamageMax = Mathf.CeilToInt(init + addDef + addValue);
                }

                return m_cacheDamageMax;
            }
        }

        /// <summary>
        /// 装弾数（MOD込み）
        /// </summary>
        public int BulletCapacity
        {
            get
            {
                if (m_dirtyBulletCapacity)
                {
                    m_dirtyBulletCapacity = false;
                    int value = GetMmItem().BulletCapacity;

                    float addDef, ratioDef;
                    ModUtils.GetParams_ADD_RATIO(MmMod.ProcessType.ADD_MAGAZINE_CAPACITY, MmMod.ProcessType.MAGAZINE_CAPACITY_RATIO, out addDef, out ratioDef, this);

                    // Example: master capacity 30, addDef 2 and ratioDef 10 give addValue 3.2 and
                    // a cached capacity of Ceil(35.2) = 36. A resulting capacity of 0 makes Action
                    // fire without spending bullets.
                    float addValue = (value + addDef) * ratioDef / 100f;
                    m_cacheBulletCapacity = Mathf.CeilToInt(value + addDef + addValue);
                }

                return m_cacheBulletCapacity;
            }
        }

        /// <summary>
        /// リロード時間（MOD込み）
        /// </summary>
        public float ReloadingTime
        {
            get
            {
                if (m_dirtyReloadingTime)
                {
                    m_dirtyReloadingTime = false;

                    float value = GetMmItem().ReloadingTime;
                    // The mod amount is subtracted, so these mods shorten the reload, and the
                    // clamp stops it going below 0: a master time of 2.0 with an amount of 0.5
                    // caches 1.5, while an amount of 3.0 caches 0.
                    float add = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.QUICK_RELOAD, value, this);

                    m_cacheReloadingTime = Mathf.Clamp(value - add, 0f, float.MaxValue);
                }

                return m_cacheReloadingTime;
            }
        }

        /// <summary>
        /// 発砲間隔（MOD込み）＝要は連射性能
        /// </summary>
        public float FireInterval
        {
            get
            {
                if (m_dirtyFireInterval)
                {
                    m_dirtyFireInterval = false;
                    float value = GetMmItem().FireInterval;
                    // Handled like ReloadingTime: the mod amount shortens the interval and the
                    // result is clamped at 0.
                    float add = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.QUICK_FIRE, value, this);
                    m_cacheFireInterval = Mathf.Clamp(value - add, 0f, float.MaxValue);
                }

                return m_cacheFireInterval;
            }
        }

        /// <summary>
        /// 発射タイプ
        /// </summary>
        public FireType FireType
        {
            get
            {
                return this.GetMmItem().FireType;
            }
        }

        /// <summary>
        /// 射程距離（MOD込み）
        /// </summary>
        public float RangeDistance
        {
            get
            {
                if (m_dirtyRangeDistance)
                {
                    m_dirtyRangeDistance = false;
                    float value = GetMmItem().RangeDistance;
                    // Unlike the timing stats, the mod amount is added here and no clamp is
                    // applied.
                    float add = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.LONG_SHOT, value, this);
                    m_cacheRangeDistance = value + add;
                }
                return m_cacheRangeDistance;
            }
        }

        /// <summary>
        /// 精度（MOD影響なし）
        /// </summary>
        public float FireAmplitude
        {
            get { return GetMmItem().FireAmplitude; }
        }

        /// <summary>
        /// 一回のトリガーーで何発出るか
        /// </summary>
        public int FireOnece
        {
            get { return GetMmItem().FireOnece; }
        }

        /// <summary>
        /// 有効射撃範囲
        /// </summary>
        public RangeType RangeType
        {
            get { return GetMmItem().RangeType; }
        }

        /// <summary>
        /// 有効射撃範囲のサイズ
        /// </summary>
        public float RangeSize
        {
            get { return GetMmItem().RangeSize; }
        }

        /// <summary>
        /// 貫通攻撃が可能かどうか
        /// </summary>
        public bool Penetrate
        {
            get { return GetMmItem().Penetrate; }
        }

        /// <summary>
        /// クリティカル率（MOD込み）
        /// </summary>
        public float CriticalRate
        {
            get
            {
                if (m_dirtyCriticalRate)
                {
                    m_dirtyCriticalRate = false;
                    var value = GetMmItem().CriticalRate;
                    // Added like RangeDistance, with no upper limit applied here.
                    float add = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.ACCURATE_SHOT, value, this);

                    m_cacheCriticalRate = value + add;
                }
                return m_cacheCriticalRate;
            }
        }

        /// <summary>
        /// 敵を攻撃できるかどうか
        /// </summary>
        public bool HitOpponents
        {
            get { return GetMmItem().HitOpponents; }
        }

        /// <summary>
        /// 攻撃対象になる味方を含んでいるか
        /// </summary>
        public bool HitFriends
        {
            get { return GetMmItem().HitFriends; }
        }

        /// <summary>
        /// 回復の場合これだけ回復する
        /// </summary>
        public int HpAdd
        {
            // Computed on every read, with no cache and no mods: HpAddInit 20, HpAddCoef 2.5 and
            // Power 3 give 20 + Ceil(7.5) = 28.
            get { return GetMmItem().HpAddInit + Mathf.CeilToInt(GetMmItem().HpAddCoef * Power); }
        }

        /// <summary>
        /// 装備中アイコン
        /// </summary>
        public string IconFocusName
        {
            get { return GetMmItem().IconFocusName; }
        }

        /// <summary>
        /// 未装備アイコン
        /// </summary>
        public string IconDefocusName
        {
            get { return GetMmItem().IconDefocusName; }
        }

        /// <summary>
        /// 名称
        /// プレイヤー表示用
        /// </summary>
        public LocalizableString PublicName
        {
            get { return GetMmItem().PublicName; }
        }

        /// <summary>
        /// 名称
        /// ソート用（カタカナ）
        /// </summary>
        public LocalizableString SortName
        {
            get { return GetMmItem().SortName; }
        }

        /// <summary>
        /// 説明文
        /// </summary>
        public LocalizableString Description
        {
            get { return GetMmItem().Description; }
        }

        /// <summary>
        /// ラッシュゲージ上昇量
        /// </summary>
        public float RushGaugeAdd
        {
            get { return GetMmItem().RushGaugeValue; }
        }

        /// <summary>
        /// A public field of a serializable class, so Unity saves it with the item; it starts at 1.
        /// </summary>
        public int Count = 1;

        #endregion

        /// <summary>
        /// アイテムマスタを取得
        /// </summary>
        public virtual MmItem.Param GetMmItem()
        {
            // Every master-backed property reads through this method, so a subclass can supply a
            // different record.
            return m_mmItem;
        }

        /// <summary>The character this item is equipped on, or null.</summary>
        public CharacterEntity GetOwner() => ((CharacterEntity.IItemOwnership)this).GetOwner();

        #region Implementation of IItemOwnership

        CharacterEntity CharacterEntity.IItemOwnership.GetOwner()
        {
            // An owner id of 0 means not equipped; any other id is resolved through GameManager on
            // each call, and nothing is cached.
            if (this.m_owner != 0)
            {
                return GameManager.GetCharacterEntity(this.m_owner, true, false);
            }
            else
            {
                return null;
            }
        }

        void CharacterEntity.IItemOwnership.SetOwner(CharacterEntity newOwner)
        {
            // Only the character's EntityId is stored, and null stores 0; the stat caches are left
            // as they are, since SetDirty is the method that resets them.
            this.m_owner = newOwner != null ? newOwner.EntityId : 0u;
        }

        #endregion

        // デシリアライズに使用
        protected ItemEntity()
        {
        }

        public ItemEntity(string itemId, string lotId = null)
        {
            // ResetMasterData must come first, since FixedRarity and FireInterval below read the
            // master record; being virtual, it runs a subclass override here. The fire timer
            // starts full so the first shot needs no wait, but m_bullet and m_elapsedReloading
            // stay 0, so with a positive ReloadingTime a new item reports IsReloading until
            // TimeProgress, Reload(true) or Reset moves the timer.
            ResetMasterData(itemId);
            m_itemId = itemId;
            m_entityId = Utils.RandomUInt64();
            m_rarity = GetMmItem().FixedRarity;
            m_lotId = lotId;
            m_mods = new List<ModEntity>();
            m_elapsedLastFire = FireInterval;
            m_lotterySeed = GetLotteryRandom();
        }

        int GetLotteryRandom()
        {
            // Random.Range with int bounds excludes the maximum, so seeds fall in 0 to 9999998 and
            // are drawn from Unity's shared generator.
            const int max = 9999999;
            return UnityEngine.Random.Range(0, max);
        }

        public void UpdateLotterySeed()
        {
            // Reseeding Unity's shared generator from the current seed makes the next seed a fixed
            // function of this one, so the chain of seeds is reproducible; it also leaves the
            // shared generator in that derived state for later callers.
            UnityEngine.Random.InitState(m_lotterySeed);
            m_lotterySeed = GetLotteryRandom();
        }

        /// <summary>
        /// 共通関数でModIDを入れ替えたい場合は、modifyItemIdを入れる
        /// </summary>
        public ItemEntity(ItemEntity src, string modifyItemId = null)
        {
            // Only the id, rarity, lot id and mod list come from the source; power, ammo, timers,
            // owner and lottery seed start at their defaults, and a new entity id is drawn.
            if (!string.IsNullOrEmpty(modifyItemId))
            {
                m_itemId = modifyItemId;
            }
            else
            {
                m_itemId = src.m_itemId;
            }

            m_rarity = src.m_rarity;
            ResetMasterData(m_itemId);
            m_entityId = Utils.RandomUInt64();
            m_lotId = src.m_lotId;
            // The new list holds the same ModEntity references as the source, so the items share
            // mod objects, but adding or removing on one list does not affect the other.
            m_mods = new List<ModEntity>(src.m_mods);
            // Read after the master record and mods are set, so the starting fire timer reflects
            // the copied mods.
            m_elapsedLastFire = FireInterval;
        }

        protected virtual void ResetMasterData(string id)
        {
            // EnemyActEntity overrides this to read the enemy-action table instead; the
            // constructors call it before any master-backed property is read.
            this.m_mmItem = MasterManager.Items.Find(id);
        }

        /// <summary>
        /// ModEntityを追加
        /// </summary>
        public void AddModEntity(ModEntity mod)
        {
            // Every mod change resets all stat caches and the owner's; m_mods must already exist,
            // which the public constructors ensure.
            m_mods.Add(mod);
            SetDirty();
        }

        /// <summary>
        /// ModEntityを消去
        /// </summary>
        public void RemoveModEntity(ModEntity mod)
        {
            // ModEntity does not override Equals, so the first entry with the same reference is
            // removed; a mod not in the list changes nothing but still resets the caches.
            m_mods.Remove(mod);
            SetDirty();
        }

        /// <summary>
        /// ModEntityをすべて消去
        /// </summary>
        public void ClearModEntity()
        {
            m_mods.Clear();
            SetDirty();
        }

        /// <summary>
        /// ModEntityを戻り値で取得
        /// </summary>
        public IReadOnlyList<ModEntity> GetModEntitys()
        {
            // The read-only view wraps the live list, so later changes to the mods show through
            // it.
            return m_mods.AsReadOnly();
        }

        /// <summary>
        /// Item経過時間
        /// </summary>
        /// <param name="deltaTime"></param>
        public void TimeProgress(float deltaTime)
        {
            // The fire timer always advances; the reload timer only advances when a reload item
            // was taken or the flag reads 0.
            var lastFireTime = m_elapsedLastFire + deltaTime;
            m_elapsedLastFire = lastFireTime;

            int flag = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001");

            if(_reloadItemUse || flag == 0)
            {
                // The refill happens only on the frame the timer crosses ReloadingTime: with
                // ReloadingTime 1.5, elapsed 1.4 and deltaTime 0.2, the new value 1.6 crosses it
                // once, and later frames start at 1.6 so they do not refill again.
                var reloadTime = m_elapsedReloading + deltaTime;
                // リロード完了処理.
                if (m_elapsedReloading < ReloadingTime && ReloadingTime <= reloadTime)
                {
                    m_bullet = BulletCapacity;
                    this._reloadItemUse = false;
                }
                m_elapsedReloading = reloadTime;
            }
        }

        /// <summary>
        /// リロード実行
        /// </summary>
        public bool Reload(bool forceImmediately = false)
        {
            // Completes the reload at once and fills the magazine, skipping the in-progress check.
            if (forceImmediately)
            {
                m_elapsedReloading = ReloadingTime;
                m_bullet = BulletCapacity;
                return true;
            }

            if(IsReloading())
            {
                return false;
            }

            // Only the timer restarts here; the magazine is filled later by TimeProgress when the
            // timer crosses ReloadingTime.
            m_elapsedReloading = 0;
            return true;
        }

        /// <summary>
        /// リロード中かどうか
        /// </summary>
        public bool IsReloading()
        {
            return GetReloadingProgress() < 1f;
        }

        /// <summary>
        /// リロードの進捗を取得
        /// リロードが終了していれば1.0を返す
        /// </summary>
        public float GetReloadingProgress()
        {
            // Divides elapsed time by the mod-adjusted total and keeps the result in 0 to 1: 0.75
            // seconds of a 1.5 second reload gives 0.5.
            return Mathf.Clamp01(m_elapsedReloading / ReloadingTime);
        }

        /// <summary>
        /// 攻撃可能かどうか
        /// リロード中かどうか
        /// 発射間隔が足りていないかどうか
        /// </summary>
        public bool CanAction()
        {
            // The bullet count is not part of this check.
            return ! IsReloading() && m_elapsedLastFire >= FireInterval;
        }

        /// <summary>
        /// 弾数が0かどうか
        /// 0:true
        /// 1以上:false
        /// </summary>
        public bool IsBulletEmpty()
        {
            // Negative counts also report empty.
            if( m_bullet > 0 )
            {
                return false;
            }
            return true;
        }

        public void EquipNotification()
        {
            // The magazine is emptied first so ForceReload passes its bullet check, and the
            // argument is true exactly when the flag reads 0, so both branches end in
            // UseReloadItem(false) followed by Reload().
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") == 0)
            {
                this.SetForceBulletEmpty();
                this.ForceReload(true);
            }
            else
            {
                this.SetForceBulletEmpty();
                this.ForceReload(false);   
            }
        }

        /// <summary>
        /// 攻撃実行
        /// ラッシュ時はリロードを完了させ、弾を消費しない
        /// </summary>
        public bool Action(bool rush = false)
        {
            // Rush completes any reload and refills before the checks, so only the fire interval
            // can block the shot, and the refilled magazine is not spent.
            if (rush)
            {
                m_elapsedReloading = ReloadingTime;
                m_bullet = BulletCapacity;
            }

            if (!CanAction())
            {
                return false;
            }

            // Restarting the fire timer makes the next CanAction wait a full FireInterval.
            m_elapsedLastFire = 0;
            // A capacity of 0 fires without counting or reloading bullets.
            if (this.BulletCapacity > 0)
            {
                if( ! rush )
                {
					m_bullet--;
                }
                if (m_bullet <= 0)
                {
                    // The result controls whether TimeProgress runs the reload timer while the
                    // flag is non-zero; Reload() then restarts the timer unless a reload is
                    // already running.
                    _reloadItemUse = UseReloadItem(rush);
                    Reload();
                }
            }
            return true;
        }

        /// <summary>
        /// 装備状態に変更があった場合は必ずコレを呼ぶ
        /// 影響するMODがなくても呼ぶ
        /// キャッシュを捨てるだけ
        /// </summary>
        public void SetDirty()
        {
            this.m_dirtyDamageMin = true;
            this.m_dirtyDamageMax = true;
            this.m_dirtyBulletCapacity = true;
            this.m_dirtyReloadingTime = true;
            this.m_dirtyFireInterval = true;
            this.m_dirtyRangeDistance = true;
            this.m_dirtyCriticalRate = true;

            // キャラクタ側を一括でDirtyにする
            if (this.m_owner != 0)
            {
                // The owner's cached values depend on its items, so they are invalidated in the
                // same call.
                GameManager.GetCharacterEntity(this.m_owner, true, false).SetDirty();
            }
        }

        /// <summary>
        /// リロードをなくして発砲できるようにする
        /// </summary>
        public void Reset()
        {
            // Both timers are set to their full values and the magazine is filled, so IsReloading
            // is false and CanAction holds at once.
            m_elapsedReloading = ReloadingTime;
            m_elapsedLastFire = FireInterval;
            m_bullet = BulletCapacity;
            this.SetDirty();
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Only the master record is restored, and only when the item table is loaded.
            if (MasterManager.Items != null)
            {
                this.m_mmItem = MasterManager.Items.Find(m_itemId);
            }
        }

        public void SetForceBulletEmpty()
        {
            // Used before ForceReload, which acts only on an empty magazine; no reload is started
            // here.
            m_bullet = 0;
        }

        public bool IsFullBullet()
        {
            // Compares against the mod-adjusted capacity, so adding a capacity mod to a full item
            // can make this false.
            if(m_bullet == BulletCapacity)
                return true;
            return false;
        }

        public int GetModTotalScore()
        {
            IReadOnlyList<ModEntity> modLst = this.GetModEntitys();
            // Adds up each attached mod's master Score; no mods gives 0.
            int totalScore = 0;

            foreach (var mod in modLst)
            {
                MmMod.Param modStatus = MasterManager.MmMod.Find(mod.ModId);
                totalScore += modStatus.Score;
            }
            return totalScore;
        }

        /// <summary>
        /// リロードアイテム使用
        /// </summary>
        /// <returns>アイテム使用可能:true</returns>
        private bool UseReloadItem(bool rush)
        {
            // 例外：ラッシュの場合
            if(rush)
            {
                // True means the reload may go ahead without taking a consumable now. The checks
                // run in this order: rush, a reload already paid for, the one item id exempted
                // below, and then the flag together with hard-core mode.
                return true;
            }

            // 強制装弾が向こう
            if(_reloadItemUse)
            {
                return true;
            }

            // 例外：MV999の場合
            if(ItemId == "VWID_C_MAME_CANNON")
            {
                return true;
            }


            bool use = false;

            // フラグチェック
            int protFlag = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001");
            // In hard-core mode a consumable is required even when the flag reads 0.
            bool isHardcore = Singleton<MenuManager>.Instance.HardCoreMode;

            // フラグがOn以外なら何もしないがtrueを返す（自動リロード）
            if( protFlag == 0 && ! isHardcore )
                return true;
            
            // リロードアイテム使用判定処理
            const string itemMachine = "DOID_EXTEND_ITEM_021";
            const string itemCannon = "DOID_EXTEND_ITEM_022"; 
            const string itemSe = "DOID_EXTEND_ITEM_023";
            string itemKey = "";

            // Each of three weapon categories maps to its own consumable id; any other category
            // maps to none, and the method returns false.
            switch (Categoly)
            {
                case WeaponCategoly.MACHINEGUN:
                    itemKey = itemMachine;
                    break;                    
                case WeaponCategoly.CANNON:
                    itemKey = itemCannon;
                    break;
                case WeaponCategoly.SE:
                    itemKey = itemSe;
                    break;                 
                default:
                    itemKey = "";
                    break;                                            
            }

            if(itemKey != "")
            {
                // 消費アイテムがあれば使用
                if(Singleton<InventoryManager>.Instance.GetStackInventoryCount(itemKey) > 0)
                {
                    // Exactly one unit is removed, and only when the stack count is positive; with
                    // none held, the result stays false.
                    Singleton<InventoryManager>.Instance.RemoveStackInventoryItem(itemKey, 1);
                    use = true;
                }
            }

            return use;
        }

        /// <summary>
        /// リロードを強制的に使用する
        /// casualReload = trueはフラグチェックを飛ばして処理できる。
        /// </summary>
        public void ForceReload(bool casualReload = false)
        {
            // Acts only on an empty magazine. With the flag non-zero the argument is ignored; with
            // it at 0, only casualReload lets the reload start.
            if(m_bullet == 0)
            {
                int flag = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001");

                if(flag != 0)
                {
                    _reloadItemUse = UseReloadItem(false);
                    Reload();
                }
                else
                {
                    if(casualReload)
                    {
                        _reloadItemUse = UseReloadItem(false);
                        Reload();
                    }
                }
            }
        }
    }
}
