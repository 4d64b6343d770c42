/*
 * A Singleton subclass that declares no members of its own.
 */
using Pritavex.Core;
using UnityEngine;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
    public class WorldMapController : Singleton<WorldMapController>
    {
    }
}
