/*
 * One mod attached to an item: a saved mod master id plus a random per-instance entity id, so two
 * mods made from the same master id stay distinct.
 */
using System;
using Dogs.Core;
using Dogs.Master;
using Garvaren.Library;
using UnityEngine;

namespace Dogs.Item
{
    [Serializable]
    public class ModEntity
    {
        /// <summary>
        /// インスタンス固有のID
        /// </summary>
        [SerializeField]
        ulong m_entityId;


        /// <summary>
        /// インスタンス固有のID
        /// </summary>
        public ulong EntityId
        {
            get { return m_entityId; }
        }

        /// <summary>
        /// Modマスタを参照するID
        /// </summary>
        [SerializeField]
        string m_modId;

        /// <summary>
        /// MmMod
        /// </summary>
        private MmMod.Param m_mmMod;

        /// <summary>
        /// MOD マスタID
        /// </summary>
        public string ModId
        {
            get { return m_modId; }
        }

        /// <summary>
        /// Modの効果値
        /// </summary>
        public float Value { get; set; }

        protected ModEntity()
        {
        }

        public MmMod.Param MmMod
        {
            get {
                // The master record is not saved, so after loading it is looked up from m_modId on
                // first read and kept.
                if (m_mmMod == null)
                    m_mmMod = MasterManager.MmMod.Find(m_modId);
                return m_mmMod;
            }
        }

        public ModEntity(string modId)
        {
            m_modId = modId;
            m_entityId = Utils.RandomUInt64();
            // The record is looked up eagerly here; the property above covers objects created by
            // deserialization.
            m_mmMod = MasterManager.MmMod.Find(modId);
        }
    }
}
