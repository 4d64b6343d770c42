/*
 * Describes one focusable menu item for MenuCursor: serialized links to the neighbours reached by
 * up, down, left and right, a child reached by decide, and the UnityEvents the cursor raises on
 * it. The links are settable at runtime, so menus can be wired from code as well as in the
 * inspector. Each event passes a MenuCursorTarget argument, and which target that is depends on
 * the calling method.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
    public class MenuCursorTarget : MonoBehaviour
    {
        /// <summary>
        /// Concrete non-generic subclass so Unity can serialize the event and show it in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class MenuCursorEvent : UnityEvent<MenuCursorTarget> { }

        [SerializeField]
        private MenuCursorTarget _up;
        [SerializeField]
        private MenuCursorTarget _down;
        [SerializeField]
        private MenuCursorTarget _left;
        [SerializeField]
        private MenuCursorTarget _right;
        /// <summary>
        /// Read by MenuCursor when decide is pressed; a null Into means decide only raises
        /// OnDecide.
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _into;

        public MenuCursorTarget Up { get => _up; set => _up = value; }
        public MenuCursorTarget Down { get => _down; set => _down = value; }
        public MenuCursorTarget Left { get => _left; set => _left = value; }
        public MenuCursorTarget Right { get => _right; set => _right = value; }
        public MenuCursorTarget Into { get => _into; set => _into = value; }

        [SerializeField]
        private MenuCursorEvent _onUp;
        [SerializeField]
        private MenuCursorEvent _onDown;
        [SerializeField]
        private MenuCursorEvent _onLeft;
        [SerializeField]
        private MenuCursorEvent _onRight;

        [SerializeField]
        private MenuCursorEvent _onFocus;
        [SerializeField]
        private MenuCursorEvent _onDefocus;
        [SerializeField]
        private MenuCursorEvent _onDecide;

        [SerializeField]
        private MenuCursorEvent _onFunction1;
        [SerializeField]
        private MenuCursorEvent _onFunction2;
        [SerializeField]
        private MenuCursorEvent _onFunction3;
        [SerializeField]
        private MenuCursorEvent _onCancel;

        public MenuCursorEvent OnUp => _onUp;
        public MenuCursorEvent OnDown => _onDown;
        public MenuCursorEvent OnLeft => _onLeft;
        public MenuCursorEvent OnRight => _onRight;

        public MenuCursorEvent OnFocus => _onFocus;
        public MenuCursorEvent OnDefocus => _onDefocus;
        public MenuCursorEvent OnDecide => _onDecide;

        public MenuCursorEvent OnFunction1 => _onFunction1;
        public MenuCursorEvent OnFunction2 => _onFunction2;
        public MenuCursorEvent OnFunction3 => _onFunction3;
        public MenuCursorEvent OnCancel => _onCancel;


        /// <summary>
        /// Removes only listeners added from code; RemoveAllListeners leaves the persistent ones
        /// set in the inspector, so MenuCursor's choice between decide and failure sounds is
        /// unchanged.
        /// </summary>
        public void ClearListenders()
        {
            _onUp.RemoveAllListeners();
            _onDown.RemoveAllListeners();
            _onLeft.RemoveAllListeners();
            _onRight.RemoveAllListeners();
            _onFocus.RemoveAllListeners();
            _onDefocus.RemoveAllListeners();
            _onDecide.RemoveAllListeners();
            _onFunction1.RemoveAllListeners();
            _onFunction2.RemoveAllListeners();
            _onCancel.RemoveAllListeners();
            _onFunction3.RemoveAllListeners();
        }
    }
}
