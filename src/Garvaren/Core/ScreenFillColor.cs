/*
 * Drives a full-screen colour overlay used for fades. The first FadeOut or FadeIn call builds a
 * persistent overlay canvas with one Image and a host component, and each fade runs as a coroutine
 * on that host. Fading out tweens the Image from its current colour to the target and ends fully
 * opaque. Fading in lowers the alpha to zero and then hides the Image. Each new fade stops the
 * running one, and the running enumerator is kept in a static field that IsFading reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Garvaren.Core {

    public class ScreenFillColor : MonoBehaviour
    {
        public const float DEFAULT_FADE_DURATION = 2f;

        static Image s_image;
        static Canvas s_canvas;
        static ScreenFillColor s_screenFillColor;

        /// <summary>
        /// Builds the overlay once; later calls return early because the host component already
        /// exists. The root survives scene loads, so the same Image serves every fade.
        /// </summary>
        static void Ready()
        {
            if (s_screenFillColor != null)
            {
                return;
            }

            GameObject root = new GameObject("[FadeSystem]");

            DontDestroyOnLoad(root);

            s_canvas = root.AddComponent<Canvas>();
            s_canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            s_canvas.sortingOrder = 14;

            s_screenFillColor = root.AddComponent<ScreenFillColor>();

            GameObject fade = new GameObject("ImageFade");
            s_image = fade.AddComponent<Image>();
            s_image.transform.SetParent(s_canvas.transform, false);

            s_image.rectTransform.anchoredPosition = Vector3.zero;
            s_image.rectTransform.sizeDelta = new Vector2(9999, 9999);

        }

        static IEnumerator _coroutine;

        public static bool IsFading()
        {
            return _coroutine != null;
        }

        /// <summary>
        /// Unity stops coroutines when a component is disabled, so the stored fade enumerator is
        /// started again here to carry the interrupted fade on.
        /// </summary>
        void OnEnable()
        {
            if (_coroutine != null)
            {
                StartCoroutine(_coroutine);
            }
        }

        /// <summary>
        /// Stopping all coroutines first means a new fade replaces a running one, and the replaced
        /// fade's callback is never invoked.
        /// </summary>
        void StartFadeOut(float duration, Color color, System.Action callback)
        {
            StopAllCoroutines();
            _coroutine = FadeOutCoroutine(duration, color, callback);
            StartCoroutine(_coroutine);
        }

        void StartFadeIn(float duration, System.Action callback)
        {
            StopAllCoroutines();
            _coroutine = FadeInCoroutine(duration, callback);
            StartCoroutine(_coroutine);
        }

        public static void FadeOut(float duration, Color color, System.Action callback = null)
        {
            Ready();

            s_screenFillColor.StartFadeOut(duration, color, callback);
        }

        public static void FadeIn(float duration, System.Action callback = null)
        {
            Ready();

            s_screenFillColor.StartFadeIn(duration, callback);
        }

        /// <summary>
        /// Coroutine form: it yields until the fade's own completion callback sets done.
        /// </summary>
        public IEnumerator FadeOut(float duration, Color color)
        {
            Ready();

            var done = false;

            s_screenFillColor.StartFadeOut(duration, color, () => { done = true; });
            
            yield return new WaitUntil(() => done);
        }

        public IEnumerator FadeIn(float duration)
        {
            Ready();
            var done = false;
            s_screenFillColor.StartFadeIn(duration, () => { done = true; });
            yield return new WaitUntil(() => done);
        }

        static IEnumerator FadeOutCoroutine(float duration, Color color, System.Action callback)
        {
            // A zero duration is allowed: the loop below does not run and the target colour is set
            // at once.
            if (duration < 0f)
            {
                throw new System.ArgumentException(string.Format("'duration' must be greater than or equal to 0. duration={0}", duration));
            }
            if (color.a <= 0f)
            {
                throw new System.ArgumentException(string.Format("alpha of 'color' must be greater than 0."));
            }

            yield return null;
            
            // A visible Image that already shows the exact target colour skips the tween. A hidden
            // Image first takes the target's RGB with alpha 0, so the fade starts from
            // transparent. Example: from transparent to opaque black over 2 s, after 0.5 s the
            // rate is 0.25 and alpha is 0.25.
            if (!s_image.gameObject.activeSelf || s_image.color != color)
            {
                if (!s_image.gameObject.activeSelf)
                {
                    Color newColor = color;
                    newColor.a = 0f;
                    s_image.color = newColor;
                }
                
                s_image.gameObject.SetActive(true);

                Color color0 = s_image.color;

                float r0 = color0.r;
                float g0 = color0.g;
                float b0 = color0.b;
                float a0 = color0.a;
                
                float t = 0f;
                while (t < duration)
                {
                    yield return null;

                    t = Mathf.Clamp(t + Core.TimeManager.RealDeltaTime, 0f, duration);

                    float rate = t / duration;

                    float r1 = r0 + ((color.r - r0) * rate);
                    float g1 = g0 + ((color.g - g0) * rate);
                    float b1 = b0 + ((color.b - b0) * rate);
                    float a1 = a0 + ((color.a - a0) * rate);

                    s_image.color = new Color(r1, g1, b1, a1);
                }
            }

            {
                // Alpha is forced to 1 whatever the alpha of color, so a fade-out always ends
                // opaque.
                Color newColor = color;
                newColor.a = 1f;
                s_image.color = newColor;
            }

            // Cleared before the callback, so IsFading already reports false inside it, and a fade
            // started from the callback keeps its own enumerator.
            _coroutine = null;

            if (callback != null)
            {
                callback();
            }
        }

        static IEnumerator FadeInCoroutine(float duration, System.Action callback)
        {
            if (duration < 0f)
            {
                throw new System.ArgumentException(string.Format("'duration' must be greater than or equal to 0. duration={0}", duration));
            }

            yield return null;
            
            // Only a visible, partly opaque Image is tweened. Alpha falls linearly from its start:
            // from 0.8 over 1 s, halfway gives 0.4. This loop uses Time.unscaledDeltaTime, while
            // the fade-out uses TimeManager.RealDeltaTime.
            if (s_image.gameObject.activeSelf && s_image.color.a != 0f)
            {
                float a0 = s_image.color.a;

                Color color = s_image.color;
                
                float t = 0f;
                while (t < duration)
                {
                    yield return null;

                    t = Mathf.Clamp(t + Time.unscaledDeltaTime, 0f, duration);

                    float rate = t / duration;

                    float a1 = a0 * (1f - rate);

                    color.a = a1;

                    s_image.color = color;
                }
            }
            
            {
                Color newColor = s_image.color;
                newColor.a = 0f;
                s_image.color = newColor;
            }

            // The Image is hidden after reaching alpha 0, which makes the next fade-out start from
            // transparent.
            s_image.gameObject.SetActive(false);
            
            _coroutine = null;

            if (callback != null)
            {
                callback();
            }
        }
    }
}
