/*
 * Declares a Singleton subclass with no members of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Pritavex.Core;
using Pritavex.ScriptEngine;
using Pritavex.Master;

namespace Pritavex.UI
{
	public class ScreenOverlayCanvas : Singleton<ScreenOverlayCanvas>
	{
	}
}
