/*
 * Base for one menu row: holds its cursor target and a settable slot index, and leaves naming and
 * hiding to subclasses.
 */
using UnityEngine;

namespace Pritavex.UI
{
    public abstract class MenuElementBase : MonoBehaviour
    {
        [SerializeField]
        protected MenuCursorTarget _cursorTarget;
        protected int _index;
        public int Index { get => _index; set => _index = value; }
        public MenuCursorTarget CursorTarget => _cursorTarget;

        public abstract void SetName(string name);
        public abstract void HideAll();
        public abstract bool IsHidden();
    }
}
