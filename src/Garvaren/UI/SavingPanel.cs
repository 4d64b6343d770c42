/*
 * Shows a saving indicator through a static state machine: Show and Hide only set the shared
 * state, and the instance's Update moves it from request to visible to hidden. The timer runs on
 * unscaled time from the show request. It keeps ticking while the indicator is drawn, so hiding
 * happens once more than one second has passed since showing.
 */
using UnityEngine;

namespace Garvaren.UI
{
    public class SavingPanel : MonoBehaviour
    {
        private static SavingPanel _instance;

        [SerializeField]
        private GameObject _object;
        private float _timeElapsed;
        private static State _state;

        /// <summary>
        /// Shared by all instances; Update does nothing in None and Done, so the timer stops there
        /// too.
        /// </summary>
        private enum State
        {
            None,

            ShowRequest,
            Draw,

            HideRequest,
            Delay,

            Done,
        }

        private void Start()
        {
            _instance = this;
            SetVisible(visible: false);
        }

        private void Update()
        {
            switch (_state)
            {
                case State.ShowRequest:
                    // Resetting here makes the one-second check measure time since the show
                    // request, not since the hide.
                    _timeElapsed = 0f;
                    SetVisible(visible: true);
                    _state = State.Draw;
                    break;
                case State.Draw:
                    break;
                case State.HideRequest:
                    // Waiting one frame before Delay lets at least one more frame be drawn before
                    // hiding.
                    _state = State.Delay;
                    break;
                case State.Delay:
                    // If Hide comes more than a second after Show, the panel hides on the next
                    // frame; otherwise it stays until a second has passed.
                    if (_timeElapsed > 1f)
                    {
                        SetVisible(visible: false);
                        _state = State.Done;
                    }
                    break;
                default:
                    return;
            }

            // Unscaled time keeps the timer running while the game's time scale is 0.
            _timeElapsed += Time.unscaledDeltaTime;
        }

        private void SetVisible(bool visible)
        {
            _object.SetActive(visible);
        }

        /// <summary>
        /// Finds a panel in the scene when Start has not yet registered one.
        /// </summary>
        private static SavingPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SavingPanel>();
            }

            return _instance;
        }

        public static void Show()
        {
            _state = State.ShowRequest;
        }

        public static void Hide()
        {
            _state = State.HideRequest;
        }
    }
}
