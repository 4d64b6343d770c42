/*
 * A debug panel that applies one damage condition (small, medium or large) to every vehicle
 * chassis, every vehicle weapon or every engine item in the inventory, by passing that condition
 * to RequestRepair on each entity in turn. Open shows the panel and puts the menu cursor on the
 * configured default target, and Close only hides the panel. The nine OnDecide handlers take no
 * arguments. Each one queries GameManager again when it is invoked, so it affects whatever
 * entities exist at that moment.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.UI;
using UnityEngine;
using static Pritavex.Character.CharacterBrainBase;

namespace Pritavex.DebugMenu
{
    public class DebugBrokenVehicleCheck : Singleton<DebugBrokenVehicleCheck>
    {
        #region SerializeField

        /// <summary>
        /// Target that the menu cursor is placed on when the panel opens. Open passes it to
        /// MenuCursor.ResetCurrent, so it must be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _defaultCursor;

        #endregion SerializeField

        #region Serialized method

        /// <summary>
        /// ƒƒjƒ…[‚ğŠJ‚­B
        /// </summary>
        public void Open()
        {
            // The panel content is the first child. Open and Close toggle only that child and
            // never deactivate this object itself.
            transform.GetChild(0).gameObject.SetActive(true);
            // Puts the cursor directly on the default target, whatever it was pointing at before
            // the panel opened.
            MenuCursor.Instance.ResetCurrent(_defaultCursor);
        }

        /// <summary>
        /// ƒƒjƒ…[‚ğ•Â‚¶‚éB
        /// </summary>
        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        /// <summary>
        /// Chassis group: every vehicle entity returned for the false argument is given the
        /// condition. An empty result does nothing.
        /// </summary>
        public void OnDecide_All_Chassis_Broken_Small()
        {
            foreach (VehicleEntity entity in GameManager.Instance.GetAllVehicleEntities(false))
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN);
            }
        }
        public void OnDecide_All_Chassis_Broken_Medium()
        {
            foreach (VehicleEntity entity in GameManager.Instance.GetAllVehicleEntities(false))
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN);
            }
        }
        public void OnDecide_All_Chassis_Broken_Large()
        {
            foreach (VehicleEntity entity in GameManager.Instance.GetAllVehicleEntities(false))
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN);
            }
        }

        /// <summary>
        /// Weapon group: this iterates vehicle weapon entities instead of vehicles, so weapons are
        /// handled separately from the chassis handlers above.
        /// </summary>
        public void OnDecide_All_VehicleWeapon_Broken_Small()
        {
            foreach (ItemVehicleWeaponEntity entity in GameManager.Instance.GetAllVehicleWeaponEntities())
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN);
            }
        }
        public void OnDecide_All_VehicleWeapon_Broken_Medium()
        {
            foreach (ItemVehicleWeaponEntity entity in GameManager.Instance.GetAllVehicleWeaponEntities())
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN);
            }
        }
        public void OnDecide_All_VehicleWeapon_Broken_Large()
        {
            foreach (ItemVehicleWeaponEntity entity in GameManager.Instance.GetAllVehicleWeaponEntities())
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN);
            }
        }

        /// <summary>
        /// Engine group: engines are read from the inventory through GetInventoryItems of the
        /// engine type. The chassis and weapon groups use dedicated GameManager queries instead.
        /// </summary>
        public void OnDecide_All_Engine_Broken_Small()
        {
            foreach (ItemVehicleEngineEntity entity in GameManager.Instance.GetInventoryItems<ItemVehicleEngineEntity>())
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN);
            }
        }
        public void OnDecide_All_Engine_Broken_Medium()
        {
            foreach (ItemVehicleEngineEntity entity in GameManager.Instance.GetInventoryItems<ItemVehicleEngineEntity>())
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN);
            }
        }
        public void OnDecide_All_Engine_Broken_Large()
        {
            foreach (ItemVehicleEngineEntity entity in GameManager.Instance.GetInventoryItems<ItemVehicleEngineEntity>())
            {
                entity.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN);
            }
        }
        #endregion Serialized method
    }
}
