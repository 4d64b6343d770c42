/*
 * Declares an empty singleton component that adds no members of its own.
 */
using UnityEngine;


namespace Pritavex.DebugMenu
{
    public class DebugMenu : Pritavex.Core.Singleton<DebugMenu>
    {
    }
}
