/*
 * Buff or ailment codes for the UI; NONE is 0, the default.
 */
using UnityEngine;
using Steamworks;

namespace Garvaren.UI
{
	public enum UI_BUFF_TEST
	{
		NONE,

		BURN,

		FROZEN,

		POIZON,

		PARALYSIS,
	}
}
