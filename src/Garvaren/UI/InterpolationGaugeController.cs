/*
 * Animates a two-layer gauge toward buffered values. UpdateValue only stores a target, and a small
 * state machine run in LateUpdate moves the shown Value and MaxValue, along with the main and sub
 * Image fills, toward it. IdleState waits for the buffer to differ from the shown values, then
 * either snaps to it or switches to FillState, which sweeps the ratio over directionTime seconds.
 * Initialize must run before the first LateUpdate because it builds the states and the state
 * machine. UpdateValueImmediately bypasses the animation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 線形補間したゲージを制御する。
/// ゲージの減少運動に追従するようにゲージを制御したい場合に利用する。
/// </summary>
namespace Garvaren.UI
{
    public class InterpolationGaugeController : MonoBehaviour
    {
        private enum GaugeState
        {
            IDLE = 0,
            FILLING,
        }
        /// <summary>
        /// Gives both states access to the owning controller's private fields.
        /// </summary>
        private abstract class HUDGaugeStateBase : StateBase
        {
            protected InterpolationGaugeController _controller = null;
        }
        private class IdleState : HUDGaugeStateBase
        {
            public IdleState(InterpolationGaugeController hud)
            {
                _controller = hud;
            }

            public override void OnStateEnter()
            {
            }
            public override void OnStateExit()
            {
            }

            public override void StateUpdate()
            {
                // There is nothing to do while the shown values match the buffer.
                if (!_controller.ValueChanged())
                {
                    return;
                }
                // With interpolation turned off, the gauge jumps straight to the buffered ratio
                // and commits it.
                if (!_controller.directionFlag)
                {
                    // A zero buffered maximum is skipped, which keeps the division below from
                    // dividing by zero.
                    if (_controller._bufferMaxValue == 0)
                    {
                        return;
                    }
                    _controller.SetGaugeFillAmount(_controller._bufferValue / _controller._bufferMaxValue);
                    _controller.UpdateInnerValue(_controller._bufferValue, _controller._bufferMaxValue);
                    return;
                }

                // A changed maximum also snaps instead of animating; because both shown fields
                // start at negative infinity, a first value normally lands in one of these snap
                // branches.
                if (_controller.MaxValue != _controller._bufferMaxValue)
                {
                    if (_controller._bufferMaxValue == 0)
                    {
                        return;
                    }
                    _controller.SetGaugeFillAmount(_controller._bufferValue / _controller._bufferMaxValue);
                    _controller.UpdateInnerValue(_controller._bufferValue, _controller._bufferMaxValue);
                    return;
                }
                // Only a value change under an unchanged maximum is animated.
                _controller.ChangeState(GaugeState.FILLING);
            }
        }

        private class FillState : HUDGaugeStateBase
        {
            /// <summary>
            /// Sweep state: the ratio it heads for, the ratio being drawn, its rate per second, and
            /// the hold timer used for decreases.
            /// </summary>
            private float targetRatio;
            private float tempRatio;
            private float ratioDelta;
            private float timer;

            public FillState(InterpolationGaugeController hud)
            {
                _controller = hud;
            }

            public override void OnStateEnter()
            {
                timer = 0f;

                // Reads the old ratio before UpdateInnerValue commits the buffer, so the order of
                // these two lines sets where the sweep starts.
                tempRatio = _controller.Value / (float)_controller.MaxValue;
                _controller.UpdateInnerValue(_controller._bufferValue, _controller._bufferMaxValue);

                targetRatio = _controller._bufferValue / (float)_controller._bufferMaxValue;
                // The rate is chosen so the sweep lasts directionTime: going from 80/100 to 50/100
                // gives (0.5 - 0.8) / 0.2 = -1.5 per second.
                ratioDelta = (targetRatio - tempRatio) / _controller.directionTime;
                // For a decrease, the main gauge drops to the target at once and the sub gauge
                // stays at the old ratio, showing the lost part until it catches up.
                if (ratioDelta <= 0)
                {
                    _controller.SetMainGaugeFillAmount(targetRatio);
                    _controller.SetSubGaugeFillAmount(tempRatio);
                    return;
                }
                // For an increase, both gauges start at the old ratio and rise together.
                _controller.SetGaugeFillAmount(tempRatio);
            }
            public override void OnStateExit()
            {
            }

            public override void StateUpdate()
            {
                // Turning interpolation off or changing the maximum mid-sweep ends the sweep and
                // snaps to the buffer.
                if (!_controller.directionFlag)
                {
                    ExitImmediately();
                    return;
                }

                if (_controller.MaxValue != _controller._bufferMaxValue)
                {
                    ExitImmediately();
                    return;
                }
                // A new value mid-sweep snaps both gauges to the current target, which
                // OnStateEnter already committed to Value, and then asks for FILLING again from
                // there.
                if (_controller.Value != _controller._bufferValue)
                {
                    _controller.SetGaugeFillAmount(targetRatio);
                    _controller.ChangeState(GaugeState.FILLING);
                    return;
                }

                if (ratioDelta <= 0)
                {
                    // Decreases first hold the sub gauge for directionWaitTime seconds of unscaled
                    // time, so both the hold and the sweep keep running when Time.timeScale is 0.
                    // In the 80 to 50 example, the sub gauge waits about 0.7 s, then falls at 1.5
                    // per second and reaches 0.5 about 0.2 s later.
                    if (timer <= _controller.directionWaitTime)
                    {
                        timer += Time.unscaledDeltaTime;
                        return;
                    }

                    tempRatio += ratioDelta * Time.unscaledDeltaTime;
                    _controller.SetSubGaugeFillAmount(tempRatio);
                    if (tempRatio <= targetRatio)
                    {
                        // Setting both layers to the exact target removes any overshoot from the
                        // last frame before returning to IDLE.
                        _controller.SetGaugeFillAmount(targetRatio);
                        _controller.ChangeState(GaugeState.IDLE);
                    }
                }
                else
                {
                    tempRatio += ratioDelta * Time.unscaledDeltaTime;
                    _controller.SetGaugeFillAmount(tempRatio);
                    if (tempRatio >= targetRatio)
                    {
                        _controller.SetGaugeFillAmount(targetRatio);
                        _controller.ChangeState(GaugeState.IDLE);
                    }
                }
            }

            private void ExitImmediately()
            {
                // Commits the buffer first so the snap uses the latest values; a zero maximum
                // leaves the fills and the state unchanged.
                _controller.UpdateInnerValue(_controller._bufferValue, _controller._bufferMaxValue);

                if (_controller._bufferMaxValue == 0)
                {
                    return;
                }
                _controller.SetGaugeFillAmount(_controller._bufferValue / _controller._bufferMaxValue);
                _controller.ChangeState(GaugeState.IDLE);
            }

        }

        // 各ゲージのプロパティ取得処理
        public Image.FillMethod FillMethod { get; private set; }
        public int FillOrigin { get; private set; }

        /// <summary>
        /// When this is off, every change snaps without a sweep.
        /// </summary>
        [HeaderAttribute("補間演出フラグ")]
        public bool directionFlag;

        /// <summary>
        /// Seconds a sweep takes; it is the divisor for ratioDelta.
        /// </summary>
        [HeaderAttribute("ゲージ演出時間")]
        public float directionTime = 0.2f;

        /// <summary>
        /// Hold before the sub gauge starts falling; increases skip it.
        /// </summary>
        [HeaderAttribute("ゲージ演出溜め時間(減少時のみ)")]
        public float directionWaitTime = 0.7f;

        /// <summary>
        /// The main image shows the committed value, and the sub image trails behind it during
        /// decreases.
        /// </summary>
        [SerializeField] private Image _mainGaugeImage;
        [SerializeField] private Image _subGaugeImage;

        public HudGaugeController.GaugeEvent OnValueChange = new HudGaugeController.GaugeEvent();

        /// <summary>
        /// Latest target written by UpdateValue; the state machine moves Value and MaxValue toward
        /// it. All four fields start at negative infinity so an ordinary first call passes the
        /// early-return check.
        /// </summary>
        private float _bufferValue = float.NegativeInfinity;
        private float _bufferMaxValue = float.NegativeInfinity;

        private float Value = float.NegativeInfinity;
        private float MaxValue = float.NegativeInfinity;

        private UIInnerStateMachine _stateMachine;
        private IdleState _idleState;
        private FillState _fillState;
        private bool _initialized = false;

        /// <summary>
        /// Repeated calls return early, keeping the existing states and state machine.
        /// </summary>
        public void Initialize()
        {
            if(_initialized)
            {
                return;
            }

            _idleState = new IdleState(this);
            _fillState = new FillState(this);

            _stateMachine = new UIInnerStateMachine(_idleState);
            _initialized = true;
        }

        /// <summary>
        /// LateUpdate runs after every Update, so a value buffered in Update is picked up in the
        /// same frame.
        /// </summary>
        private void LateUpdate()
        {
            _stateMachine.StateMachineUpdate();
        }
        

        // 各ゲージの値変更処理
        public void UpdateValue(float value, float maxValue)
        {
            // Only buffers the target, and drawing waits for the next LateUpdate; the inputs are
            // compared before clamping, against the clamped buffer.
            if (_bufferValue == value && _bufferMaxValue == maxValue)
            {
                return;
            }

            if (value < 0) { value = 0; }
            // A zero maximum becomes float.MaxValue, so 30 of 0 keeps 30 and draws a ratio of
            // about 0 instead of dividing by zero.
            if (maxValue == 0) { maxValue = float.MaxValue; }
            if (value > maxValue) { value = maxValue; }

            _bufferValue = value;
            _bufferMaxValue = maxValue;

        }

        public void UpdateValueImmediately(float value, float maxValue)
        {
            if (_bufferValue == value && _bufferMaxValue == maxValue)
            {
                return;
            }

            if (value < 0) { value = 0; }
            if (maxValue == 0) { maxValue = float.MaxValue; }
            if (value > maxValue) { value = maxValue; }

            _bufferValue = value;
            _bufferMaxValue = maxValue;

            // Commits, draws and returns to IDLE in one call, and since Value now equals the
            // buffer, IdleState finds no change. Before Initialize the state change is dropped,
            // but the fill still updates.
            UpdateInnerValue(value, maxValue);
            SetGaugeFillAmount(value / (float)maxValue);
            ChangeState(GaugeState.IDLE);
        }

        /// <summary>
        /// Clamps the same way as UpdateValue, then commits and raises OnValueChange with the
        /// committed pair; Value and MaxValue are only ever assigned here.
        /// </summary>
        private void UpdateInnerValue(float value, float maxValue)
        {
            if (value < 0) { value = 0; }
            if (maxValue == 0) { maxValue = float.MaxValue; }
            if (value > maxValue) { value = maxValue; }

            Value = value;
            MaxValue = maxValue;

            OnValueChange?.Invoke(value, maxValue);

        }

        // メインゲージ色を変更する
        public void SetMainGaugeColor(Color newColor)
        {
            _mainGaugeImage.color = newColor;
        }
        // サブゲージ色を変更する
        public void SetSubGaugeColor(Color newColor)
        {
            _subGaugeImage.color = newColor;
        }

        private void SetGaugeFillAmount(float ratio)
        {
            _ = Mathf.Clamp01(ratio);

            // Sets both layers to one ratio, which ends any visible trail.
            SetMainGaugeFillAmount(ratio);
            SetSubGaugeFillAmount(ratio);
        }
        private void SetMainGaugeFillAmount(float ratio)
        {
            // UIゲージ変更
            if (_mainGaugeImage != null)
            {
                _mainGaugeImage.fillAmount = ratio;
            }
        }
        private void SetSubGaugeFillAmount(float ratio)
        {
            if (_subGaugeImage != null)
            {
                _subGaugeImage.fillAmount = ratio;
            }
        }

        /// <summary>
        /// True while the shown pair lags behind the buffered pair, which is what wakes IdleState.
        /// </summary>
        private bool ValueChanged()
        {
            return Value != _bufferValue || MaxValue != _bufferMaxValue;
        }

        // 各ゲージのfillMethod変更処理
        private void SetFillMethod(Image.FillMethod fillMethod)
        {
            // Both layers get the same fill method so the sub image stays aligned under the main
            // one.
            FillMethod = fillMethod;
            if (_mainGaugeImage != null)
            {
                _mainGaugeImage.fillMethod = fillMethod;
            }
            if (_subGaugeImage != null)
            {
                _subGaugeImage.fillMethod = fillMethod;
            }
        }

        // 各ゲージのfillOrigin変更処理
        private void SetFillOrigin(int origin)
        {
            // Both images must be assigned here, since neither is null-checked.
            FillOrigin = origin;
            _mainGaugeImage.fillOrigin = origin;
            _subGaugeImage.fillOrigin = origin;
        }

        private void ChangeState(GaugeState state)
        {
            // Requests made before Initialize are dropped.
            if(!_initialized)
            {
                return;
            }

            if (_stateMachine == null)
            {
                return;
            }

            switch (state)
            {
                case GaugeState.IDLE:
                    _stateMachine.ChangeState(_idleState);
                    break;
                case GaugeState.FILLING:
                    _stateMachine.ChangeState(_fillState);
                    break;
            }
        }
    }
}
