/*
 * Menu element holding the VehicleEntity that MenuVehicleCategory.RefreshElements assigns to it;
 * the entity is null for an unused slot.
 */
using Pritavex.Character;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
	public class MenuVehicleElement : MainMenuElement
	{
		VehicleEntity _vehicleEntity;
		public VehicleEntity VehicleEntity { get { return _vehicleEntity; } }

		public void SetEntity(VehicleEntity entity)
		{
			this._vehicleEntity = entity;
		}
	}
}
