/*
 * Singleton front for a serialized ActionMenuRoot that forwards opening, the open-state check, the
 * aim-mode check and forced closing to that root. IsAimMode and ForceClose check whether a root is
 * assigned. IsOpened and Open read the root directly, so they need one.
 */
using Pritavex.Character;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
    public class ActionMenu : Singleton<ActionMenu>
    {
        [SerializeField]
        private ActionMenuRoot _actiomMenuRoot;
        public bool IsOpened {
            get {
                return this._actiomMenuRoot.gameObject.activeSelf;
            }
        }
        public void Open (HumanEntity playerEntity, MenuMode mode, UnityAction<SelectionInfo> closeEvent) {
            this._actiomMenuRoot.Open(playerEntity, mode, closeEvent);
        }
        public bool IsAimMode () {
            bool result = false;
            // With no root the answer is false. Otherwise it is true only while the root reports
            // the AIM menu list type.
            if ((_actiomMenuRoot == null)) {
                result = false;
            }
            else if ((_actiomMenuRoot.GetActionMenuMode() == ActionMenuRoot.MenuListType.AIM)) {
                result = true;
            }
            else {
                result = false;
            }
            return result;
        }
        public void ForceClose () {
            if ((_actiomMenuRoot != null)) {
                // The root is closed with argument 0, then the cursor's action-menu neutral
                // requirement is cleared. Both steps are skipped when no root is assigned.
                _actiomMenuRoot.ActiomMenuClose(0);
                MenuCursor.Instance.SetActionMenuNeutralRequired(false);
            }
        }
        public enum MenuMode
        {
            FREE,
            BATTLE,
            AIM,
        }
    }
}
