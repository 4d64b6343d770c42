/*
 * Game over screen driven by the menu sequence. Each phase override hands control back with
 * MenuSequenceNext, while MenuStart instead starts a coroutine that advances the sequence once its
 * presentation ends. On the first quest it fades the shared background to black, shows the title
 * logo and plays a sound; otherwise it shows the game over text and plays the death jingle. Both
 * paths reveal the button guide and then set _finishGameOverCoroutine. After that, MenuUpdate
 * accepts the decide input, hides this object and raises the flag that IsFinishGameOver reports.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Core;

//ゲーム終了画面
namespace Garvaren.UI
{
    public class GameOverMenu : MenuSequenceBase
    {
        [SerializeField, Header("メニューイン・アウトアニメーション")]
        private Animator _animator = null;

        [SerializeField, Header("GAMEOVER文字")]
        private GameObject _text = null;

        [SerializeField, Header("タイトルロゴ")]
        private GameObject _logo = null;

        [SerializeField, Header("拠点に戻るガイド")]
        private GameObject _buttonGuide = null;

        [SerializeField, Header("拠点に戻るテキスト")]
        private MenuText _buttonGuideText = null;

        // 演出が完了したかを確認するフラグです。
        private bool _finishGameOverCoroutine = false;
        /// <summary>
        /// Set only when the player confirms in MenuUpdate, and read back through IsFinishGameOver.
        /// </summary>
        private bool _finishGameOverSequence = false;

        public bool IsFinishGameOver()
        {
            return _finishGameOverSequence;
        }

        public override void MenuInitualize()
        {
            _finishGameOverSequence = false;
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            if (_text != null)
            {
                _text.SetActive(false);
            }

            if (_logo != null) 
            {
                _logo.SetActive(false);
            }

            // The guide text depends on whether this is the first quest, matching the branch that
            // MenuStart takes.
            if (_buttonGuideText != null)
            {
                if (Dogs.Map.DungeonManager.IsFirstQuest())
                {
                    _buttonGuideText.text = (string)Dogs.Core.MasterManager.MessageTexts.Find("OPENING_GAMEOVER_BUTTON").Text;
                }
                else
                {
                    _buttonGuideText.text = (string)Dogs.Core.MasterManager.MessageTexts.Find("GAME_OVER_BUTTON_BACK_TO_BASE").Text;
                }
            }

            if(_buttonGuide != null)
            {
                _buttonGuide.SetActive(false);
            }

        }

        public override void MenuStartWait()
        {
        }

        public override void MenuStart()
        {
            // The first-quest path hides every HUD except this menu before the opening sequence,
            // and runs only when a logo is assigned.
            if (Dogs.Map.DungeonManager.IsFirstQuest())
            {
                if (_logo != null)
                {
                    var visibleMenus = new List<MenuManager.MenuID>();
                    visibleMenus.Add(GetMenuID());
                    Singleton<MenuManager>.Instance.DisableAllHud(visibleMenus);
                    StartCoroutine(OpeiningGameOver());
                }
            }
            else
            {
                if (_text != null)
                {
                    _text.SetActive(true);
                }
                // The guide stays hidden until the jingle ends; _buttonGuide is used here without
                // a null check, so it must be assigned.
                _buttonGuide.SetActive(false);
                StartCoroutine(NomalGameOver());
            }
            
        }

        private IEnumerator OpeiningGameOver()
        {
            _finishGameOverSequence = false;
            _finishGameOverCoroutine = false;
            float alphaValue = 0f;
            // Adds deltaTime/3 per frame, so alpha rises by 1 every three seconds and the loop
            // ends just under 3 s, once alpha reaches 0.99; the clamp keeps a long frame from
            // pushing it past 1.
            while (alphaValue < 0.99f)
            {
                alphaValue += Time.deltaTime / 3.0f;
                if (alphaValue > 1f)
                {
                    alphaValue = 1f;
                }
                Singleton<MenuManager>.Instance.SetCommonBackGroundBlack(true, true, alphaValue);
                yield return null;
            }
            _logo.SetActive(true);
            Singleton<SoundManager>.Instance.PlaySe("NEW_GAME_START", SoundManager.SeType.COMMON);
            // Holds the logo for 2.5 seconds, then keeps waiting while a jingle is still playing.
            yield return new WaitForSeconds(2.5f);
            while (Singleton<SoundManager>.Instance.IsJinglePlaying())
            {
                yield return null;
            }
            _buttonGuide.SetActive(true);
            // The yields separate showing the guide, enabling input and advancing the sequence, so
            // a decide press is not read in the same frame the guide appears.
            yield return null;
            _finishGameOverCoroutine = true;
            yield return null;
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            yield return null;
        }

        private IEnumerator NomalGameOver()
        {
            _finishGameOverSequence = false;
            // Input stays disabled until the death jingle finishes, so the prompt cannot be
            // confirmed while it plays.
            Singleton<SoundManager>.Instance.PlayJingle(SoundManager.JingleType.JINGLE_DEAD);
            while (Singleton<SoundManager>.Instance.IsJinglePlaying())
            {
                yield return null;
            }
            _buttonGuide.SetActive(true);
            yield return null;
            _finishGameOverCoroutine = true;
            yield return null;
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            yield return null;
        }

        /// <summary>
        /// This phase and the remaining phases have nothing to show and advance the sequence at
        /// once.
        /// </summary>
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // Input is ignored until a coroutine has finished its presentation.
            if (!_finishGameOverCoroutine)
            {
                return;
            }

            // Either the controller decide button, whose name comes from GameManager, or the
            // keyboard decide button counts.
            var buttonDecide = Input.GetButtonDown(Dogs.Core.GameManager.GetControllerButtonDecide());
            var aKey = Input.GetButtonDown("Decide KeyBoard");

            if (buttonDecide || aKey)
            {
                // The activeSelf check lets the confirm take effect only once: the object is
                // turned off and the finish flag is raised in the same step.
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                    _finishGameOverSequence = true;
                }
            }
        }

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void VisibleEnable()
        {
        }

        public override void VisibleDisable()
        {
        }
        
        /// <summary>
        /// Replaces the shared button guide with a single A-button entry showing the back-to-base
        /// message, then refreshes it; clearing first leaves this entry as the only one.
        /// </summary>
        private void UpdateButtonGuide()
        {
            Singleton<MenuManager>.Instance.ClearButtonGuide();
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("GAME_OVER_BUTTON_BACK_TO_BASE"));
            Singleton<MenuManager>.Instance.UpdateButtonGuide();
        }
    }
}
