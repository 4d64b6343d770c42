/*
 * Holds the state shared by vehicle parts: damage level, reinforcement step, counts of S, M and L
 * alloys, and the id of the owning vehicle. Weight and defence are derived from this state plus
 * the abstract regular values each subclass supplies. Each state change goes through a hook
 * (OnChangeDamageLevel, OnChangeReinforceStep, OnChangeModAlloy) that marks the cached weight
 * dirty and calls SetDirty on the owner vehicle found through GameManager. Subclasses override
 * these hooks to drop their own caches as well. Rarity is rolled once in the constructor from
 * weighted constants, and the clone constructor copies damage, owner, reinforcement and alloys
 * from the source.
 */
using System;
using System.Linq;
using UnityEngine;

using Pritavex.Master;
using Pritavex.Character;

namespace Pritavex.Item
{
    [Serializable]
    public abstract class ItemVehicleBase : ItemEntityBase, VehicleEntity.IVehicleOwnership, BrokenVehiclePartUtils.IBrokenVhiclePart
    {
        #region FIELD
        /// <summary>
        /// Filled with the rarity index plus one, so rarity 0 reads the constant numbered 1.
        /// </summary>
        private const string RARITY_PROBABILITY_FORMAT = "VW_RARITY_{0}_PROBABILITY";

        /// <summary>
        /// 現在の故障状態です
        /// </summary>
        [SerializeField]
        protected int _damagedLevel;

        /// <summary>
        /// 所持している車両
        /// </summary>
        [SerializeField]
        private string _owner;

        /// <summary>
        /// 強化合金 S
        /// </summary>
        [SerializeField]
        protected int _modAlloyS;

        /// <summary>
        /// 強化合金 M
        /// </summary>
        [SerializeField]
        protected int _modAlloyM;

        /// <summary>
        /// 強化合金 L
        /// </summary>
        [SerializeField]
        protected int _modAlloyL;

        /// <summary>
        /// 強化段階 防御力と重量に関係する
        /// </summary>
        [SerializeField]
        protected int _reinforceStep = 0;
        #endregion

        #region PROPERTY

        /// <summary>
        /// 定常状態の重量を取得します
        /// </summary>
        protected abstract float RegularWeight { get; }

        /// <summary>
        /// 定常状態の防御力を取得します
        /// </summary>
        protected abstract int RegularDefence { get; }

        /// <summary>
        /// 防御力の最大値を取得します
        /// </summary>
        protected abstract int LimitDefence { get; }
        #endregion

        #region ABSTRACT_METHOD

        /// <summary>
        /// 装備者の更新を要求する
        /// </summary>
        protected abstract void OnSetDirty();

        /// <summary>
        /// クローンを作成するメソッド (破壊・強化の状態も引き継がれます)
        /// </summary>
        /// <param name="itemId">クローンのベースとなるItemId  (nullは現在のItemIdを使用)</param>
        /// <returns>クローンしたインスタンス</returns>
        public abstract ItemVehicleBase Clone(string itemId = null);
        #endregion

        #region IMPLEMENTS

        /// <summary>
        /// 強化レベルを取得します
        /// </summary>
        public int ReinforceStep
        {
            get { return _reinforceStep; }
        }

        public int ModAlloyS
        {
            get { return _modAlloyS; }
        }
        public int ModAlloyM
        {
            get { return _modAlloyM; }
        }
        public int ModAlloyL
        {
            get { return _modAlloyL; }
        }
        #endregion

        /// <summary>
        /// 装備者の更新を要求します
        /// </summary>
        public void SetDirty()
        {
            // Unlike the change hooks, this also runs the subclass OnSetDirty, so subclass caches
            // are cleared before the owner vehicle is marked dirty.
            _dirtyBaseWeight = true;
            OnSetDirty();

            // 所持者のSetDirty
            if (!string.IsNullOrEmpty(_owner))
            {
                Core.Singleton<Core.GameManager>.Instance.GetVehicleEntity(_owner, false).SetDirty();
            }
        }

        /// <summary>
        /// 故障状態が変化したときの処理
        /// </summary>
        protected virtual void OnChangeDamageLevel()
        {
            _dirtyBaseWeight = true;

            // 所持者のSetDirty
            if (!string.IsNullOrEmpty(_owner))
            {
                Core.Singleton<Core.GameManager>.Instance.GetVehicleEntity(_owner, false).SetDirty();
            }
        }

        /// <summary>
        /// 強化パーツを変更したときの処理を実装します
        /// </summary>
        protected virtual void OnChangeReinforceStep()
        {
            _dirtyBaseWeight = true;

            // 所持者のSetDirty
            if (!string.IsNullOrEmpty(_owner))
            {
                Core.Singleton<Core.GameManager>.Instance.GetVehicleEntity(_owner, false).SetDirty();
            }
        }

        /// <summary>
        /// 強化合金を変更したときの処理
        /// </summary>
        protected virtual void OnChangeModAlloy()
        {
            _dirtyBaseWeight = true;

            // 所持者のSetDirty
            if (!string.IsNullOrEmpty(_owner))
            {
                Core.Singleton<Core.GameManager>.Instance.GetVehicleEntity(_owner, false).SetDirty();
            }
        }

        /// <summary>
        /// 現在の故障状態です
        /// </summary>
        public int DamagedLevel
        {
            get
            {
                return _damagedLevel;
            }
            private set
            {
                // While the event script engine is in exclusive mode the assignment is dropped
                // entirely, so AddDamageLevel and RequestRepair have no effect during that time.
                if (Core.Singleton<ScriptEngine.EventScriptEngine>.Instance.IsInExclusiveMode)
                {
                    // 故障させてはいけない
                }
                else
                {
                    if (_damagedLevel != value)
                    {
                        // The hook fires only on a real change, and it runs before the field is
                        // written.
                        OnChangeDamageLevel();
                    }
                    _damagedLevel = value;
                }
            }
        }

        /// <summary>
        /// この部品の重量を取得します
        /// </summary>
        public virtual float Weight
        {
            get
            {
                // The cache is refilled only here and is cleared by SetDirty and the change hooks.
                // The initial NaN is never returned because the flag starts true.
                if (!_dirtyBaseWeight) { return _cacheBaseWeight; }
                // basweightを更新
                var w = GetReinforceWeight(RegularWeight);

                // basweightをキャッシュ
                _dirtyBaseWeight = false;
                _cacheBaseWeight = w;

                return w;
            }
        }

        // 強化ウエイトを取得する
        public float GetReinforceWeight(float baseWeight)
        {
            // ここで重量を増減させる
            float w = baseWeight; 
            // A positive step adds the plus constant per step. Zero and negative steps add the
            // absolute step times the minus constant, so step 0 adds nothing. For example, base 10
            // with step 3 and a plus constant of 0.5 gives 11.5.
            if (_reinforceStep > 0)
            {
                w += _reinforceStep * Core.Const.Get("REINFORCE+_WEIGHT");
            }
            else
            {
                w += Mathf.Abs(_reinforceStep) * Core.Const.Get("REINFORCE-_WEIGHT");
            }
            return w;
        }

        /// <summary>
        /// この部品の防御力を取得します
        /// </summary>
        public int Defence
        {
            get
            {
                // The reinforcement bonus is added first, then the damage correction is applied
                // with floor. Regular 40, step 2 and a per-step bonus of 5 give 50, and a
                // small-broken factor of 0.8 turns that into 40.
                int defence = RegularDefence;
                if (_reinforceStep > 0)
                {
                    defence += _reinforceStep * Core.Const.GetInt("REINFORCE+_DEFENCE");
                }
                else
                {
                    defence += Mathf.Abs(_reinforceStep) * Core.Const.GetInt("REINFORCE-_DEFENCE");
                }
                switch (RequestDamagedCondition())
                {
                    case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
                        defence = Mathf.FloorToInt(defence * Core.Const.Get("BREAKAGE1_STATUS_CORRECTION"));
                        return defence;
                    case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
                        defence = Mathf.FloorToInt(defence * Core.Const.Get("BREAKAGE2_STATUS_CORRECTION"));
                        return defence;
                    case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
                        defence = Mathf.FloorToInt(defence * Core.Const.Get("BREAKAGE2_STATUS_CORRECTION"));
                        return defence;
                    case BrokenVehiclePartUtils.DamagedCondition.NORMAL:
                        return defence;
                    default:
                        // Any condition outside the four known ones is treated as a program error.
                        throw new InvalidProgramException();
                }
            }
        }

        #region BASE_WEIGHT
        /// <summary>
        /// basweightを更新する必要があるかどうかを表すフラグです
        /// </summary>
        [NonSerialized]
        private bool _dirtyBaseWeight = true;

        /// <summary>
        /// キャッシュされたbasweightです
        /// </summary>
        [NonSerialized]
        private float _cacheBaseWeight = float.NaN;

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="itemId">インスタンスに設定するItemId</param>
        protected ItemVehicleBase(string itemId, int minRarity = 0, int maxRarity = 4) : base(itemId)
        {
            // Rarity is rolled once at creation, within minRarity to maxRarity inclusive.
            _rarity = LotRarity(minRarity, maxRarity);
        }

        /// <summary>
        /// Clone()用のコンストラクタ<br />
        /// EntityIdを引き継がないため、別のインスタンスとして他アイテム同様に扱える
        /// </summary>
        /// <param name="src">複製元のインスタンス</param>
        /// <param name="modifyItemId">複製元のItemIdを変更する場合にコピーしたItemIdを指定します (clone時に強化状態を引き継ぐ)</param>
        protected ItemVehicleBase(ItemVehicleBase src, string modifyItemId = null) : base(src, modifyItemId)
        {
            _damagedLevel = src._damagedLevel;
            // The owner id is copied too, so GetOwner on the clone reports the same vehicle until
            // SetOwner is called on it.
            _owner = src._owner;
            _reinforceStep = src._reinforceStep;
            _modAlloyS = src._modAlloyS;
            _modAlloyM = src._modAlloyM;
            _modAlloyL = src._modAlloyL;
        }

        /// <summary>
        /// 強化合金 S を適用する
        /// </summary>
        /// <param name="count"></param>
        public void ApplyModAlloyS(int count)
        {
            // Counts are added without limits; a negative count removes alloys and can take the
            // total below zero.
            _modAlloyS += count;
            OnChangeModAlloy();
        }

        /// <summary>
        /// 強化合金 M を適用する
        /// </summary>
        /// <param name="count"></param>
        public void ApplyModAlloyM(int count)
        {
            _modAlloyM += count;
            OnChangeModAlloy();
        }

        /// <summary>
        /// 強化合金 L を適用する
        /// </summary>
        /// <param name="count"></param>
        public void ApplyModAlloyL(int count)
        {
            _modAlloyL += count;
            OnChangeModAlloy();
        }

        /// <summary>
        /// この戦車装備を所持している車両を取得
        /// </summary>
        public VehicleEntity GetOwner()
        {
            if (!string.IsNullOrEmpty(_owner))
            {
                return Core.Singleton<Core.GameManager>.Instance.GetVehicleEntity(_owner, false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 所持する車両を変更します
        /// </summary>
        /// <param name="newOwner">変更する所持車両です</param>
        void VehicleEntity.IVehicleOwnership.SetOwner(VehicleEntity newOwner)
        {
            // A null vehicle clears the owner. After that, GetOwner returns null and the hooks
            // notify no vehicle.
            _owner = newOwner?.EntityId;
        }

        /// <summary>
        /// 故障状態を加算します
        /// </summary>
        /// <param name="damage"></param>
        public void AddDamageLevel(int damage)
        {
            // Damage is kept within 0 to 150. For example, 140 plus 20 stores 150, and a negative
            // value repairs but never goes below 0.
            DamagedLevel = Mathf.Clamp(_damagedLevel + damage, 0, 150);
        }

        /// <summary>
        /// 現在の破損状態を取得する
        /// </summary>
        /// <returns>現在の破損状態</returns>
        public BrokenVehiclePartUtils.DamagedCondition RequestDamagedCondition()
        {
            return BrokenVehiclePartUtils.GetDamagedCondition(this);
        }

        /// <summary>
        /// 故障状態を要求する
        /// </summary>
        public void RequestRepair(BrokenVehiclePartUtils.DamagedCondition condition)
        {
            // Sets the level directly to the value BrokenVehiclePartUtils maps the condition to,
            // through the same guarded setter that damage uses.
            DamagedLevel = BrokenVehiclePartUtils.DamagedConditionToDamagedLevel(condition);
        }


        public string GetName()
        {
            string name = "";
            // Only engine and weapon parts get a public name here; any other subclass gets an
            // empty string.
            if(this is ItemVehicleEngineEntity)
            {
                name = (this as ItemVehicleEngineEntity).MasterData.PublicName;
            }
            else if (this is ItemVehicleWeaponEntity)
            {
                name = (this as ItemVehicleWeaponEntity).MasterData.PublicName;
            }
            return name;
        }
        public int GetDefense()
        {
            return Defence;
        }
        public int GetDamagedLevel()
        {
            return DamagedLevel;
        }

        public static int LotRarity(int min = 0, int max = 4)
        {

            // The candidate rarities are min to max inclusive, and each is weighted by its own
            // probability constant.
            int[] index = Enumerable.Range(min, max - min + 1).ToArray();
            int[] probability = index.Select(x => Core.Const.GetInt(string.Format(RARITY_PROBABILITY_FORMAT, x + 1))).ToArray();

            var sum = probability.Sum(x => x);
            // With ints, UnityEngine.Random.Range excludes the upper bound, so the roll is 0 to
            // sum minus 1. With weights 50, 30 and 20 for rarities 0 to 2, a roll of 65 passes 50
            // and stops under 80, giving rarity 1.
            var result = UnityEngine.Random.Range(0, sum);

            int prev = 0;
            int resultIndex = -1;
            for (int i = 0; i < probability.Length; i++)
            {
                prev += probability[i];
                if (result < prev)
                {
                    resultIndex = index[i];
                    break;
                }
            }

            // 例外対応
            if (resultIndex < min || max < resultIndex)
            {
                resultIndex = min;
            }

            return resultIndex;
        }


        public bool CanReinforceableTo(int step)
        {
            // 強化値を増やす場合(Add
            if (step > 0)
            {
                // Checks an absolute step, not an increment. A positive step is allowed while
                // regular defence plus the step bonus stays within LimitDefence, and step 0 always
                // passes.
                int defence = step * Core.Const.GetInt("REINFORCE+_DEFENCE");
                return (RegularDefence + defence <= LimitDefence);
            }
            // 強化値を減らす場合(Sub
            else if (step < 0)
            {
                int defence = step * Core.Const.GetInt("REINFORCE+_DEFENCE");
                // A negative step is allowed while regular defence, minus 20 percent of it
                // truncated, plus the negative bonus stays at or above 0. Regular 50 with a
                // per-step value of 5 allows step -7 (50-10-35=5) but not -9 (50-10-45=-5).
                return (RegularDefence - (int)(RegularDefence * 0.2f) + defence >= 0);
            }
            else
            {
                return true;
            }
        }

        public void Reinforce(int step)
        {
            if (CanReinforceableTo(step))
            {
                // Replaces the step rather than adding to it; a refused step leaves the part
                // unchanged and gives no signal.
                _reinforceStep = step;
                OnChangeReinforceStep();
            }
        }

        #endregion

    }
}
