/*
 * Runs a numeric-entry dialog: the player adjusts an integer between a minimum and a maximum, and
 * the dialog returns it through a decide or cancel callback. Limits, callbacks and unit price must
 * be set before MenuStart, which resets the value to the minimum and refreshes the text and cursor
 * animation. MenuUpdate then reads buttons, triggers, the stick and the mouse-held plus/minus
 * cursors. Each of these inputs goes through OnInput, which fires once on the first press and then
 * repeats on unscaled timers while the input is held.
 */
using Garvaren.Core;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.UI
{
    public class MenuDialogValue : MenuDialog
    {
        /// <summary>
        /// Names of input buttons and axes passed to Input, followed by keys looked up through
        /// Dogs.Core.Const for the stick threshold and the repeat timings.
        /// </summary>
        private const string BUTTON_UP = "Cursor Up";
        private const string BUTTON_DOWN = "Cursor Down";
        private const string BUTTON_LEFT = "Cursor Left";
        private const string BUTTON_RIGHT = "Cursor Right";
        private const string BUTTON_LEFT_TRIGGER = "MainTab Prev";
        private const string BUTTON_RIGHT_TRIGGER = "MainTab Next";
        private const string STICK_VERTICAL = "Move Vertical";
        private const string STICK_HORIZONTAL = "Move Horizontal";
        private const string AXIS_EFFECTIVE_ANGLE = "DOGS_DIALOG_VALUE_AXIS_EFFECTIVE_ANGLE";
        private const string FIRST_WAIT_TIME = "DOGS_DIALOG_VALUE_FIRST_WAIT_TIME";
        private const string REPEAT_WAIT_TIME = "DOGS_DIALOG_VALUE_REPEAT_WAIT_TIME";
        public delegate void Callback(int num);

        //メニューコールバック
        private Callback _decideCallback;
        private Callback _cancelCallback;

        // 入力待ち時間
        private float _currentElapsedTime = 0.0f;
        /// <summary>
        /// Counts held time up to FIRST_WAIT_TIME before repeating starts, while
        /// _currentElapsedTime counts between repeats. Both are cleared on each fresh press.
        /// </summary>
        private float _firstElapsedTime = 0.0f;

        [SerializeField]
        private TMPro.TextMeshProUGUI _textValue;
        [SerializeField]
        private TMPro.TextMeshProUGUI _textPrice;
        [SerializeField]
        private GameObject _priceRoot;
        [SerializeField]
        private Animator _cursorAnimator;

        // 数値変更用カーソル
        [SerializeField]
        private MenuCursorTarget _cursorTargetValue;
        [SerializeField]
        private MouseInputAssist _plussCursor;
        [SerializeField]
        private MouseInputAssist _minusCursor;



        [SerializeField]
        private MenuCursorTarget _valueCursor; // 数値変更用カーソル

        private int _value;
        private int _maxValue = 99;
        private int _minValue;
        /// <summary>
        /// Starts true, so the first OnInput call auto-repeats instead of firing at once.
        /// MenuUpdate sets it false whenever no direction input is held and the left mouse button
        /// is up.
        /// </summary>
        private bool _isInput = true;
        /// <summary>
        /// Price per unit; UpdateText shows value times this amount whenever the price root is
        /// active.
        /// </summary>
        private int _price = -1;
        private ValueType _valueType = ValueType.FIXED_VALUE;

        public void SetCallback(Callback decideCallback,Callback cancelCallback)
        {
            _decideCallback = decideCallback;
            _cancelCallback = cancelCallback;
        }
        public void SetlimitValue(int min,int max)
        {
            _minValue = min;
            _maxValue = max;
        }

        /// <summary>
        /// Only a positive price shows the price row. Zero or negative hides it, and UpdateText
        /// then skips the price text.
        /// </summary>
        public void SetPriceValue(int value)
        {
            _price = value;
            bool enabled = value > 0;
            _priceRoot.SetActive(enabled);
        }
        public void OnDecideValue()
        {
            // Closes the dialog before handing the chosen value to the decide callback.
            MenuClose();
            _decideCallback?.Invoke(_value);
        }
        public void OnCancel()
        {
            // Without a cancel callback, cancel does nothing and the dialog stays open. With one,
            // the dialog closes and the callback receives _minValue rather than the current value.
            if (_cancelCallback != null)
            {
                MenuClose();
                _cancelCallback?.Invoke(_minValue);
            }

        }

        private void OnUpValue()
        {
            // The big step from GetValue may overshoot, and UpdateValue clamps it. With max 99,
            // value 95 and step 10, the result is 99.
            if(_value < _maxValue)
            {
                int newValue = _value + GetValue();
                UpdateValue(newValue);
                PlaySe();
            }
            return;

        }
        private void OnDownValue()
        {
            if(_value > _minValue)
            {
                int newValue = _value - GetValue();
                UpdateValue(newValue);
                PlaySe();
            }
             return;
        }
        private void OnRightValue()
        {
            if(_value < _maxValue)
            {
                int newValue = _value + 1;
                UpdateValue(newValue);
                PlaySe();
            }
             return;
        }

	    private void OnLeftValue()
        {
            if(_value > _minValue)
            {
                int newValue = _value - 1;
                UpdateValue(newValue);
                PlaySe();
            }
             return;
        }

        /// <summary>
        /// Clamps into [_minValue, _maxValue] and then refreshes the text and the cursor animation,
        /// so every change of _value should go through here.
        /// </summary>
        private void UpdateValue(int value)
        {
            if(value > _maxValue)
            {
                value = _maxValue;
            }
		    else if(value < _minValue)
            {
                value = _minValue;
            }
            _value = value;
            UpdateText();
            UpdateOrderAnimation();
        }
        
        private void UpdateText()
        {
            TMPro.TMP_Text valueText = _textValue;
            valueText.SetText(_value.ToString(), true);
            if (_priceRoot.activeSelf)
            {
                TMPro.TMP_Text priceText = _textPrice;
                priceText.SetText((_value * _price).ToString(), true);
            }

        }

        private void UpdateOrderAnimation()
        {
            // Selects the cursor animation by which directions remain possible: both, only plus,
            // only minus, or none when min equals max.
            if(_value < _maxValue && _value > _minValue)
            {
                _cursorAnimator.Play("MenuDialogValue_Cursor_IdleAll");
                return;
            }
            if(_value < _maxValue)
            {
                _cursorAnimator.Play("MenuDialogValue_Cursor_IdlePlus");
                return;
            }
            if (_value > _minValue)
            {
                _cursorAnimator.Play("MenuDialogValue_Cursor_IdleMinus");
                return;
            }

            _cursorAnimator.Play("MenuDialogValue_Cursor_IdleNone");
        }
        #region コールバック

        /// <summary>
        /// 0:ダイアログ開始時の処理
        /// </summary>
        public override void MenuStart()
        {
            // Resets the value to the minimum on every open. SetlimitValue and SetPriceValue must
            // already have run for the text to use the right bounds and price.
            UpdateValue(_minValue);

            // キャンバスグループ
            if (_canvasGroup == null)
                _canvasGroup = GetComponent<CanvasGroup>();
            // The canvas starts fully transparent.
            _canvasGroup.alpha = 0;

            // With a gamepad, the cursor jumps to the value field. With a mouse, the yes/no
            // buttons are unfocused instead.
            if (Dogs.Core.GameManager.IsGamePadMode())
            {
                _menuCursor.ForceMove(_valueCursor);
            }

            if (!Dogs.Core.GameManager.IsGamePadMode())
            {
                _cursorTargetYes.ForceDefocus();
                _cursorTargetNo.ForceDefocus();
            }
            // Remembers the control mode that MenuUpdate uses to decide whether the value field
            // owns input.
            _lasControlModeGamePad = Dogs.Core.GameManager.IsGamePadMode();

            MenuManager.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// 6:メニュー操作中の処理
        /// </summary>
        public override void MenuUpdate()
        {
            // In gamepad mode, value input is read only while the cursor sits on
            // _cursorTargetValue. Otherwise the base class handles navigation alone.
            if (_lasControlModeGamePad && _menuCursor.Current != _cursorTargetValue)
            {
                base.MenuUpdate();
                return;
            }
            // Checks run in priority order: left button or held minus cursor, then right or plus,
            // then the triggers for big steps, then the stick past the threshold. Only the first
            // match acts in a frame. The mouse cursors count only outside gamepad mode.
            if (Input.GetButton(BUTTON_LEFT) || (_minusCursor.IsPointerDown && !Dogs.Core.GameManager.IsGamePadMode()))
            {
                OnInput(OnLeftValue);
            }
            else if (Input.GetButton(BUTTON_RIGHT) || (_plussCursor.IsPointerDown && !Dogs.Core.GameManager.IsGamePadMode()))
            {
                OnInput(OnRightValue);
            }
            else if (Input.GetButton(BUTTON_LEFT_TRIGGER))
            {
                OnInput(OnDownValue);
            }
            else if (Input.GetButton(BUTTON_RIGHT_TRIGGER))
            {
                OnInput(OnUpValue);
            }
            else if (Input.GetAxis(STICK_HORIZONTAL) > Dogs.Core.Const.Get(AXIS_EFFECTIVE_ANGLE))
            {
                OnInput(OnRightValue);
            }
            else if (Input.GetAxis(STICK_HORIZONTAL) < Dogs.Core.Const.Get(AXIS_EFFECTIVE_ANGLE) * -1)
            {
                OnInput(OnLeftValue);
            }
            else
            {
                if (!Input.GetMouseButton(0))
                    _isInput = false;
            }
            base.MenuUpdate();
        }

        //入力用経過時間リセット
        private void ResetElapsedTime()
        {
            _firstElapsedTime = 0.0f;
            _currentElapsedTime = 0.0f;
        }
		

        private void PlaySe()
        {
            SoundManager.Instance.PlaySe("DIALOG_VALUE_COUNT", SoundManager.SeType.COMMON);
        }


        /// <summary>
        /// First press: the action fires immediately and the timers reset. While held, nothing
        /// fires until _firstElapsedTime exceeds FIRST_WAIT_TIME, and after that the action fires
        /// every REPEAT_WAIT_TIME. Unscaled time keeps repeating when the time scale is zero.
        /// </summary>
        private void OnInput(UnityAction action)
        {
            if (!_isInput)
            {
                _isInput = true;
                action.Invoke();
                ResetElapsedTime();
                return;
            }

            //最初の連続入力までの待ち時間
            if (_firstElapsedTime <= Dogs.Core.Const.Get(FIRST_WAIT_TIME))
            {
                _firstElapsedTime += Time.unscaledDeltaTime;
                return;
            }

            //次の押下までの待ち時間
            _currentElapsedTime += Time.unscaledDeltaTime;
            if (_currentElapsedTime >= Dogs.Core.Const.Get(REPEAT_WAIT_TIME))
            {
                action.Invoke();
                _currentElapsedTime = 0.0f;
            }
        }

        /// <summary>
        /// Entry points for UI events that use the same press-and-repeat handling as the controller
        /// input.
        /// </summary>
        public void OnInputLeft()
        {
            OnInput(OnLeftValue);
        }

        public void OnInputRight()
        {
            OnInput(OnRightValue);
        }
        #endregion
        /// <summary>
        /// Returns the trigger step size. FIXED_VALUE gives 10. DIGIT gives 10 up to two digits and
        /// otherwise 10^(digits-2): max 1000 has 4 digits, giving 100. TEN_TIMES gives max/10, so
        /// max 99 gives 9.
        /// </summary>
        private int GetValue()
        {
            int val;
            switch(_valueType)
            {
                case ValueType.FIXED_VALUE:
                val = 10;
                break;

                case ValueType.DIGIT:
                int digit = _maxValue == 0 ? 0 : (int)Mathf.Log10(_maxValue) + 1;
                val = digit <= 2 ? 10 : (int)Math.Pow(10, digit - 2);
                break;
                case ValueType.TEN_TIMES:
                val = _maxValue / 10;
                break;
                default:
                val = 10;
                break;
            }
            return val;
        }

        public void ChangeValueType()
        {
        }


        private enum ValueType
        {
            FIXED_VALUE,
            DIGIT,
            TEN_TIMES
        }
    }

}
