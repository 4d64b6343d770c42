/*
 * Weapon part that extends the shared vehicle-part state with ammunition, paint colour, camouflage
 * and dirt. It derives attack, accuracy and weight from its master record. Attack weapons
 * (anything not intercept or non-weapon) use the attack rarity constant, and intercept weapons use
 * the intercept one. Weight is recomputed here with its own cache rather than the base one, and
 * each hook clears that cache. The magazine is filled on creation, and cloning copies bullets,
 * colour, camouflage and dirt.
 */
using System;
using UnityEngine;

using Pritavex.Master;
using Pritavex.Character;

namespace Pritavex.Item
{
    [Serializable]
    public class ItemVehicleWeaponEntity : ItemVehicleBase, Battle.BattleBrainBase.IBattleCalculateSource, IColorable
    {
        /// <summary>
        /// Keys take the rarity plus one. The attack key is a percentage for attack and weight. The
        /// intercept key is a weight percentage and also flat accuracy points.
        /// </summary>
        private const string RARITY_ATTACK_FORMAT = "VW_RARITY_{0}_ATTACK_COEFFICIENT";
        private const string RARITY_INTERCEPT_FORMAT = "VW_RARITY_{0}_INTERCEPT_COEFFICIENT";

        [SerializeField]
        private int _colorIndex;

        [SerializeField]
        private bool _camouflagePaint;

        [SerializeField]
        private float _dirt;

        /// <summary>
        /// マスターデータです
        /// </summary>
        new public MmItemVehicleWeapon.Param MasterData { get { return (MmItemVehicleWeapon.Param)base.MasterData; } }

        /// <summary>
        /// 汚れです
        /// </summary>
        public float Dirt
        {
            get { return _dirt; }
        }

        #region VEHICLE_WEAPON_PARAM
        /// <summary>
        /// 色のインデックスです
        /// </summary>
        public int ColorIndex
        {
            get { return _colorIndex; }
            set { _colorIndex = value; }
        }

        /// <summary>
        /// 迷彩かどうかのフラグです
        /// </summary>
        public bool CamouflagePaint
        {
            get { return _camouflagePaint; }
            set { _camouflagePaint = value; }
        }

        /// <summary>
        /// マスターデータをセットします
        /// </summary>
        /// <param name="master">マスターデータ</param>
        protected override void SetMasterData(out IItemMaster master)
        {
            master = Core.Singleton<Core.MasterManager>.Instance.ItemVehicleWeapons.Find(_itemId);
        }

        /// <summary>
        /// 装填数
        /// </summary>
        [SerializeField]
        private int _bulletCount;

        /// <summary>
        /// 装填数を取得します
        /// </summary>
        public int BulletCount { get { return _bulletCount; } }

        /// <summary>
        /// 弾数制限がないパーツなら true
        /// </summary>
        public bool IsBulletInfinity { get { return MasterData.Magazine == 0; } }

        /// <summary>
        /// 発射可能かどうかを判定します
        /// </summary>
        public bool IsShotPossible() { return RequestDamagedCondition() != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN && (MasterData.Magazine == 0 || _bulletCount > 0); }

        /// <summary>
        /// 発射時に弾薬を使用する
        /// </summary>
        public void UseBullet()
        {
            // A magazine size of 0 means unlimited ammunition, so nothing is counted.
            if (IsBulletInfinity) { return; }
            // Firing with an empty magazine throws, so callers are expected to check
            // IsShotPossible first.
            if (_bulletCount <= 0) { throw new InvalidProgramException("Cannot use bullet. _bulletCount is 0."); }

            --_bulletCount;

            // Sets the tutorial flag once, under three conditions: the flag is still 0, the
            // relation flag is positive, and the remaining count is at or below a third of the
            // magazine rounded down. With a magazine of 10, the limit is 3.
            if (Core.Singleton<Core.GameManager>.Instance.GetIntegerFlag("SF_TUTORIAL_EVENT_0070_0010") == 0 && Core.Singleton<Core.GameManager>.Instance.GetIntegerFlag(Core.Const.IRONBASE_RELATION) > 0 && _bulletCount <= Mathf.FloorToInt(MasterData.Magazine / 3f))
            {
                Core.Singleton<Core.GameManager>.Instance.SetFlag("SF_TUTORIAL_EVENT_0070_0010", 1);
            }
        }

        /// <summary>
        /// 弾薬をすべて補充する
        /// </summary>
        public void ReloadBullets()
        {
            // For an unlimited weapon this stores 0, which IsShotPossible and UseBullet ignore.
            _bulletCount = MasterData.Magazine;
        }

        /// <summary>
        /// 弾薬を指定数補充する
        /// </summary>
        public void ReloadBullets(int num)
        {
            if (MasterData.Magazine <= 0) { return; }

            // Kept within 0 to Magazine. For example, 8 plus 5 in a 10-round magazine gives 10,
            // and a negative num removes rounds.
            _bulletCount = Mathf.Clamp(_bulletCount + num, 0, MasterData.Magazine);
        }

        /// <summary>
        /// [Arg]攻撃力
        /// </summary>
        public int Attack
        {
            get
            {
                // Alloys give a flat bonus per piece, added after the rarity percentage is
                // applied.
                int modAlloyAttack = (_modAlloyS * Core.Const.GetInt("MOD_S_ATTACK_ADD")) + (_modAlloyM * Core.Const.GetInt("MOD_M_ATTACK_ADD")) + (_modAlloyL * Core.Const.GetInt("MOD_L_ATTACK_ADD"));
                // Only attack weapons get the rarity percentage; all others use 100 percent.
                float rarityAttackCoefficient = 100.0f + (IsAttackWeapon() ? Core.Const.Get(string.Format(RARITY_ATTACK_FORMAT, _rarity + 1)) : 0);
                // Example: master 100 with a rarity constant of 15 gives 115, and an alloy bonus
                // of 6 makes 121.
                int atk = Mathf.CeilToInt(MasterData.Attack * (rarityAttackCoefficient / 100.0f) + modAlloyAttack);

                switch (RequestDamagedCondition())
                {
                    case BrokenVehiclePartUtils.DamagedCondition.NORMAL:
                        break;
                    case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
                        // Partial damage scales with a ceiling, so 121 at 0.8 gives 97. A large
                        // break drops attack to 0.
                        atk = Mathf.CeilToInt(atk * Core.Const.Get("BREAKAGE1_STATUS_CORRECTION"));
                        break;
                    case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
                        atk = Mathf.CeilToInt(atk * Core.Const.Get("BREAKAGE2_STATUS_CORRECTION"));
                        break;
                    case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
                        atk = 0;
                        break;
                    default:
                        throw new InvalidProgramException();
                }

                return atk;
            }
        }

        /// <summary>
        /// [Arg]命中率
        /// </summary>
        public int Accuracy
        {
            get
            {
                int raritySceptCoefficient = 0;
                // Only intercept weapons get the rarity bonus, and it is added as points rather
                // than as a percentage.
                if (IsInterceptWeapon())
                {
                    raritySceptCoefficient = Core.Const.GetInt(string.Format(RARITY_INTERCEPT_FORMAT, _rarity + 1));
                }

                return Mathf.CeilToInt(MasterData.Accuracy + raritySceptCoefficient);
            }
        }

        #endregion

        #region VEHICLE_WEAPON_PARAM

        /// <summary>
        /// 重量を更新する必要があるかどうかを表すフラグです
        /// </summary>
        [NonSerialized]
        private bool _dirtyWeight = true;

        /// <summary>
        /// キャッシュされた重量です
        /// </summary>
        [NonSerialized]
        private float _cacheWeight;

        /// <summary>
        /// 装備者の更新を要求する
        /// </summary>
        protected override void OnSetDirty()
        {
            // Only the weapon cache is cleared; Weight here does not read the base cache.
            _dirtyWeight = true;
        }

        /// <summary>
        /// 故障状態が変化したときの処理
        /// </summary>
        protected override void OnChangeDamageLevel()
        {
            base.OnChangeDamageLevel();
            _dirtyWeight = true;
        }

        /// <summary>
        /// 強化パーツを変更したときの処理を実装します
        /// </summary>
        protected override void OnChangeReinforceStep()
        {
            base.OnChangeReinforceStep();
            _dirtyWeight = true;
        }

        /// <summary>
        /// 強化合金を変更したときの処理
        /// </summary>
        protected override void OnChangeModAlloy()
        {
            base.OnChangeModAlloy();
            _dirtyWeight = true;
        }

        /// <summary>
        /// この部品の重量を取得します
        /// </summary>
        public override float Weight
        {
            get
            {
                // Uses its own cache instead of the base Weight, because this formula also applies
                // rarity and alloy factors.
                if (!_dirtyWeight) { return _cacheWeight; }

                float w = RegularWeight;
                float modAlloyCoefficient = 1.0f + (_modAlloyS * Core.Const.Get("MOD_S_WEIGHT_COEFFICIENT")) + (_modAlloyM * Core.Const.Get("MOD_M_WEIGHT_COEFFICIENT")) + (_modAlloyL * Core.Const.Get("MOD_L_WEIGHT_COEFFICIENT"));
                float rarityWeightCoefficient = 100.0f;
                // At most one of these two branches applies, since IsAttackWeapon excludes
                // intercept weapons.
                if (IsAttackWeapon())
                {
                    rarityWeightCoefficient += Core.Const.Get(string.Format(RARITY_ATTACK_FORMAT, _rarity + 1));
                }
                if (IsInterceptWeapon())
                {
                    rarityWeightCoefficient += Core.Const.Get(string.Format(RARITY_INTERCEPT_FORMAT, _rarity + 1));
                }
                // Rarity is applied first, then reinforcement is added, then the alloy coefficient
                // multiplies the total including reinforcement. Master 10 with a rarity constant
                // of 20 gives 12. Step 2 at 0.5 per step gives 13, and an alloy coefficient of 1.1
                // gives 14.3.
                w *= rarityWeightCoefficient / 100.0f;

                w = GetReinforceWeight(w);
                w *= modAlloyCoefficient;

                _dirtyWeight = false;
                _cacheWeight = w;

                return w;
            }
        }

        /// <summary>
        /// 定常状態の重量を取得します
        /// </summary>
        protected override float RegularWeight
        {
            get
            {
                return MasterData.Weight;
            }
        }

        /// <summary>
        /// 定常状態の防御力を取得します
        /// </summary>
        protected override int RegularDefence
        {
            get
            {
                return MasterData.Defence;
            }
        }

        /// <summary>
        /// 防御力の最大値を取得します
        /// </summary>
        protected override int LimitDefence
        {
            get
            {
                return MasterData.DefenceMax;
            }
        }

        #endregion

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        public static ItemVehicleWeaponEntity Create(string itemId, int minRarity = 0, int maxRarity = 4)
        {
            return new ItemVehicleWeaponEntity(itemId, minRarity, maxRarity);
        }

        /// <summary>
        /// クローンを作成するメソッド (破壊・強化の状態も引き継がれます)
        /// </summary>
        /// <param name="modifyItemId">クローンのベースとなるItemId  (nullは現在のItemIdを使用)</param>
        /// <returns>クローンしたインスタンス</returns>
        public override ItemVehicleBase Clone(string modifyItemId = null)
        {
            return new ItemVehicleWeaponEntity(this, modifyItemId);
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="itemId">インスタンスに設定するItemId</param>
        protected ItemVehicleWeaponEntity(string itemId, int minRarity = 0, int maxRarity = 4) : base(itemId, minRarity, maxRarity)
        {
            // 最大弾数
            ReloadBullets();
        }

        /// <summary>
        /// Clone()用のコンストラクタ<br />
        /// EntityIdを引き継がないため、別のインスタンスとして他アイテム同様に扱える
        /// </summary>
        /// <param name="src">複製元のインスタンス</param>
        /// <param name="modifyItemId">複製元のItemIdを変更する場合にコピーしたItemIdを指定します (clone時に強化状態を引き継ぐ)</param>
        protected ItemVehicleWeaponEntity(ItemVehicleWeaponEntity src, string modifyItemId = null) : base(src, modifyItemId)
        {
            // Bullets are copied rather than refilled, unlike in the creating constructor.
            _bulletCount = src._bulletCount;
            _colorIndex = src._colorIndex;
            _camouflagePaint = src._camouflagePaint;
            _dirt = src._dirt;
        }

        /// <summary>
        /// 戦車装備が攻撃用の装備かどうかを判定します
        /// </summary>
        public bool IsAttackWeapon()
        {
            // Any range shape other than intercept and non-weapon counts as an attack weapon.
            return (MasterData.RangeShapeType != RangeShapeType.INTERCEPT) && (MasterData.RangeShapeType != RangeShapeType.NOT_WEAPON);
        }

        /// <summary>
        /// 戦車装備がインターセプト用の装備かどうかを判定します
        /// </summary>
        private bool IsInterceptWeapon()
        {
            return (MasterData.RangeShapeType == RangeShapeType.INTERCEPT);
        }
        /// <summary>
        /// 汚れを落とす
        /// </summary>
        public void Wash()
        {
            _dirt = 0.0f;
        }

        /// <summary>
        /// 汚れを加算する
        /// </summary>
        public void AddDirt(float add)
        {
            float tmp = _dirt + add;
            // Dirt stays within 0 to 30000, so a negative add cleans partly but never goes below
            // 0.
            _dirt = Mathf.Clamp(tmp, 0.0f, 30000);
        }

        // 汚れ取得
        public float GetDirt()
        {
            return Dirt;
        }

        // 迷彩取得
        public bool IsCamouflagePaint()
        {
            return CamouflagePaint;
        }

        // 車体種別IDの取得
        public string GetChassisId()
        {
            if (GetOwner() == null)
            {
                // Without an owner vehicle, a fixed default chassis id is returned.
                return "CHASSIS_TYPE10_005";
            }
            else
            {
                // GetOwner is called again here, so the vehicle is looked up a second time.
                return GetOwner().ChassisId;
            }
        }

        // カラーインデックスIDの取得
        public int GetColorIndex()
        {
            return ColorIndex;
        }
    }
}
