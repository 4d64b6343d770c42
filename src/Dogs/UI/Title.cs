using Dogs.Core;
using Dogs.DLC;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dogs.UI
{
    // Titleの管理用クラス。
    public class Title : MonoBehaviour
    {
        private bool m_starting;
        private bool m_menuOpen;
        private bool m_soundLoadFinish;

        [SerializeField, Header("Press any keyの親")]
        private GameObject _pressAnyKeyRoot;
        [SerializeField, Header("Press any key")]
        private GameObject _pressAnyKeyText;
        [SerializeField, Header("Press any Button")]
        private GameObject _pressAnyButtonText;
        [SerializeField, Header("コピーライト文字、2021　STEAM")]
        private GameObject _copyRightTextSteam;
        [SerializeField, Header("コピーライト文字、2022　PS4/Switch")]
        private GameObject _copyRightTextOther;
        [SerializeField, Header("完全版（仮）用の表示")]
        private GameObject _completeEtition;

        void Start()
        {
            m_soundLoadFinish = false;
            MenuManager.Instance.InitializeSceneMenu(MenuManager.SceneID.TITLE);

            // 押下キー表示、Steam用はKeyboard、EOS用はPadを表示
            if (GameManager.IsSteamPlatform())
            {
                _pressAnyKeyText.SetActive(true);
                _pressAnyButtonText.SetActive(false);
            }
            else
            {
                _pressAnyButtonText.SetActive(true);
                _pressAnyKeyText.SetActive(false);
            }


            // コピーライト、Steam用とその他で表示分け
            if (GameManager.IsSteamPlatform())
            {
                _copyRightTextSteam.SetActive(true);
                _copyRightTextOther.SetActive(false);
            }
            else
            {
                _copyRightTextSteam.SetActive(false);
                _copyRightTextOther.SetActive(true);
            }

            // 完全版（仮）表記
            IReadOnlyList<MMFlagSteamAppID.Param> flagSteamAppIDList = MasterManager.FlagSteamAppID.List;
            // The marker shows only if the first flag id of every master row is enabled in
            // DLCManager; with no rows, isComplete stays true and the marker is shown.
            bool isComplete = true;
            foreach (var param in flagSteamAppIDList)
            {
                if (!DLCManager.IsFlagEnable(param.FlagsId[0]))
                {
                    isComplete = false;
                    break;
                }
            }

            if (isComplete)
                _completeEtition.SetActive(true);
            else
                _completeEtition.SetActive(false);

            //サウンドリスト用
            StartCoroutine(WaitingSoundLoad());
        }

        //サウンドリスト用
        private IEnumerator WaitingSoundLoad()
        {
            while (SoundManager.Instance.IsLoadingSoundResources())
            {
                yield return null;
            }
            // Registering only after loading means nothing can trigger GotoNextScene through the
            // menu manager before sound resources are loaded.
            MenuManager.Instance.SetNextSceneCallBack(GotoNextScene);
            MenuManager.Instance.ChangeHUDVisible(true);
            m_menuOpen = false;
            Garvaren.Fx.FxManager.Instance.CleanUp();
            if (TimeManager.SystemTime.IsStopped) TimeManager.SystemTime.Resume();
            SceneFadeManager.FadeIn();
            m_soundLoadFinish = true;
        }

        void Update()
        {
            if (!m_soundLoadFinish)
            {
                return;
            }
            // m_menuOpen is not set back to false after opening, so the menu opens on the first
            // key press only; the press is skipped while the debug menu is open.
            if (!m_menuOpen && Input.anyKey)
            {
                if (!MenuManager.Instance.IsDebugMenuOpen())
                {
                    m_menuOpen = true;
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.TITLE, MenuManager.MenuOpenType.NORMAL, null, null);

                    _pressAnyKeyText.SetActive(false);
                    _pressAnyButtonText.SetActive(false);
                    _pressAnyKeyRoot.SetActive(false);

                    SoundManager.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
                }
            }
            else if (Input.GetKeyUp(KeyCode.F7))
            {
                 // The F7 check runs only on frames where the menu-opening branch is not taken.
                 MenuManager.Instance.ForceChangeMinimumResolution();
            }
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
            SoundManager.Instance.PlaySe("NEW_GAME_START", SoundManager.SeType.COMMON);
            SceneFadeManager.FadeOut(sec : 2.5f);
            yield return new WaitWhile(() => { return SceneFadeManager.IsFading(); });
            GameManager.InitializeAsNewGame();
            // The new game is initialized only after the 2.5 s fade completes, and the coroutine
            // then waits for GameManager.IsReady() before going on.
            yield return new WaitUntil(() => { return GameManager.IsReady(); });

            // Switch or PS4の場合は演出が乗るので事前にBGMを止める
            if (GameManager.IsNintendoSwitchPlatform() || GameManager.IsPlayStation4Platform())
            {
                // On these two platforms the in-game BGM is switched to mute, one frame passes,
                // and the cross-fade is waited out plus 0.5 s before Camp loads.
                SoundManager.Instance.PlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE);
                yield return null;
                while (SoundManager.Instance.IsCorssFading()) yield return null;
                yield return new WaitForSeconds(0.5f);
            }
            
            SceneManager.LoadScene("Camp");
        }
    }
}
