/*
 * Shows the thank-you screen. It fades in once any sound cross-fade ends or about three seconds
 * pass. The first key press after the fade invokes the menu manager's next-scene callback, which
 * Start sets to GotoNextScene, so the screen fades out and returns to the title.
 */
using Dogs.Core;
using Garvaren.Core;
using Garvaren.UI;
using System.Collections;
using UnityEngine;

namespace Dogs.UI
{
    public class ThankYouForPlaying : MonoBehaviour
    {
        private bool m_finish;
        private bool m_start;

        void Start()
        {
            MenuManager.Instance.InitializeSceneMenu(MenuManager.SceneID.THANK_YOU);
            MenuManager.Instance.SetNextSceneCallBack(GotoNextScene);
            m_finish = false;
            m_start = false;
            StartCoroutine(SceneFadeIn());
        }

        private IEnumerator SceneFadeIn()
        {
            float crossFadeWaitLimit = 3f;
            while (SoundManager.Instance.IsCorssFading())
            {
                if (crossFadeWaitLimit < 0.0f)
                    break;

                crossFadeWaitLimit -= Time.unscaledDeltaTime;
                yield return null;
            }
            SceneFadeManager.FadeIn();
            yield return null;
        }

        void Update()
        {
            // Input is ignored while any scene fade runs, so no key can act before the fade-in
            // finishes.
            if (SceneFadeManager.IsFading())
            {
                return;
            }
            if (!m_finish)
               if (Input.anyKey)
               {
                    // m_finish stops later presses from invoking the callback again.
                    m_finish = true;
                    MenuManager.Instance.NextSceneCallBack();
               }
            return;
        }

        //次のシーンへ移行
        private void GotoNextScene()
        {
            StartCoroutine(GotoTitle());
        }

        //タイトルへ移行
        private IEnumerator GotoTitle()
        {
            var fadeWaiting = new WaitWhile(() => { return SceneFadeManager.IsFading(); });
            SceneFadeManager.FadeOut();
            yield return fadeWaiting;
            GameManager.BackToTitle();
        }
    }
}
