/*
 * Base for message windows that type out text and wait for the player to advance. ShowText starts
 * a coroutine that watches for advance input and, unless the text is immediate, a second coroutine
 * that reveals it letter by letter at GameManager.LettersPerSecond. The two share _showTextEffect
 * and _skipShowTextEffect: a press during typing sets the skip flag so the whole text appears,
 * while a press after typing ends hides the next icon and invokes the page-eject callback.
 * Rich-text tags are copied whole and not counted as letters, so a partial tag never shows. Open
 * and close callbacks are stored here for subclasses to invoke.
 */
using System.Collections;
using Dogs.Core;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// メッセージウインドウベースクラス
    /// </summary>
    public class MessageWindowsBase : MenuSequenceBase
    {
        // テキスト表示後、送り
        private const string COUNT_SAFE_FRAME = "DOGS_MESSAGE_SAFE_FRAME";

        // ページ送り
        private IEnumerator _pageEjectObserver;

        //
        // UI
        //
        [SerializeField] protected MenuText _textMessage;                 // テキスト
        /// <summary>
        /// May be left unassigned; ShowNextIcon and HideNextIcon check for null first.
        /// </summary>
        [SerializeField] protected NextController _nextController;                 // 送りボタン表示

        protected Callback _openCallback;
        protected Callback _closeCallback;

        // テキスト表示サボ
        private IEnumerator _showTextEffect;
        private bool _skipShowTextEffect;

        /// <summary>
        /// 開く・閉じるコールバック
        /// </summary>
        public delegate void Callback();

        // 前回発言者が消されている場合がまれにあるので、保存しておく
        private string _oldCaraId = "";

        public string OldCharaId
        {
            get
            {
                return _oldCaraId;
            }
        }

        //---------------
        // ローカル
        //---------------
        
        //----------------------------
        // メッセージ表示フラグ
        //----------------------------
        protected void SetMessageVisible(bool visibleFlag)
        {
            _textMessage.gameObject.SetActive(visibleFlag);
        }

        //--------------------
        // メッセージ設定
        //--------------------
        protected void SetMessage(string text)
        {
                _textMessage.SetText(text);
        }

        //--------------------
        // メッセージのリセット
        //--------------------
        protected void ClearText()
        {
            _textMessage.text = "";
        }
        
        /// <summary>
        /// ページ送り監視
        /// </summary>
        private IEnumerator ObservePageEject(Callback pageEject)
        {
            // Counts frames since the watcher started, or since the last skip, clamped to the
            // configured count N. Input is read only once the count reaches N, so with N = 5
            // presses in the first four frames are ignored, and a press that skips typing cannot
            // also eject the page.
            int safeFrame = 0;
            while (true)
            {
                // テキスト表示直後、ページ送りをしないようにSafeFrame
                safeFrame = Mathf.Clamp(safeFrame + 1, 0, Const.GetInt(COUNT_SAFE_FRAME));

                if (safeFrame == Const.GetInt(COUNT_SAFE_FRAME))
                {
                    // Decide counts only on the frame it is pressed, but cancel counts while held,
                    // so holding it advances once per safe window. Because && binds tighter than
                    // ||, the gamepad-mode check applies only to the mouse click.
                    if (Input.GetButtonDown(GameManager.GetControllerButtonDecide()) || Input.GetButtonDown("Decide KeyBoard") || 
                        Input.GetButton(GameManager.GetControllerButtonCancel()) || Input.GetButton("Cancel KeyBoard") ||
                        Input.GetMouseButtonDown(0) && !GameManager.IsGamePadMode())
                    {
                        if (_showTextEffect != null)
                        {
                            _skipShowTextEffect = true;
                            safeFrame = 0;
                        }
                        else
                        {
                            // 送りマークを非表示
                            HideNextIcon();

                            break;
                        }
                    }
                }

                yield return null;
            }

            // Cleared before the callback runs, since the callback may call ShowText and start a
            // new watcher.
            _pageEjectObserver = null;

            pageEject?.Invoke();
        }

        //---------------------
        /// テキストを表示します
        //---------------------
        protected void ShowText(string text, bool immediate, string voiceLabel, Callback pageEject)
        {
            _pageEjectObserver = ObservePageEject(pageEject);
            StartCoroutine(_pageEjectObserver);

            if (!string.IsNullOrEmpty(voiceLabel))
            {
                try
                {
                    Singleton<SoundManager>.Instance.PlaySe(voiceLabel, SoundManager.SeType.COMMON);
                }
                catch (System.Exception)
                {
                    // 指定のSEがなかった時はpass
                }
            }

            if (immediate == false)
            {
                // The completion clears _showTextEffect, and the watcher uses that to tell "still
                // typing" from "finished".
                _showTextEffect = ShowTextEffect(text, () =>
                {
                    _showTextEffect = null;

                    // 送りマークを表示
                    ShowNextIcon();

                });
                StartCoroutine(_showTextEffect);
            }
            else
            {
                // Immediate text is set whole and the icon shows at once; the first accepted press
                // then ejects the page.
                _textMessage.text = text;

                // 送りマークを表示
                ShowNextIcon();
            }
        }

        private enum Selector
        {
            WORDS,
            TAG
        }

        //=================================
        /// テキス文字を送りながら表示する演出
        //=================================
        private IEnumerator ShowTextEffect(string text, Callback done)
        {
            _skipShowTextEffect = false;

            // タイプ演出を行う
            float timePerLetter = 1.0f / GameManager.LettersPerSecond;
            float time = 0.0f;
            bool textAll = false;

            do
            {
                // Yielding first means the first letter appears on the next frame, and a skip flag
                // set in between is seen right away.
                yield return null;

                if (_skipShowTextEffect)
                {
                    // A skip shows the full text and leaves the loop, but done still runs, so the
                    // icon appears as usual.
                    _textMessage.text = text;
                    break;
                }

                time += TimeManager.RealDeltaTime;
                // With 0.12 s elapsed at 0.05 s per letter, 2.4 rounds up to 3 letters.
                var l = Mathf.CeilToInt(time / timePerLetter);
                string partOfText;
                textAll = CutText(text, l, out partOfText);
                _textMessage.text = partOfText;
            } while (!textAll);

            done();
        }

        /// <summary>
        /// タグ込みで文字数をカットします
        /// </summary>
        /// <param name="src">元の文字列</param>
        /// <param name="length">表示する文字数（タグを除く）</param>
        /// <param name="result">カットした文字列</param>
        /// <returns>すべて表示している時はtrue</returns>
        private bool CutText(string src, int length, out string result)
        {
            var selector = Selector.WORDS;
            int i = 0;
            // Walks the string, counting only characters outside angle brackets. For "a<b>cd" with
            // length 2 it counts 'a', passes over "<b>", counts 'c', and stops at i = 5, giving
            // "a<b>c" and false.
            for (int count = 0; i < src.Length && count < length; i++)
            {
                switch (selector)
                {
                    case Selector.WORDS:
                        if (src.Substring(i, 1) == "<")
                        {
                            selector = Selector.TAG;
                        }
                        else
                        {
                            count++;
                        }
                        break;

                    case Selector.TAG:
                        if (src.Substring(i, 1) == ">")
                        {
                            selector = Selector.WORDS;
                        }
                        break;
                }
            }

            // A trailing tag is added only on the next, longer call. For "ab<b>", length 2 returns
            // "ab" and false, and length 3 runs to the end and returns true.
            result = src.Substring(0, i);

            // すべて表示してる時はtrue
            return (i == src.Length);
        }

        //----------------------------
        // 送り用のアイコンを表示する
        //----------------------------
        private void ShowNextIcon()
        {
            if (_nextController != null)
            {
                _nextController.ShowNext();
            }
        }

        //----------------------------
        // 送り用のアイコンを非表示にする
        //----------------------------
        private void HideNextIcon()
        {
            if (_nextController != null)
            {
                _nextController.HideNext();
            }
        }

    }
}
