/*
 * Shows one log line: Show sets text and color, then a coroutine fades the line in, holds it,
 * fades it out and shrinks its height to zero. It then moves the line to the end of its siblings,
 * restores its height, hides it and raises FinishedEvent. A line runs one message at a time, and
 * _action marks the run in progress.
 */
using System.Collections;
using System.Collections.Generic;
using Garvaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LogMessageText : MonoBehaviour
    {
        /// <summary>
        /// 表示終了した時に発生するイベント
        /// </summary>
        public UnityAction<LogMessageText> FinishedEvent;

        // 表示演出時間
        static readonly float SHOW_DURATION = 0.5f;

        // 滞在演出時間
        static readonly float STAY_DURATION = 2f;

        // 非表示演出時間
        static readonly float HIDE_DURATION = 1f;

        // スクロール演出時間
        static readonly float SCROLL_DURATION = 0.3f;

        /// <summary>
        /// Start caches this, so Show cannot work before Start has run.
        /// </summary>
        private TextMeshProUGUI _text;
        // 実行中のアクション.
        private IEnumerator _action;
        // 表示高さ.
        private float _height;

        /// <summary>
        /// メッセージ
        /// </summary>
        public TextMeshProUGUI TextMesh
        {
            get { return _text; }
        }

        public bool IsVisible
        {
            get { return _action != null; }
        }

        private void Start()
        {
            _text = GetComponent<TextMeshProUGUI>();
            gameObject.SetActive(false);
            var trans = GetComponent<RectTransform>();
            // Full height cached while the layout is unshrunk; the scroll step scales it and
            // restores it afterwards.
            _height = trans.rect.height;
        }

        /// <summary>
        /// 表示を開始します.
        /// </summary>
        public void Show(string message, Color color)
        {
            // A message arriving while one is on screen is dropped, not queued.
            if (_action != null)
            {
                return;
            }
            _text.text = message;
            _text.color = color;
            this.gameObject.SetActive(true);
            _action = ShowCoroutine();
            StartCoroutine(_action);
        }

        private IEnumerator ShowCoroutine()
        {
            // 表示アニメーション
            {
                float time = 0f;
                while (time < SHOW_DURATION)
                {
                    // The clamp lets the last frame land exactly on the duration, so rate ends at
                    // 1: with 0.1 s frames the rates are 0.2, 0.4, ... 1.0.
                    time = Mathf.Clamp(time + Time.deltaTime, 0f, SHOW_DURATION);
                    float rate = time / SHOW_DURATION;
                    _text.alpha = (float)EasingLerps.Easing.EasingLerp(
                        EasingLerps.Easing.EaseFunc.Sine,
                        EasingLerps.Easing.EaseType.EaseIn,
                        rate, 0f, 1f, 1f);
                    yield return new WaitForEndOfFrame();
                }
            }

            // 滞在アニメーション
            {
                // Plain WaitForSeconds follows scaled time, unlike the real-time waits elsewhere.
                yield return new WaitForSeconds(STAY_DURATION);
            }

            // 非表示アニメーション
            {
                float time = 0f;
                while (time < HIDE_DURATION)
                {
                    time = Mathf.Clamp(time + Time.deltaTime, 0f, HIDE_DURATION);
                    float rate = time / HIDE_DURATION;
                    _text.alpha = (float)EasingLerps.Easing.EasingLerp(
                        EasingLerps.Easing.EaseFunc.Sine,
                        EasingLerps.Easing.EaseType.EaseOut,
                        rate, 1f, -1f, 1f);
                    yield return new WaitForEndOfFrame();
                }
            }

            // 最下段に移動するアニメーション
            {
                var trans = GetComponent<RectTransform>();
                float time = 0f;
                while (time < SCROLL_DURATION)
                {
                    time = Mathf.Clamp(time + Time.deltaTime, 0f, SCROLL_DURATION);
                    float rate = time / SCROLL_DURATION;
                    float size = (float)EasingLerps.Easing.EasingLerp(
                        EasingLerps.Easing.EaseFunc.Sine,
                        EasingLerps.Easing.EaseType.EaseOut,
                        rate, 1f, -1f, 1f);
                    // Height shrinks from the full cached height toward zero as rate goes from 0
                    // to 1.
                    trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size * _height);
                    yield return new WaitForEndOfFrame();
                }
                // 末尾へ移動
                trans.SetSiblingIndex(trans.parent.childCount - 1);
                trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);
            }

            // FinishedEvent must be assigned, and _action is cleared only after it returns, so a
            // handler calling Show on this line has no effect.
            this.gameObject.SetActive(false);
            FinishedEvent(this);
            _action = null;
        }
    }
}
