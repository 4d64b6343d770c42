/*
 * Represents scrap as an item measured by weight rather than by count. The weight is kept as a
 * float and shown with two decimals and a "t" suffix. The master record is looked up among the
 * human-other items by the sub id. Instances come from Create, which splits an item id of the form
 * sub id, double underscore, weight into the id and the starting weight.
 */
using System;
using UnityEngine;

using Pritavex.Master;
using Pritavex.Character;

namespace Pritavex.Item
{
    [Serializable]
    public class ItemScrapEntity : ItemHumanOtherEntity, Battle.BattleBrainBase.IBattleCalculateSource
    {
        [SerializeField]
        private float _weight;

        protected override void SetMasterData(out IItemMaster master)
        {
            master = Core.Singleton<Core.MasterManager>.Instance.ItemHumanOthers.Find(_itemId);
        }

        public float Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
            }
        }

        public void IncreaseWeight(float weight)
        {
            _weight += weight;
        }

        /// <summary>
        /// Subtracts without clamping, so the weight can go negative. It returns true once the
        /// remainder is under 0.01: 1.00 minus 0.995 leaves 0.005 and reports the scrap as used up.
        /// </summary>
        public bool DecreaseWeight(float weight)
        {
            _weight -= weight;

            return _weight < 0.01f;
        }

        /// <summary>
        /// アイテム数を表示用文字列として取得する実装です
        /// </summary>
        /// <param name="count">アイテム数</param>
        /// <returns>アイテム数を表示用文字列</returns>
        public override string GetCountString(float count)
        {
            return string.Format("{0:0.00}t", count);
        }

        /// <summary>
        /// ItemScrapEntityのインスタンスを生成するメソッド
        /// </summary>
        /// <param name="itemId">生成するScrap種別のItemId<br />
        /// "SCRAP_A__123_45"形式</param>
        /// <returns>生成したItemScrapEntity</returns>
        public static ItemHumanOtherEntity Create(string itemId)
        {
            ItemScrapEntity instance = new ItemScrapEntity();

            var index = itemId.IndexOf("__");
            // Rejects ids with no separator or with the separator at position 0, and ids with
            // nothing after it. "X__5" passes (index 1, length 4), while "AB__" fails because
            // length 4 is below index 2 plus 3.
            if (index < 1 || itemId.Length < 4 || itemId.Length < (index + 3))
            {
                throw new System.ArgumentException(string.Format("Invalid itemId as ItemScrapEntity. itemId='{0}'", itemId), "itemId");
            }

            var subId = itemId.Substring(0, index);
            // Underscores after the separator become decimal points, so "SCRAP_A__123_45" gives
            // sub id "SCRAP_A" and weight 123.45. float.Parse uses the invariant culture.
            var weightString = itemId.Substring(index + 2).Replace("_", ".");

            instance._itemId = subId;
            // The entity id is the bare sub id, so every scrap of one kind gets the same entity
            // id.
            instance._entityId = subId;
            instance._weight = float.Parse(weightString, System.Globalization.CultureInfo.InvariantCulture);

            return instance;
        }
    }
}
