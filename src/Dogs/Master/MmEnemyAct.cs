/*
 * Defines enemy actions as a special kind of item row. MmEnemyAct.Param derives from MmItem.Param
 * and passes its firing and damage arguments to the base constructor. Every item-only column, such
 * as price, names, icons and stock counts, is filled with zero or an empty string. On top of that
 * it adds a motion number, a turn flag, a filtered list of special mods and a fixed list of three
 * sub-actions. The base getters read an act's firing data the same way they read an item's.
 */
namespace Dogs.Master {
using System;
using System.Collections.Generic;
using UnityEngine;

public class MmEnemyAct : Garvaren.Master.MasterData<MmEnemyAct.Param>
{
    public MmEnemyAct()
    {
    }

    [Serializable]
    public class Param : MmItem.Param, Garvaren.Master.IMasterDataParam
    {
        [SerializeField]
        private int m_motionNumber;
        public int MotionNumber { get { return m_motionNumber; } }

        [SerializeField]
        private string[] m_specialMods;
        /// <summary>
        /// ActId reads the inherited item id, which the constructor fills with actId.
        /// </summary>
        public string ActId { get { return ItemId; } }

        [SerializeField]
        private bool m_turnToward;
        public bool TurnToward { get { return m_turnToward; } }

        /// <summary>
        /// Holds between zero and three entries, because the constructor drops empty mods.
        /// </summary>
        public IReadOnlyList<string> SpecialMods { get { return m_specialMods; } }

        [SerializeField]
        private string[] m_subActions;
        public IReadOnlyList<string> SubActions { get { return m_subActions; } }

        /// <summary>
        /// The act id goes into the base itemId slot and fxId into actionFxId, so ActId, Id and
        /// ItemId return the act id and the inherited FxId returns fxId. The base category is fixed
        /// at 5 and the item type at 0.
        /// </summary>
        public Param(
            string actId,
            string fxId,
            int motionNumber,
            bool turnToward,
            int damageMin,
            int damageMax,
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
            string mod0,
            string mod1,
            string mod2,
            string subActions0,
            string subActions1,
            string subActions2
        ) : base(
            actId,
            5, //categoly
            0,
            "",
            fxId,
            0, //price
            0, //customType
            0, //fixedRarity
            0, //fixedPfValue
            damageMin,
            damageMin,
            damageMax,
            damageMax,
            bulletCapacity,
            reloadingTime,
            fireInterval,
            fireType,
            rangeDistance,
            fireAmplitude,
            fireOnece,
            rangeType,
            rangeSize,
            bulletType,
            penetrate,
            criticalRate,
            hitOpponents,
            hitFriends,
            0f, //rushDamageCoef,
            0f, //rushGaugeValue,
            0, //equipableDogType
            0, //hpAdd
            0f, //hpAddCoef
            "", //itemEffectId
            0, //maxItemCount
            0, //hardCoreModeMaxItemCount
            "", //dlcFlag
            "", //iconFocusName
            "", //iconDefocusName
            "", //publicNameJpn,
            "", //sortNameJpn,
            "", //publicNameEng,
            "", //sortNameEng,
            "", //publicNameChn,
            "", //sortNameChn,
            "", //publicNameKor,
            "", //sortNameKor,
            "", //publicNameChn_s,
            "", //sortNameChn_s,
            "", //descriptionJpn
            "", //descriptionEng
            "", //descriptionChn
            "", //descriptionKor
            "" //descriptionChn_s
        )
        {
            m_motionNumber = motionNumber;
            m_turnToward = turnToward;

            // Null or empty mods are skipped, so mod0 "a", mod1 "" and mod2 "b" give SpecialMods
            // ["a", "b"], with the survivors kept in order.
            var modList = new List<string>();
            if (!string.IsNullOrEmpty(mod0)) {
                modList.Add(mod0);
            }
            if (!string.IsNullOrEmpty(mod1)) {
                modList.Add(mod1);
            }
            if (!string.IsNullOrEmpty(mod2)) {
                modList.Add(mod2);
            }
            m_specialMods = modList.ToArray();

            // Sub-actions are not filtered: the array always has three entries in argument order,
            // and null or empty ones keep their slots.
            var subActionList = new List<string>();
            subActionList.Add(subActions0);
            subActionList.Add(subActions1);
            subActionList.Add(subActions2);
            m_subActions = subActionList.ToArray();
        }
    }
}
}
