/*
 * Adds no members; all of its behavior is inherited from Core.Singleton.
 */
using UnityEngine;

namespace Pritavex
{
	public class DamagePopupCanvas : Core.Singleton<DamagePopupCanvas>
	{
	}
}
