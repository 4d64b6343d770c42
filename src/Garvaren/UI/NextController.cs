/*
 * Fades the page-advance icon in and out using unscaled time, so it animates while the time scale
 * is 0; the fade length comes from the named constant through Const.Get. ShowNext and HideNext
 * each stop the running fade before starting theirs, so at most one fade writes the icon's color.
 * Init hides the icon at zero alpha.
 */
using System.Collections;
using Dogs.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// 送りボタン表示
    /// </summary>
    public class NextController : MonoBehaviour {

        // 送りボタンフェードインの速さ
        private const string FADE_TIME = "DOGS_MESSAGE_NEXT_ICON_FADE_TIME";

        //
        // UI
        //
        [SerializeField]
        private Image _image;       // 送りマーク

        /// <summary>
        /// FadeIn resets this to 0 and raises it to 1; FadeOut recomputes it downward from 1 rather
        /// than from its current value.
        /// </summary>
        private float _alpha = 0.0f; // 中間カラー

        private Coroutine _fadeCoroutine;

        public void Init()
        {
            _alpha = 0.0f;
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            _image.gameObject.SetActive(false);
        }

        //--------------------
        // 送りマーク
        //--------------------
        public void ShowNext()
        {
            StopFadeCoroutine();
            _fadeCoroutine = StartCoroutine(FadeIn());
        }

        public void HideNext()
        {
            StopFadeCoroutine();
            _fadeCoroutine = StartCoroutine(FadeOut());
        }

        //--------------------
        // 処理関数
        //--------------------
        private IEnumerator FadeIn()
        {
            _alpha = 0.0f;
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            _image.gameObject.SetActive(true);

            float time = 0.0f;
            var color = _image.GetComponent<Image>().color;
            while (_alpha < 1.0f)
            {
                yield return null;
                time += Time.unscaledDeltaTime;

                // With a 0.5 s fade, alpha is 0.5 after 0.25 s; the clamp stops it at exactly 1,
                // which ends the loop.
                _alpha = Mathf.Clamp(time / Const.Get(FADE_TIME), 0.0f, 1.0f);
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            }
        }
        
        private IEnumerator FadeOut()
        {
            float time = 0.0f;
            var color = _image.GetComponent<Image>().color;
            while (_alpha >= 0.0f)
            {
                yield return null;
                time += Time.unscaledDeltaTime;

                // With a 0.5 s fade, alpha reaches 0 at 0.5 s; the loop runs until it drops below
                // 0, and only then is the icon deactivated.
                _alpha = 1.0f - time / Const.Get(FADE_TIME);
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            }
            _image.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stopping the previous fade stops both fades from setting the color in the same frame.
        /// </summary>
        private void StopFadeCoroutine()
        {
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }
        }
    }
}
