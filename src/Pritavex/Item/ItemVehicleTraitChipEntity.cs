/*
 * Trait chip item kept as a stack with a plain count and tied to a vehicle through the owner's
 * entity id. Its master record is found in the trait chip list by item id. It has no damage,
 * weight or caches. Create builds the entity id from the item id, and ownership changes only
 * through the IVehicleOwnership interface.
 */
using System;
using UnityEngine;

using Pritavex.Master;
using Pritavex.Character;

namespace Pritavex.Item
{
    [Serializable]
    public class ItemVehicleTraitChipEntity : ItemEntityBase, Battle.BattleBrainBase.IBattleCalculateSource, VehicleEntity.IVehicleOwnership
    {
        /// <summary>
        /// 所持数
        /// </summary>
        [SerializeField]
        private int _count;

        /// <summary>
        /// 所持している車両
        /// </summary>
        [SerializeField]
        private string _owner;

        #region VEHICLE_WEAPON_PARAM

        /// <summary>
        /// アイテムのマスターデータです
        /// </summary>
        new public MmItemVehicleTraitChip.Param MasterData { get { return (MmItemVehicleTraitChip.Param)base.MasterData; } }

        /// <summary>
        /// マスターデータをセットします
        /// </summary>
        /// <param name="master">マスターデータ</param>
        protected override void SetMasterData(out IItemMaster master)
        {
            master = Core.Singleton<Core.MasterManager>.Instance.ItemVehicleTraitChips.Find(_itemId);
        }

        #endregion

        public int Count
        {
            get { return _count; }
            // The count is stored as given, with no range check.
            set { _count = value; }
        }

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        public static ItemVehicleTraitChipEntity Create(string itemId)
        {
            return new ItemVehicleTraitChipEntity()
            {
                _itemId   = itemId,
                _entityId = MakeEntityId(itemId),
            };
        }
        
        /// <summary>
        /// この戦車特性チップを所持している車両を取得
        /// </summary>
        public VehicleEntity GetOwner()
        {
            if (!string.IsNullOrEmpty(_owner))
            {
                // The vehicle is looked up by its stored id on each call rather than held as a
                // reference.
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
            // This is an explicit interface member, so callers need an IVehicleOwnership reference
            // to use it. Passing null clears the owner.
            _owner = newOwner?.EntityId;
        }
    }
}
