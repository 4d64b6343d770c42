/*
 * Fades the screen to a colour and back by animating one full-screen Image in a coroutine on a
 * singleton. The image itself holds the fade state: active with the target colour means faded out,
 * inactive means faded in. Only one fade is tracked at a time: each start stops every coroutine on
 * the component and replaces _coroutine, which IsFading reports, so a cancelled fade never calls
 * its callback. The IEnumerator overloads wrap the callback versions so other coroutines can yield
 * on a fade. SwitchMode moves the object between the overlay and non-overlay containers.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Pritavex.Core
{
    public class FadeSystem : Singleton<FadeSystem>
    {
        /// <summary>
        /// In seconds, the same unit as the duration parameters.
        /// </summary>
        public const float DEFAULT_FADE_DURATION = 2f;

        /// <summary>
        /// 使用されているFadeシステムの動作状態の種類
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// レンダーカメラの最前面に表示する
            /// </summary>
            OVERLAY,

            /// <summary>
            /// レンダーテクスチャに描画する
            /// </summary>
            NON_OVERLAY
        }

        /// <summary>
        /// Its active flag and colour are the only record of whether the screen is covered; both
        /// fade coroutines read them before deciding what to animate.
        /// </summary>
        [SerializeField]
        private Image _fillColor = null;

        [SerializeField]
        private RectTransform _overlayMode = null;

        [SerializeField]
        private RectTransform _nonOverlayMode = null;

        /// <summary>
        /// 動作モード
        /// </summary>
        private Mode _mode = Mode.NON_OVERLAY;

        /// <summary>
        /// コルーチン
        /// </summary>
        private IEnumerator _coroutine = null;

        /// <summary>
        /// アクティブか
        /// </summary>
        public bool IsFading { get { return _coroutine != null; } }

        /// <summary>
        /// Unity stops a component's coroutines when its object is disabled. Passing the same
        /// stored enumerator back to StartCoroutine resumes it from where it paused, so a fade
        /// interrupted by disabling carries on when the object is enabled again.
        /// </summary>
        private void OnEnable() {
            if (_coroutine != null) {
                StartCoroutine(_coroutine);
            }
        }

        /// <summary>
        /// モードを切り替えます。
        /// </summary>
        /// <param name="newMode"></param>
        public void SwitchMode(Mode newMode) {
            // When the mode is unchanged the parent is left alone. Otherwise, because SetParent
            // keeps the world pose by default, the local position, rotation and scale are reset so
            // the object matches its new container exactly.
            if (_mode != newMode) {
                _mode = newMode;
                transform.SetParent(newMode == Mode.OVERLAY ? _overlayMode : _nonOverlayMode);
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// フェードアウトします
        /// </summary>
        /// <param name="duration">完了までの秒数</param>
        /// <param name="color"></param>
        /// <param name="callback">終了時に呼び出されるメソッド</param>
        public void FadeOut(float duration, Color color, Action callback) {
            // Stopping every coroutine here cancels a running fade before its callback runs.
            StopAllCoroutines();
            _coroutine = FadeOutCoroutine(duration, color, callback);
            StartCoroutine(_coroutine);
        }

        /// <summary>
        /// フェードインします
        /// </summary>
        /// <param name="duration">完了までの秒数</param>
        /// <param name="callback">終了時に呼び出されるメソッド</param>
        public void FadeIn(float duration, Action callback) {
            StopAllCoroutines();
            _coroutine = FadeInCoroutine(duration, callback);
            StartCoroutine(_coroutine);
        }

        /// <summary>
        /// フェードアウトします
        /// </summary>
        /// <param name="duration">完了までの秒数</param>
        /// <param name="color"></param>
        /// <returns></returns>
        public IEnumerator FadeOut(float duration, Color color) {
            // The fade starts only when the caller begins iterating this enumerator, not when the
            // method is called.
            var done = false;
            FadeOut(duration, color, () => done = true);
            var own = _coroutine;
            // Ends when the callback fires or when _coroutine no longer holds this fade. The
            // second condition matters when a later FadeOut or FadeIn replaces this one, because
            // the cancelled fade would never set done.
            yield return new WaitUntil(() => done || _coroutine != own);
        }

        /// <summary>
        /// フェードインします
        /// </summary>
        /// <param name="duration">完了までの秒数</param>
        /// <returns></returns>
        public IEnumerator FadeIn(float duration) {
            var done = false;
            FadeIn(duration, () => done = true);
            var own = _coroutine;
            yield return new WaitUntil(() => done || _coroutine != own);
        }

        /// <summary>
        /// フェードアウトのコルーチン
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="color"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        private IEnumerator FadeOutCoroutine(float duration, Color color, Action callback) {
            // These checks run when Unity first advances the enumerator inside StartCoroutine, not
            // when FadeOutCoroutine is called.
            if (duration < 0) {
                throw new ArgumentException(string.Format("'duration' must be greater than or equal to 0. duration={0}", duration));
            }
            if (color.a <= 0) {
                throw new ArgumentException("alpha of 'color' must be greater than 0.");
            }

            // The image state is read one frame after the fade starts.
            yield return null;
            // An exact colour match skips the tween, but _coroutine is still cleared and the
            // callback still runs below.
            if (_fillColor.gameObject.activeSelf && _fillColor.color == color) {
                // フェードアウト済みのため、何もしない
            } else {
                // From an inactive image the fade starts from the target colour at alpha 0, so
                // only transparency changes. From an image that is already visible, for example
                // black at alpha 1 fading to white, all four channels tween from the current
                // colour.
                if (!_fillColor.gameObject.activeSelf) {
                    var nextColor = color;
                    nextColor.a = 0f;
                    _fillColor.color = nextColor;
                }
                _fillColor.gameObject.SetActive(true);

                var r0 = _fillColor.color.r;
                var g0 = _fillColor.color.g;
                var b0 = _fillColor.color.b;
                var a0 = _fillColor.color.a;
                var t = 0f;
                // With duration 0 the loop is skipped and the target colour is applied directly
                // after it.
                while (t < duration) {
                    yield return new WaitForEndOfFrame();
                    // Clamping makes the last step land exactly on ratio 1. With a duration of 0.5
                    // and steps of 0.2, t goes 0.2, 0.4, 0.5 and the ratio goes 0.4, 0.8, 1.
                    t = Mathf.Clamp(t + TimeManager.RealDeltaTime, 0, duration);
                    var ratio = t / duration;
                    var r1 = r0 + (color.r - r0) * ratio;
                    var g1 = g0 + (color.g - g0) * ratio;
                    var b1 = b0 + (color.b - b0) * ratio;
                    var a1 = a0 + (color.a - a0) * ratio;
                    _fillColor.color = new Color(r1, g1, b1, a1);
                }
                _fillColor.color = color;
            }
            // _coroutine is cleared before the callback, so IsFading is false inside it. A
            // callback that starts another fade keeps its new _coroutine, because nothing here
            // overwrites it afterwards.
            _coroutine = null;
            callback?.Invoke();
        }

        /// <summary>
        /// フェードインのコルーチン
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        private IEnumerator FadeInCoroutine(float duration, Action callback) {
            if (duration < 0) {
                throw new ArgumentException(string.Format("'duration' must be greater than or equal to 0. duration={0}", duration));
            }

            yield return null;
            // Only the alpha is animated and the RGB values are kept. Starting from alpha 0.8, a
            // ratio of 0.25 gives 0.8 × 0.75 = 0.6. An inactive or fully transparent image skips
            // the loop, and a duration of 0 also skips it.
            if (_fillColor.gameObject.activeSelf && _fillColor.color.a != 0f) {
                var a0 = _fillColor.color.a;
                var c = _fillColor.color;
                var t = 0f;
                while (t < duration) {
                    yield return new WaitForEndOfFrame();
                    t = Mathf.Clamp(t + Time.unscaledDeltaTime, 0, duration);
                    var ratio = t / duration;
                    var a = a0 * (1 - ratio);
                    c.a = a;
                    _fillColor.color = c;
                }
            } else {
                // フェードイン済みのため、何もしない
            }
            // Both branches deactivate the image, so a later fade-out starts again from alpha 0 in
            // the target colour.
            _fillColor.gameObject.SetActive(false);
            _coroutine = null;
            callback?.Invoke();
        }
    }
}
