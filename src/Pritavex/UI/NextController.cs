/*
 * Fades a "next" indicator image in or out over FadeSpeed seconds of real time. Before starting
 * its own fade, ShowNext or HideNext stops the fade coroutine that was last started, so that only
 * one fade writes _alpha and the image colour at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class NextController : MonoBehaviour
    {
        /// <summary>
        /// Length of a fade in seconds: alpha moves by 1 over 0.2 s.
        /// </summary>
        private const float FadeSpeed = 0.2f;

        [SerializeField]
        private Image _image = null;

        private float _alpha = 0;
        private Coroutine _fadeCoroutine = null;

        public void Start()
        {
            Init();
        }

        public void Init()
        {
            // 透明
            _alpha = 0;
            // Only alpha changes; the image keeps its RGB colour.
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            // 非表示
            _image.gameObject.SetActive(false);
        }

        // 表示するやつ
        public void ShowNext()
        {
            // コルーチン
            // 実行中のコルーチンが有れば破棄
            StopFadeCoroutine();
            // フェードイン処理実行
            _fadeCoroutine = StartCoroutine(FadeIn());
        }

        // 表示を消すやつ
        public void HideNext()
        {
            // コルーチン
            // 実行中のコルーチンが有れば破棄
            StopFadeCoroutine();
            // フェードアウト処理実行
            _fadeCoroutine = StartCoroutine(FadeOut());
        }

        private IEnumerator FadeIn()
        {
            // 透明
            _alpha = 0;
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            // 表示
            _image.gameObject.SetActive(true);

            float time = 0;
            for(Color color = _image.GetComponent<Image>().color; _alpha <= 1; ) {
                yield return null;
                time += TimeManager.RealDeltaTime;
                // e.g. 0.1 s after the start alpha is 0.5, and from 0.2 s on it is held at 1.
                _alpha = Mathf.Clamp(time / FadeSpeed, 0, 1);
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            }
        }

        private IEnumerator FadeOut()
        {
            float time = 0;
            for(Color color = _image.GetComponent<Image>().color; _alpha >= 0; ) {
                yield return null;
                time += TimeManager.RealDeltaTime;
                // Counts down from full opacity whatever alpha an interrupted fade-in left behind;
                // the loop ends once alpha falls below 0, after about 0.2 s, and then the image is
                // deactivated.
                _alpha = 1 - time / FadeSpeed;
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
            }
            // 非表示
            _image.gameObject.SetActive(false);
        }

        // コルーチンを実行中であれば、開始されたコルーチンを直ちに終了します。
        private void StopFadeCoroutine()
        {
            // Only the handle from the most recent Show or Hide call is stopped.
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }
        }
    }
}
