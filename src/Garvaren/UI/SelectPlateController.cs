/*
 * Drives a two-choice toggle: each choice has an "on" CanvasGroup made fully visible or invisible,
 * plus on and off labels that carry the same text. SelectRight and SelectLeft act only when the
 * choice changes: they call SetLevel, raise onValueChange and play the decide sound. SetLevel
 * alone changes the visuals without the event or the sound. StartFocusAnimation and
 * EndFocusAnimation toggle an animator bool and the optional mouse arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using Garvaren.Core;
using UnityEngine.Events;
using TMPro;

namespace Garvaren.UI
{
    public class SelectPlateController : MenuCursorTarget
    {
        /// <summary>
        /// In SetLevel, RIGHT shows plate 2 and LEFT shows plate 1.
        /// </summary>
        public enum Plate
        {
            RIGHT,
            LEFT,
        }

        [SerializeField]
        CanvasGroup _onPlate1;

        [SerializeField]
        CanvasGroup _onPlate2;

        [SerializeField]
        MenuText _plate1OnText;

        [SerializeField]
        MenuText _plate1OffText;

        [SerializeField]
        MenuText _plate2OnText;

        [SerializeField]
        MenuText _plate2OffText;

        [SerializeField]
        GameObject _mouseAssistArrows;

        [SerializeField]
        Animator _focusAnimator;
        private string focusKey = "Focus";

        public class PlateEvent : UnityEvent<Plate>
        {
        }

        /// <summary>
        /// Raised after the visuals are updated, with the newly selected plate.
        /// </summary>
        public PlateEvent onValueChange = new PlateEvent();

        /// <summary>
        /// Starts as RIGHT, the enum default, before any SetLevel call, so an early SelectRight
        /// returns without an event even if plate 1 is the one shown.
        /// </summary>
        private Plate _currentPlate;

        public void Awake()
        {
            // Keeps the animator state across disable and enable, so the focus bool is not reset
            // when the object is hidden.
            _focusAnimator.keepAnimatorControllerStateOnDisable = true;
        }

        /// <summary>
        /// Each plate's on and off labels get the same string, so the text reads the same whichever
        /// state is shown.
        /// </summary>
        public void SetValuText(string plate1Text, string plate2Text)
        {
            _plate1OnText.text = plate1Text;
            _plate1OffText.text = plate1Text;

            _plate2OnText.text = plate2Text;
            _plate2OffText.text = plate2Text;
        }

        /// <summary>
        /// Changes only CanvasGroup alpha, not interactivity; a value outside the two enum members
        /// changes nothing.
        /// </summary>
        public void SetLevel(Plate plate)
        {
            switch (plate)
            {
                case Plate.RIGHT:
                    _onPlate1.alpha = 0;
                    _onPlate2.alpha = 1;
                    _currentPlate = Plate.RIGHT;
                    break;
                case Plate.LEFT:
                    _onPlate1.alpha = 1;
                    _onPlate2.alpha = 0;
                    _currentPlate = Plate.LEFT;
                    break;
            }
        }

        public void StartFocusAnimation()
        {
            _focusAnimator.SetBool(focusKey, true);
            // The arrows are optional and are skipped when not assigned.
            if (_mouseAssistArrows != null)
            {
                _mouseAssistArrows.SetActive(true);
            }
        }

        public void EndFocusAnimation()
        {
            _focusAnimator.SetBool(focusKey, false);
            if (_mouseAssistArrows != null)
            {
                _mouseAssistArrows.SetActive(false);
            }
        }

        public void SelectRight()
        {
            // Selecting the current plate does nothing, so repeated input raises no event and
            // plays no sound.
            if (_currentPlate == Plate.RIGHT)
            {
                return;
            }
            SetLevel(Plate.RIGHT);
            onValueChange?.Invoke(Plate.RIGHT);
            SoundManager.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
        }

        public void SelectLeft()
        {
            if (_currentPlate == Plate.LEFT)
            {
                return;
            }
            SetLevel(Plate.LEFT);
            onValueChange?.Invoke(Plate.LEFT);
            SoundManager.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
        }
    }
}
