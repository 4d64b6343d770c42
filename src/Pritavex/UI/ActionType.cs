/*
 * Battle command kinds, with implicit values from 0 (ATTACK) to 5 (GUARD).
 */
namespace Pritavex.UI
{
	public enum ActionType
	{
		ATTACK, 
		VEHICLE_ATTACK,
		VEHICLE_TRAIT,
		ITEM,
		SKILL,
		GUARD
	}
}
