/*
 * Serializable record of one vehicle weapon mount: its weapon type and the id of the weapon it
 * holds. ChangeMountType clears the current weapon's owner and id before switching type, then
 * fires OnChangeMountType. GetWeapon resolves the id through GameManager and falls back to the
 * NotOwned entity when that lookup throws ArgumentException. The id is set through the explicit
 * IVehicleWeaponChange.SetWeapon.
 */
using System;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    [Serializable]
    public class VehicleMountEntity : VehicleEntity.IVehicleWeaponChange
    {
        [SerializeField]
        private MmItemVehicleWeapon.VehicleWeaponType _type;

        public MmItemVehicleWeapon.VehicleWeaponType Type => _type;

        [SerializeField]
        private string _weaponEntityId;

        [NonSerialized]
        private UnityEvent _onChangeMountType = new UnityEvent();

        /// <summary>
        /// Fallback that GetWeapon returns when the GameManager lookup throws ArgumentException; it
        /// can be set only through NotOwned.
        /// </summary>
        [NonSerialized]
        private ItemVehicleWeaponEntity _notOwned;

        public ItemVehicleWeaponEntity NotOwned
        {
            set { this._notOwned = value; }
        }

        public UnityEvent OnChangeMountType => _onChangeMountType;

        public void ChangeMountType(MmItemVehicleWeapon.VehicleWeaponType newType)
        {
            if (!string.IsNullOrEmpty(_weaponEntityId))
            {
                (Singleton<GameManager>.Instance.GetVehicleWeaponEntity(_weaponEntityId) as VehicleEntity
                    .IVehicleOwnership)?.SetOwner(null);
                // The id is cleared after the owner is released, so a type change always leaves
                // the mount empty.
                _weaponEntityId = "";
            }

            this._type = newType;
            this._onChangeMountType.Invoke();
        }

        public ItemVehicleWeaponEntity GetWeapon()
        {
            ItemVehicleWeaponEntity result = null;
            if (!string.IsNullOrEmpty(_weaponEntityId))
            {
                try
                {
                    result = Singleton<GameManager>.Instance.GetVehicleWeaponEntity(_weaponEntityId);
                }
                catch (ArgumentException e)
                {
                    if (_notOwned != null)
                    {
                        result = _notOwned;
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            return result;
        }

        void VehicleEntity.IVehicleWeaponChange.SetWeapon(ItemVehicleWeaponEntity weaponEntity)
        {
            // A null weapon sets the id to null, which GetWeapon treats the same as an empty
            // string.
            _weaponEntityId = weaponEntity?.EntityId;
        }
    }
}
