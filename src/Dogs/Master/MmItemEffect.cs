/*
 * Stores item-effect rows. Each row names an effect id, the target it applies to, its effect type
 * and one integer value. MmItemEffect is the MasterData table over these rows and holds no logic
 * beyond storage.
 */
namespace Dogs.Master {
using System;
using Garvaren.Master;
using UnityEngine;

public class MmItemEffect : MasterData<MmItemEffect.Param>
{
    public MmItemEffect()
    : base()
    {
    }

    [Serializable]
    public class Param
    : IMasterDataParam
    {
        [SerializeField]
        private string m_itemEffectId;
        /// <summary>
        /// Id and ItemEffectId read the same field and always agree.
        /// </summary>
        public string Id { get { return m_itemEffectId; } }
        public string ItemEffectId { get { return m_itemEffectId; } }

        [SerializeField]
        private ItemEffectTarget m_effectTarget;
        public ItemEffectTarget EffectTarget { get { return m_effectTarget; } }

        [SerializeField]
        private ItemEffectType m_effectType;
        public ItemEffectType EffectType { get { return m_effectType; } }

        [SerializeField]
        private int m_effectValue;
        public int EffectValue { get { return m_effectValue; } }

        /// <summary>
        /// パラメータの初期化.
        /// </summary>
        /// <param name="itemEffectId">アイテム効果ID.</param>
        /// <param name="effectTarget">効果対象.</param>
        /// <param name="effectType">効果タイプ.</param>
        /// <param name="effectValue">効果値.</param>
        public Param(string itemEffectId
                    ,ItemEffectTarget effectTarget
                    ,ItemEffectType effectType
                    ,int effectValue)
        {
            // The target and type arrive already typed as enums, unlike MmItem, which casts raw
            // ints; no argument is checked.
            m_itemEffectId = itemEffectId;
            m_effectTarget = effectTarget;
            m_effectType = effectType;
            m_effectValue = effectValue;
        }
    }
}
}
