/*
 * Runs the result scene. Start picks a background sprite from the active character's id and loads
 * it asynchronously. The load callback fades the scene in once any sound cross-fade ends or about
 * three seconds pass. The menu manager's next-scene callback triggers a one-second fade-out and
 * loads the Camp scene, guarded so it starts only once. When no background image is assigned, this
 * class starts no fade-in.
 */
using Dogs.Core;
using Garvaren.Core;
using Garvaren.Library;
using Garvaren.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Dogs.UI
{
    // Resultの管理用クラス。
    public class Result : MonoBehaviour
    {
        [SerializeField, Header("背景入れ替え用")]
        private Image _imageBackGround;
        private bool m_starting;
        private bool m_menuOpen;

        void Start()
        {
            MenuManager.Instance.InitializeSceneMenu(MenuManager.SceneID.RESULT);
            MenuManager.Instance.SetNextSceneCallBack(GotoNextScene);
            m_menuOpen = false;
            ChangeBackGround();
        }

        private void ChangeBackGround()
        {
            if (_imageBackGround != null)
            {
                var path = "MD_resultR01";
                //操作PCにより背景を切り替える処理
                switch (GameManager.GetActivePc().CharacterId)
                {
                    case "DC001": path = "MD_resultR01"; break;
                    case "DC002": path = "MD_resultR02"; break;
                    case "DC003": path = "MD_resultR03"; break;
                    default: path = "MD_resultR01"; break;
                }

                AssetUtils.LoadAsset<Sprite>(path, sprite => 
                {
                    _imageBackGround.sprite = sprite;
                    StartCoroutine(ResultFadeIn());
                });
            }
        }

        // シーン開始用Coroutine
        private IEnumerator ResultFadeIn()
        {
            // Time.unscaledDeltaTime keeps the limit in real seconds. The limit is checked before
            // subtracting, so the wait ends on the first frame after more than three seconds have
            // elapsed.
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

        public void SetBgVisible(bool visibleFlag)
        {
            if (_imageBackGround != null)
            {
                _imageBackGround.enabled = visibleFlag;
            }
        }

        void Update()
        {
        }

        //次のシーンへ移行
        private void GotoNextScene()
        {
            // m_starting stays true once set, so repeated callbacks start only one transition.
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
            // LoadScene runs only after the fade reports that it has finished.
            yield return new WaitWhile(() => { return SceneFadeManager.IsFading(); });
            SceneManager.LoadScene("Camp");
        }

        //ダミー用エンディングへ移行
        private void GotoEndingScene()
        {
            if (!m_starting)
            {
                m_starting = true;
                StartCoroutine(GotoEnding());
            }
        }

        //ダミー用エンディングへ移行
        private IEnumerator GotoEnding()
        {
            SceneFadeManager.FadeOut(sec : 1.0f);
            yield return new WaitWhile(() => { return SceneFadeManager.IsFading(); });
            SceneManager.LoadScene("Ending");
        }
    }
}
