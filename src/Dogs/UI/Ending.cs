/*
 * Runs the ending scene. After a one-second fade-in, the staff roll scrolls up every frame until
 * it reaches _endPos. A still image then fades out and a named event script runs. The script's
 * completion callback saves system data if needed, fades out and returns to the title. Holding any
 * decide or cancel button switches the scroll to the skip speed for that frame only, and
 * m_scrollStart both gates the scroll and makes the image fade start once.
 */
using Dogs.Core;
using Garvaren.Core;
using Garvaren.ScriptEngine;
using Garvaren.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Dogs.UI
{
    // エンディングの管理用クラス。
    public class Ending : MonoBehaviour
    {
        [SerializeField, Header("スタッフロールの速度（通常時）")]
        private float _scrollSpeedNormal = 150.0f;
        [SerializeField, Header("スタッフロールの速度（Skip中）")]
        private float _scrollSpeedSkip = 1000.0f;
        [SerializeField, Header("スタッフロールの終了位置")]
        private float _endPos;
        [SerializeField, Header("スクロール終了後に再生するイベント名")]
        private string _scriptName = "pg_sample__return_script";
        [SerializeField, Header("スタッフロールのトランスフォーム")]
        private RectTransform _rectTransform;
        [SerializeField, Header("一枚絵")]
        private Image _image;
        [SerializeField, Header("一枚絵のフェードにかける時間")]
        private float _fadeTime;

        private bool m_starting;

        private bool m_scrollStart;
        private Vector3 _position;
        /// <summary>
        /// Reset every frame in Update, so releasing the buttons drops back to the normal speed at
        /// once.
        /// </summary>
        private float m_scrollSpeed;

        void Start()
        {
            MenuManager.Instance.InitializeSceneMenu(MenuManager.SceneID.ENDING);
            m_scrollSpeed = _scrollSpeedNormal;

            // Working copy of the roll position; only y changes, and it is written back to the
            // RectTransform on each scrolling frame.
            _position = _rectTransform.anchoredPosition;
            SceneFadeManager.FadeIn(sec : 1.0f);
            m_scrollStart = true;
        }

        void Update()
        {
            if (Input.GetButton("Cancel") ||
                Input.GetButton("Decide") ||
                Input.GetButton("Decide KeyBoard") ||
                Input.GetButton("Cancel KeyBoard"))
                m_scrollSpeed = _scrollSpeedSkip;
            else
                m_scrollSpeed = _scrollSpeedNormal;
            UpdateStaffRollPos();
            return;
        }

        //次のシーンへ移行
        private void GotoNextScene()
        {
            if (!m_starting)
            {
                m_starting = true;
                StartCoroutine(GotoTown());
            }
        }

        //次のシーン（タウン）へ移行
        private IEnumerator GotoTown()
        {
            SceneFadeManager.FadeOut(sec : 1.0f);
            yield return new WaitWhile(() => { return SceneFadeManager.IsFading(); });
            SceneManager.LoadScene("Camp");
        }

        /// <summary>
        /// スタッフロールの座標更新
        /// </summary>
        private void UpdateStaffRollPos()
        {
            if (!m_scrollStart)
                return;
            //終了位置まで座標＋α
            if (_rectTransform.anchoredPosition.y < _endPos)
            {
                // Example: at 150 units per second and a 1/60 s frame, y rises by 2.5; at the skip
                // speed of 1000 it rises by about 16.7 per frame.
                _position.y += m_scrollSpeed * Time.deltaTime;

                //終了位置以上になる場合は、終了位置に丸め
                if (_position.y > _endPos)
                {
                    _position.y = _endPos;
                }

                _rectTransform.anchoredPosition = _position;
            }
            else
            {
                if (m_scrollStart == true)
                {
                    // Clearing the flag before starting the coroutine makes later calls return
                    // early, so FadeOut starts only once.
                    m_scrollStart = false;
                    //スクロール終了後、一枚絵をフェードアウト
                    StartCoroutine(FadeOut());
                }
            }
        }

        //スクロール終了後、一枚絵表示のフェードアウト処理、フェードアウト終了後に指定したスクリプトを呼ぶ
        private IEnumerator FadeOut()
        {
            var time = 0.0f;
            var alpha = 1.0f;
            var alphaStart = _image.color.a;
            while (alpha > 0.0f)
            {
                yield return null;
                time += Time.unscaledDeltaTime;
                // Alpha falls linearly from the image's starting alpha over _fadeTime seconds of
                // unscaled time. Example: a start alpha of 1 with _fadeTime 2 gives 0.5 after 1 s
                // and 0 at 2 s, while a start alpha of 0.6 reaches 0 after 1.2 s. Because alpha
                // begins at 1.0, the loop runs for at least one frame whatever the image's alpha
                // is.
                alpha = alphaStart - Mathf.Clamp(time / _fadeTime, 0.0f, alphaStart);
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha);
            }

            // The return-to-title sequence begins only from this script's completion callback;
            // returnCode is not used.
            EventScriptEngine.Call(_scriptName, returnCode =>
            {
                StartCoroutine(ReturnToTitleCoroutine());
            });
            yield break;
        }

        private IEnumerator ReturnToTitleCoroutine()
        {
            // WaitWhile re-evaluates its predicate when it is yielded, so creating it before
            // FadeOut is called still waits for that fade.
            WaitWhile fadeWaiting = new WaitWhile(() => { return SceneFadeManager.IsFading(); });

            // When the check, called with reset: true, reports a change, the save completes before
            // the fade-out and the title transition begin.
            if (SystemConfig.IsSystemSaveDataChange(reset: true))
                yield return StartCoroutine(WaitSystemSave());

            // フェード
            SceneFadeManager.FadeOut();
            yield return fadeWaiting;

            // 終了処理
            Fx.FxEmitter.CleanUp();
            Garvaren.Fx.FxManager.Instance.CleanUp();
            GameManager.BackToTitle();
        }

        private IEnumerator WaitSystemSave(UnityEngine.Events.UnityAction callback = null)
        {
            // 保存完了待ち
            SaveManager.SystemSave();
            yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());

            // アクション
            callback?.Invoke();

            yield return null;
        }
    }
}
