/*
 * Marks an object that can be acted on. Action passes the caller to the OnAction listeners only
 * while Interactable is true, and HideCursor lets a function supplied from code override the
 * serialized flag.
 */
using UnityEngine;




namespace Garvaren.Interact {

    [DisallowMultipleComponent]
    [SelectionBase]
    public class ActionTarget : MonoBehaviour {

        [System.Serializable] public class ActionEvent : UnityEngine.Events.UnityEvent<GameObject> {}

        [SerializeField]
        private bool _interactable = true;

        public bool Interactable {
            get { return _interactable; }
            set { _interactable = value; }
        }

        [HeaderAttribute("Listener")]
        [SerializeField]
        private ActionEvent _onAction;

        /// <summary>
        /// Creates the event on first access, so the getter never returns null and listeners can be
        /// added from code.
        /// </summary>
        public ActionEvent OnAction {
            get {
                if (_onAction == null)
                    _onAction = new ActionEvent();

                return _onAction;
            }
        }

        [SerializeField]
        private bool _hideCursor = false;

        public bool HideCursor {
            get {
                if (CustomHideCursorFunc != null)
                    return CustomHideCursorFunc();
                else
                    return _hideCursor;
            }
        }

        public System.Func<bool> CustomHideCursorFunc;


        /// <summary>
        /// A PlayMakerFSM on the same object is switched off at start.
        /// </summary>
        private void Start() {
            
            var fsm = this.GetComponent<PlayMakerFSM>();
            if(fsm != null)
                fsm.enabled = false;
        }

        

        private bool CheckLayerError() {
            // True when the object is not on the layer named ActionTarget.
            return (gameObject.layer != LayerMask.NameToLayer("ActionTarget"));
        }

        public void Action(GameObject caller) {

            if(Interactable) 
                OnAction?.Invoke(caller);
        }
        
    }
}
