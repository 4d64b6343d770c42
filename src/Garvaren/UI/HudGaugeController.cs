/*
 * Drives one Image fill gauge from a value and a maximum, and notifies listeners through
 * OnValueChange. UpdateValue clamps the value into the range 0 to maxValue, sets fillAmount to
 * their ratio and raises the event. The other setters adjust fill method, origin and color on the
 * same Image.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Garvaren.UI
{
    public class HudGaugeController : MonoBehaviour
    {

        // 各ゲージのプロパティ取得処理
        public Image ValueImage { get { return _valueImage; } }
        /// <summary>
        /// These hold the last method and origin passed to the setters; they are not read back from
        /// the Image.
        /// </summary>
        public Image.FillMethod FillMethod { get; protected set; }
        public int FillOrigin { get; protected set; }

        [SerializeField] protected Image _valueImage;

        public GaugeEvent OnValueChange = new GaugeEvent();

        /// <summary>
        /// Carries the clamped value and maximum, in that order.
        /// </summary>
        public class GaugeEvent : UnityEvent<float, float>
        {
        }

        private float _value;
        private float _maxValue;

        // 各ゲージの値変更処理
        public void UpdateValue(float value, float maxValue = 1f)
        {
            // Skips all work, including the event, when neither input differs from the stored
            // pair.
            if (_value == value && _maxValue == maxValue)
            {
                return;
            }

            // Clamping runs in order: value is floored at 0, maxValue is floored at 0, then value
            // is capped by maxValue, e.g. 150 of 100 becomes 100 for a ratio of 1.
            if (value < 0) { value = 0; }
            if (maxValue < 0) { maxValue = 0; }
            if (value > maxValue) { value = maxValue; }

            _value = value;
            _maxValue = maxValue;

            var ratio = value / (float)maxValue;

            // UIゲージ変更
            if (_valueImage != null)
            {
                _valueImage.fillAmount = ratio;
            }

            OnValueChange?.Invoke(value, maxValue);
        }

        // 各ゲージのfillMethod変更処理
        public void SetFillMethod(Image.FillMethod fillMethod)
        {
            FillMethod = fillMethod;
            if (_valueImage != null)
            {
                _valueImage.fillMethod = fillMethod;
            }
        }

        // 各ゲージのfillOrigin変更処理
        public void SetFillOrigin(int origin)
        {
            FillOrigin = origin;
            // Unlike SetFillMethod, this writes to _valueImage without a null check, so the image
            // must be assigned.
            _valueImage.fillOrigin = origin;
        }

        // ゲージ色を変更する
        public void SetColor(Color newColor)
        {
            if (_valueImage != null)
            {
                _valueImage.color = newColor;
            }
        }

    }
}
