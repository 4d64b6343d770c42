/*
 * Engine part that adds a load capability to the shared vehicle-part state. The load capability is
 * read from the engine master record and scaled by the alloy counts and a rarity percentage. The
 * value is cached, and each base hook plus OnSetDirty clears that cache after the base work has
 * run. Regular weight uses the same rarity percentage, while defence and its limit come straight
 * from the master record.
 */
using System;
using UnityEngine;

using Pritavex.Master;
using Pritavex.Character;

namespace Pritavex.Item
{
    [Serializable]
    public class ItemVehicleEngineEntity : ItemVehicleBase
    {
        private const string RARITY_ENGINE_FORMAT = "VW_RARITY_{0}_ENGINE_COEFFICIENT";
        /// <summary>
        /// Each alloy raises load capability by a fixed share: 1%, 2% or 3% for each S, M or L
        /// alloy.
        /// </summary>
        private const float MOD_S_LC_COEFFICIENT = 0.01f;
        private const float MOD_M_LC_COEFFICIENT = 0.02f;
        private const float MOD_L_LC_COEFFICIENT = 0.03f;

        /// <summary>
        /// アイテムのマスターデータです
        /// </summary>
        new public MmItemVehicleEngine.Param MasterData { get { return (MmItemVehicleEngine.Param)base.MasterData; } }

        /// <summary>
        /// マスターデータをセットします
        /// </summary>
        /// <param name="master">マスターデータ</param>
        protected override void SetMasterData(out IItemMaster master)
        {
            master = Core.Singleton<Core.MasterManager>.Instance.ItemVehicleEngines.Find(_itemId);
        }

        #region VEHICLE_WEAPON_PARAM
        /// <summary>
        /// 積載量を更新する必要があるかどうかを表すフラグです
        /// </summary>
        [NonSerialized]
        private bool _dirtyLoadCapability = true;

        /// <summary>
        /// キャッシュされた積載量です
        /// </summary>
        [NonSerialized]
        private float _cacheLoadCapability = float.NaN;

        /// <summary>
        /// 装備者の更新を要求する
        /// </summary>
        protected override void OnSetDirty()
        {
            // Only the load cache is cleared here; SetDirty in the base already marks the base
            // weight dirty.
            _dirtyLoadCapability = true;
        }

        /// <summary>
        /// 故障状態が変化したときの処理
        /// </summary>
        protected override void OnChangeDamageLevel()
        {
            base.OnChangeDamageLevel();
            // Damage does not enter the load formula, but the cache is still cleared here.
            _dirtyLoadCapability = true;
        }

        /// <summary>
        /// 強化パーツを変更したときの処理を実装します
        /// </summary>
        protected override void OnChangeReinforceStep()
        {
            base.OnChangeReinforceStep();
            _dirtyLoadCapability = true;
        }

        /// <summary>
        /// 強化合金を変更したときの処理
        /// </summary>
        protected override void OnChangeModAlloy()
        {
            base.OnChangeModAlloy();
            _dirtyLoadCapability = true;
        }

        /// <summary>
        /// 積載量を取得します
        /// </summary>
        public float LoadCapability
        {
            get
            {
                if (!_dirtyLoadCapability) { return _cacheLoadCapability; }

                // Example: 2 S alloys and 1 M alloy give 1.04. A rarity constant of 10 gives 1.1,
                // so a master value of 100 yields 114.4.
                float modAlloyCoefficient = 1.0f + (_modAlloyS * MOD_S_LC_COEFFICIENT) + (_modAlloyM * MOD_M_LC_COEFFICIENT) + (_modAlloyL * MOD_L_LC_COEFFICIENT);
                // The constant key uses the rarity plus one, and the value is read as a percentage
                // added to 100.
                float rarityCoefficient = (100 + Core.Const.Get(string.Format(RARITY_ENGINE_FORMAT, _rarity + 1))) / 100;
                float lc = MasterData.LoadCapability * modAlloyCoefficient * rarityCoefficient;

                _dirtyLoadCapability = false;
                _cacheLoadCapability = lc;

                return lc;
            }
        }

        /// <summary>
        /// 定常状態の重量を取得します
        /// </summary>
        protected override float RegularWeight
        {
            get
            {
                // Not cached here; the base Weight getter caches the result after adding
                // reinforcement.
                float rarityCoefficient = (100 + Core.Const.Get(string.Format(RARITY_ENGINE_FORMAT, _rarity + 1))) / 100;
                return MasterData.Weight * rarityCoefficient;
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
        public static ItemVehicleEngineEntity Create(string itemId, int minRarity = 0, int maxRarity = 4)
        {
            // The base constructor rolls the rarity between minRarity and maxRarity.
            return new ItemVehicleEngineEntity(itemId, minRarity, maxRarity);
        }

        /// <summary>
        /// クローンを作成するメソッド (破壊・強化の状態も引き継がれます)
        /// </summary>
        /// <param name="modifyItemId">クローンのベースとなるItemId  (nullは現在のItemIdを使用)</param>
        /// <returns>クローンしたインスタンス</returns>
        public override ItemVehicleBase Clone(string modifyItemId = null)
        {
            // Hands this instance to the copying constructor, so damage, reinforcement, alloys and
            // owner carry over.
            return new ItemVehicleEngineEntity(this, modifyItemId);
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="itemId">インスタンスに設定するItemId</param>
        protected ItemVehicleEngineEntity(string itemId, int minRarity = 0, int maxRarity = 4) : base(itemId, minRarity, maxRarity)
        {
        }

        /// <summary>
        /// Clone()用のコンストラクタ<br />
        /// EntityIdを引き継がないため、別のインスタンスとして他アイテム同様に扱える
        /// </summary>
        /// <param name="src">複製元のインスタンス</param>
        /// <param name="modifyItemId">複製元のItemIdを変更する場合にコピーしたItemIdを指定します (clone時に強化状態を引き継ぐ)</param>
        protected ItemVehicleEngineEntity(ItemVehicleBase src, string modifyItemId = null) : base(src, modifyItemId)
        {
        }
    }
}
