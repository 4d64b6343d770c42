/*
 * Makes an item instance backed by the enemy-action table instead of the item table, attaches the
 * action's special mods at construction, and keeps the enemy-action record and m_mmItem pointing
 * at the same data.
 */
using System;
using Dogs.Core;
using Dogs.Master;
using UnityEngine;

namespace Dogs.Item
{
    [Serializable]
    public class EnemyActEntity : ItemEntity, ISerializationCallbackReceiver
    {
        // 敵行動はアクション順保持のためにパラメータ配置
        public int LocatorOrder;

        [NonSerialized]
        MmEnemyAct.Param m_mmEnemyAct;

        public MmEnemyAct.Param GetMmEnemyAct()
        {
            return m_mmEnemyAct;
        }

        protected EnemyActEntity()
        {
        }

        /// <summary>
        /// base(actId) already dispatches to the ResetMasterData override below, so inherited setup
        /// such as FixedRarity and FireInterval reads the enemy-action record.
        /// </summary>
        public EnemyActEntity(string actId)
            : base(actId)
        {
            ResetMasterData(m_itemId);

            // 特殊MODを付与
            for (int i = 0; i < m_mmEnemyAct.SpecialMods.Count; i++)
            {
                var mmMod = MasterManager.MmMod.Find(m_mmEnemyAct.SpecialMods[i]);
                AddModEntity(new ModEntity(mmMod.ModId));
            }
        }

        protected override void ResetMasterData(string id)
        {
            m_mmEnemyAct = MasterManager.EnemyActs.Find(id);
            m_mmItem = m_mmEnemyAct;
        }

        #region Implementation of ISerializationCallbackReceiver

        /// <summary>
        /// Both m_mmEnemyAct and m_mmItem are restored here after deserialization.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Re-listing the interface makes this method replace ItemEntity's OnAfterDeserialize
            // for this type, so it has to restore m_mmItem itself.
            m_mmEnemyAct = MasterManager.EnemyActs.Find(m_itemId);
            m_mmItem = m_mmEnemyAct;
        }

        #endregion
    }
}
